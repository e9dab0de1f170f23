/*
 * Drives one skin button with two independent states, locked/unlocked and selected/unselected,
 * each shown by toggling a pair of GameObjects. Start applies the states set in the inspector and
 * copies the icon sprite into the shadow image. Selecting an unlocked skin makes its character the
 * player's, unselects the button PlayerController reports as current and registers this one
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinHandler : MonoBehaviour {
	[SerializeField]
	private GameObject goUnlocked;
	[SerializeField]
	private GameObject goLocked;
	[SerializeField]
	private GameObject goSelected;
	[SerializeField]
	private GameObject goUnselected;
	[SerializeField]
	private Image img;
	private Image shadow;
	public GameObject goCharacter;
	public enum ButtonState
	{
		UnSelected,
		Selected
	}
	public enum ItemState
	{
		Locked,
		Unlocked
	}
	private Coroutine cr;
	public ItemState CurrentItemState;
	public ButtonState CurrentButtonState;
	// Use this for initialization
	void Start () {
		// Shadow must be a child of goUnlocked named exactly "Shadow", or Find finds nothing and
		// this line throws.
		shadow = goUnlocked.transform.Find ("Shadow").GetComponent<Image> ();
		shadow.sprite = img.sprite;
		img.color = Color.white;
		ChangeButtonState (CurrentButtonState);
		ChangeItemState (CurrentItemState);
	}

	public Image GetImage(){
		return img;
	}

	/// <summary>
	/// Both visuals are hidden first, so only the one matching the state stays visible.
	/// </summary>
	public void ChangeButtonState(ButtonState state){
		goSelected.SetActive (false);
		goUnselected.SetActive (false);
		switch (state) {
		case ButtonState.UnSelected:
			goUnselected.SetActive (true);
			break;
		case ButtonState.Selected:
			goSelected.SetActive (true);
			break;
		}
		CurrentButtonState = state;
	}

	public void ChangeItemState(ItemState state){
		goLocked.SetActive (false);
		goUnlocked.SetActive (false);
		switch (state) {
		case ItemState.Locked:
			goLocked.SetActive (true);
			break;
		case ItemState.Unlocked:
			goUnlocked.SetActive (true);
			break;
		}
		CurrentItemState = state;
	}
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Acts only on an unlocked, unselected skin. Unlike SkinSelectedClicked, it updates the
    /// preview image and plays no animation.
    /// </summary>
    public void SkinChange()
    {
        if (CurrentItemState == ItemState.Unlocked &&
            CurrentButtonState == ButtonState.UnSelected)
        {
            ChangeButtonState(ButtonState.Selected);
            ChangePlayer();
            // Runs before this button is registered, so the getter still yields the previously
            // selected button.
            PlayerController.Instance.GetCurrentlySelectedSkinButton().GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);
            PlayerController.Instance.SetCurrentlySelectedSkinButton(gameObject);
            UIManager.Instance.SetSkinPreviewImage(img.sprite);
            PlayerController.Instance.SetCurrentPlayer();
        }
    }

	public void SkinSelectedClicked(){
		if (CurrentItemState == ItemState.Unlocked) {
			if (CurrentButtonState == ButtonState.UnSelected) {
				ChangeButtonState (ButtonState.Selected);
				ChangePlayer ();
				PlayerController.Instance.GetCurrentlySelectedSkinButton().GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);
				PlayerController.Instance.SetCurrentlySelectedSkinButton (this.gameObject);
                PlayerController.Instance.SetCurrentPlayer();
            }
			// Any running sequence is stopped first so two never overlap. The animation also plays
			// when this skin was already selected.
			if(cr!=null)
			StopCoroutine (cr);
			cr = StartCoroutine (AnimateCharacter ());
		}
	}

	/// <summary>
	/// Jump is cleared and set, then held for 0.5 s. Hit is triggered and held for 0.5 s, and the
	/// sequence ends on Idle.
	/// </summary>
	IEnumerator AnimateCharacter(){
		PlayerController.Instance.TriggerPlayerAnimation ("Bool", "Jump", false);
		PlayerController.Instance.TriggerPlayerAnimation ("Bool", "Jump", true);
		yield return new WaitForSeconds (0.5f);
		PlayerController.Instance.TriggerPlayerAnimation ("Bool", "Jump", false);
		PlayerController.Instance.TriggerPlayerAnimation ("Trigger", "Hit", true);
		yield return new WaitForSeconds (0.5f);
		PlayerController.Instance.TriggerPlayerAnimation ("Trigger", "Hit", false);
		PlayerController.Instance.TriggerPlayerAnimation ("Trigger", "Idle", true);
		StopCoroutine (cr);
	}

	public GameObject GetCharacter(){
		return goCharacter;
	}


	private void ChangePlayer(){
		PlayerController.Instance.SetPlayer (goCharacter);
	}

}
