/*
 * Relays the gift animation's stages to the game. The drop ends in a ready state with a tap
 * button; tapping hands the opening to UIManager; the camera move and confetti follow; and the end
 * shows the new look and the unlock buttons.
 */
using UnityEngine;

public class UnlockGiftSkinAnimationHandler : MonoBehaviour {
    Animator anim;
    [SerializeField] GameObject goButton;
    [SerializeField] GameObject goUIButtons;
    [SerializeField] GameObject goSpecialEffects;
    // Use this for initialization
    void Start () {
        // Caches this object's Animator, which EndDropAnimation uses to switch from the drop state
        // to the ready state.
        anim = transform.GetComponent<Animator>();
    }
    public void EndDropAnimation () {
        anim.SetBool ("GiftDrop", false);
        anim.SetBool("GiftReadyIP5", true);
        goButton.SetActive(true);
    }

	public void StartGiftOpeningAnimation () {
        UIManager.Instance.OpenGiftTapped();
        goButton.SetActive(false);
	}

    public void StartCameraTransition () {
        UIManager.Instance.EnableCameraGiftOpening(true);
    }

	public void MidGiftOpeningAnimation () {
        UIManager.Instance.EnableConfetti(true);
	}

	public void EndGiftOpeningAnimation () {
        goSpecialEffects.SetActive(true);
        PlayerController.Instance.AnimateTemporaryPlayer();
        UIManager.Instance.EnableUIUnlockSkinsButtons(true);
    }
	// Update is called once per frame
	void Update () {
		
	}
}
