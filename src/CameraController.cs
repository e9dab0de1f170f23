/*
 * Moves a camera only after its intro Animator hands over control. DoneAnimating disables the
 * Animator, starts the game through GameplayManager and lets each LateUpdate call Refresh. Refresh
 * follows the target and, after StartTransition, blends the rotation back to v3OriginalRotation.
 * SetVectors saves the current pose into the serialized lists by index, and
 * SetNextTransformByIndex reads an entry back.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] private List<Vector3> v3Destination = new List<Vector3>(100);
    [SerializeField] private List<Vector3> v3Rotation = new List<Vector3>(100);
    [SerializeField] Space offsetPositionSpace = Space.Self;
    [SerializeField] bool lookAt = true;
    [SerializeField] Vector3 offsetPosition;
    [SerializeField] Vector3 offsetWinPosition;

    Vector3 v3smoothenedPosition;
    Vector3 v3desiredPosition;
    [SerializeField] Vector3 v3OriginalRotation;
    [SerializeField] Vector3 v3OriginalPosition;
    Vector3 v3NextDest;
    Vector3 v3NextRot;
    bool isFirstStep;
    float t;

    bool isDoneAnimating;
    bool isTransitioning;
    bool isDoneWinningAnim;

    Quaternion startRotation;

    [SerializeField] Animator anim;

    public void StartTransition()
    {
        t = 0;
        isTransitioning = true;
    }

    private void LateUpdate()
    {
        if(isDoneAnimating) Refresh();
    }

    private void Start()
    {
        isDoneAnimating = false;
        isTransitioning = false;
    }

    public void EndTransition()
    {
        anim.enabled = false;
    }

    public void DoneAnimating()
    {
        isDoneAnimating = true;
        anim.enabled = false;
        GameplayManager.Instance.StartGame();
    }

    public void FirstStepCamera()
    {
        isFirstStep = true;
    }

    public void SetLookAt(bool p_lookat)
    {
        this.lookAt = p_lookat;
    }

    public void SetNextTransformByIndex(int nIndex)
    {
        t = 0;

        v3NextDest = v3Destination[nIndex];
        v3NextRot = v3Rotation[nIndex];
    }

    /// <summary>
    /// n must be below the list's Count as set in the inspector; the capacity of 100 only reserves
    /// space, so an empty list throws here.
    /// </summary>
    public void SetVectors(int n)
    {
        v3Destination[n] = transform.position;
        v3Rotation[n] = transform.eulerAngles;
    }

    public void Refresh()
    {
        if (target == null)
        {
            return;
        }

        if (isTransitioning)
        {
            Quaternion desiredRotation = Quaternion.Euler(v3OriginalRotation.x, v3OriginalRotation.y, v3OriginalRotation.z);
            // The starting rotation is captured only on the first frame after StartTransition has
            // reset t.
            if (t <= 0)
            {
                startRotation = transform.rotation;
            }

            // SmoothStep(0, 3, t) outputs 0 to 3 and Lerp clamps its factor to 1, so the rotation
            // arrives early: at t 0.5 the curve gives 1.5, and the camera is already at the target
            // about a third of a second in.
            transform.rotation = Quaternion.Lerp(startRotation, desiredRotation, Mathf.SmoothStep(0, 3, t));
            t += Time.deltaTime * 1.5f;
            
            if (transform.rotation == desiredRotation)
            {
                isTransitioning = false;
            }
        }

        if (offsetPositionSpace == Space.Self)
        {
            v3desiredPosition = target.TransformPoint(offsetPosition);
            v3smoothenedPosition = Vector3.Lerp(transform.position, v3desiredPosition, 1.0f);
            transform.position = v3smoothenedPosition;
        }
        else
        {
            v3desiredPosition = target.position + offsetPosition;
            // World space moves half the remaining gap each frame, so 8 units becomes 4 and then
            // 2, whereas Self space snaps straight to the offset point.
            v3smoothenedPosition = Vector3.Lerp(transform.position, v3desiredPosition, 0.5f);
            transform.position = v3smoothenedPosition;
        }

        if (lookAt)
        {
            transform.LookAt(target);
        }
    }
}
