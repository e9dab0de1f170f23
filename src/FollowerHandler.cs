/*
 * Resets a group of 30 child objects to stored poses and replays their fly animation.
 * ReturnPreviousState restores the root's pose for the current level and each child's local pose,
 * then deactivates the object, so the next enable plays Fly on every follower again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowerHandler : MonoBehaviour
{
    [SerializeField] Vector3 v3OrigPos;
    [SerializeField] Vector3 v3OrigPos50;
    [SerializeField] Vector3 v3OrigPos70;
    [SerializeField] Vector3 v3OrigRot;
    [SerializeField] Vector3 v3OrigRot50;
    [SerializeField] Vector3 v3OrigRot70;

    [SerializeField] List<Vector3> v3Pos = new List<Vector3>();
    [SerializeField] List<Vector3> v3Rot = new List<Vector3>();

    void Start()
    {

    }

    public void ReturnPreviousState()
    {
        // Levels 2 and 3 have their own stored pose; any other level uses the default.
        int nLevel = GameplayManager.Instance.GetLevel();
        if (nLevel == 2)
        {
            transform.position = v3OrigPos50;
            transform.localEulerAngles = v3OrigRot50;
        }
        else if (nLevel == 3)
        {
            transform.position = v3OrigPos70;
            transform.localEulerAngles = v3OrigRot70;
        }
        else
        {
            transform.position = v3OrigPos;
            transform.localEulerAngles = v3OrigRot;
        }

        // Requires at least 30 children and 30 entries in each list, or indexing throws.
        for (int n = 0; n < 30; n++)
        {
            transform.GetChild(n).localPosition = v3Pos[n];
            transform.GetChild(n).localEulerAngles = v3Rot[n];
        }
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        for (int n = 0; n < 30; n++)
        {
            transform.GetChild(n).GetComponentInChildren<Follower>().PlayFlyAnimation();
        }
    }

    void Update()
    {
        
    }
}
