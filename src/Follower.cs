/*
 * Exposes one call that fires the Animator's Fly trigger.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    [SerializeField] Animator animator;
    void Start()
    {
        
    }

    public void PlayFlyAnimation()
    {
        animator.SetTrigger("Fly");
    }
}
