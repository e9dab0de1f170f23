/*
 * Keeps the camera at a fixed offset from a target every LateUpdate, in the target's local space
 * or in world space, and optionally turns it to face the target. When facing is off and
 * GameplayManager reports the level finished, the offset is replaced by offsetWinPosition in the
 * target's local space.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] Space offsetPositionSpace = Space.Self;
    [SerializeField] bool lookAt = true;
    [SerializeField] Vector3 offsetPosition;
    [SerializeField] Vector3 offsetWinPosition;
    Vector3 v3smoothenedPosition;
    Vector3 v3desiredPosition;
    [SerializeField] bool isFirstStep;

    private void LateUpdate()
    {
        Refresh();
    }

    public void FirstStepCamera()
    {
        isFirstStep = true;
    }

    public void SetLookAt(bool p_lookat)
    {
        this.lookAt = p_lookat;
    }

    public void Refresh()
    {
        if (target == null)
        {
            // Logs every frame while the target is unset, since LateUpdate calls this
            // unconditionally.
            Debug.LogWarning("Missing target ref !", this);

            return;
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
            // A Lerp factor of 1 returns the desired position, so both branches snap rather than
            // smooth.
            v3smoothenedPosition = Vector3.Lerp(transform.position, v3desiredPosition, 1.0f);
            transform.position = v3smoothenedPosition;
        }

        if (lookAt)
        {
            transform.LookAt(target);
        }
        else
        {
            if (GameplayManager.Instance.isLevelFinished)
            {
                v3desiredPosition = target.TransformPoint(offsetWinPosition);
                v3smoothenedPosition = Vector3.Lerp(transform.position, v3desiredPosition, 1.0f);
                transform.position = v3smoothenedPosition;
            }
        }
    }
}
