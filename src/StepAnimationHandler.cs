/*
 * On enable, turns on the first n+1 children, where n is the follower count capped at 30, then
 * triggers Animate. EndAnim destroys the object.
 */
using UnityEngine;

public class StepAnimationHandler : MonoBehaviour {

    [SerializeField]
    private Animator anim;

	private void OnEnable()
	{
		int n = PlayerController.Instance.GetFollowerCount ();

		if (n > 30) {
			n = 30;
		}

		for (int i = 0; i <= n; i++) {
			transform.GetChild (i).gameObject.SetActive (true);
		}
		anim.SetTrigger ("Animate");
	}
    
	public void EndAnim(){
		Destroy (gameObject);
	}
}
