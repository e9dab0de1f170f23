/*
 * Links a tower's animator to the game controllers. StartPreparation enables the animator and sets
 * a prepare flag. EndPrepAnim swaps that flag for an animate flag and sends the player to the
 * start. EndFollowers restores the followers and the player, clears the flag and disables the
 * animator. Levels 2 and 3 use parameters ending in 50 and 70, and other levels use the plain
 * names.
 */
using UnityEngine;

public class TowerMovementHandler : MonoBehaviour {

    [SerializeField]
    private Animator anim;
	[SerializeField]
	private GameObject goFollowerParent;
	
	// Use this for initialization
	void Start () {

	}

    public void EndOutAnim(){
        BaseController.Instance.EndTowerOutAnimation();
    }

    public void EndInAnim(){
        BaseController.Instance.EndTowerInAnimation();
    }

    public void StartAnimate()
    {
        anim.SetBool("Animate", true);
    }

	public void EndPrepAnim(){
		// The level is read again in each method, so a flag is cleared only if the level has not
		// changed since it was set.
		if (GameplayManager.Instance.GetLevel () == 2) {
			anim.SetBool ("PrepareTransition50", false);
			anim.SetBool ("Animate50", true);
		} else if (GameplayManager.Instance.GetLevel () == 3) {
			anim.SetBool ("PrepareTransition70", false);
			anim.SetBool ("Animate70", true);
		} else {
			anim.SetBool ("PrepareTransition", false);
			anim.SetBool ("Animate", true);
		}
		PlayerController.Instance.JumpToStart ();
	}

	public void EndFollowers (){
		goFollowerParent.GetComponent<FollowerHandler> ().ReturnPreviousState ();
		PlayerController.Instance.ResetFollowerPosition ();
		if (GameplayManager.Instance.GetLevel () == 2) {
			anim.SetBool ("Animate50", false);
		} else if (GameplayManager.Instance.GetLevel () == 3) {
			anim.SetBool ("Animate70", false);
		} else {
			anim.SetBool ("Animate", false);
		}
		// Disabling the animator freezes the tower. StartPreparation enables it again before
		// setting a flag.
		anim.enabled = false;
		PlayerController.Instance.PlayerLanding ();
        BaseController.Instance.ResetPreviousState();
	}

	public void StartPreparation(){
		PlayerController.Instance.PrepareTransitionFollowers ();
		if (GameplayManager.Instance.GetLevel () == 2) {
			anim.enabled = true;
			anim.SetBool ("PrepareTransition50", true);
		} else if (GameplayManager.Instance.GetLevel () == 3) {
			anim.enabled = true;
			anim.SetBool ("PrepareTransition70", true);
		} else {
			anim.enabled = true;
			anim.SetBool ("PrepareTransition", true);
		}
	}

	public void FollowerLanding ()
	{

	}

	// Update is called once per frame
	void Update () {
		
	}
}
