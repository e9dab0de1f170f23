/*
 * Drives every menu panel of the game from one scene-wide instance. Panels are listed by string
 * key and shown or hidden by moving their RectTransform offsets on or off screen, while
 * CurrentPanel and PreviousPanel record navigation. Gem and score counters are either written at
 * once or counted up one unit per frame in LateUpdate, toward a target that other methods set. The
 * revive timer runs in Update while isRevive is set. Settings, gem totals and the gift price are
 * read from PlayerPrefs each time they are shown. Other scripts reach all of this through the
 * static Instance, which Awake must set before they call in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that woke last; it stays null until then, so calls made earlier
    /// through it fail.
    /// </summary>
    public static UIManager Instance;
    [SerializeField] GameObject goUICanvas;
	[SerializeField] GameObject goUICanvas2;
    /// <summary>
    /// Lookups use List.Find, so with duplicate keys only the first entry is ever used, and a key
    /// missing from the list makes the lookup methods throw.
    /// </summary>
    public List<PanelDetail> listOfPanels;
    /// <summary>
    /// Key of the panel shown last through ActivatePanel or ActivePanelForThisKeyWithoutFadding;
    /// the fading variants leave it unchanged.
    /// </summary>
    public string CurrentPanel;
    public string PreviousPanel;
    public string NextPanel;


    #region Main Menu UI Variables

    [Header("Main Menu UI Variables")]
    [SerializeField] Text txtBestScore;
    [SerializeField] Button btnTopWatchVideoAd;
    [SerializeField] Button btnNoAds;
    [SerializeField] Button btnPlay;
    [SerializeField] Button btnSkins;
    [SerializeField] Image imgSkinNotif;
	[SerializeField] Image imgTitle;

    #endregion

    #region In Game Variables

    [Header("In Game Variables")]
    [SerializeField] Image imgBar;
	[SerializeField] Image imgPrevLevelCircle;
	[SerializeField] Image imgNextLevelCircle;
    [SerializeField] Image imgTapToStart;
    [SerializeField] Text txtPrevLevel;
	[SerializeField] Text txtNextLevel;
    [SerializeField] Text txtDiamondCount;
	[SerializeField] Text txtSteps;
    [SerializeField] Color clrPink;
	[SerializeField] Color clrWhite;

    [SerializeField] GameObject goHeader;
    [SerializeField] GameObject goDiamondEffect;
    [SerializeField] GameObject goTextAnimationParent;
    [SerializeField] GameObject goIncreaseStepAnimPrefab;
    Coroutine crDiamond;

    #endregion

    #region Setting UI Variables

    [Header("Setting UI Variables")]
	[SerializeField] Image imgVolume;
    [SerializeField] Image imgVibrate;
    [SerializeField] Sprite imgVolOn;
    [SerializeField] Sprite imgVolOff;
    [SerializeField] Sprite imgVibrateOn;
	[SerializeField] Sprite imgVibrateOff;

    #endregion

    #region Skin Change UI Variables

    [Header("Skin Change UI Variables")]
    [SerializeField] Image imgPreview;
	[SerializeField] Image imgPreviewShadow;
	[SerializeField] Image imgBuyNotif;
    [SerializeField] Text txtDiamondCount2;
    [SerializeField] Button btnSkinChangeWatchVideoAd;
	[SerializeField] Button btnBuySkin;

    #endregion

    #region Unlock Skin UI Variables

    [Header("Unlock Skin UI Variables")]
	[SerializeField] RectTransform rtUIItems;
    [SerializeField] Animator animUnlockSkin;
    [SerializeField] GameObject goSpecialEffects;
    [SerializeField] Text txtDiamondCount3;
	[SerializeField] Image imgBuyNotif2;

    #endregion

    #region Unlock Skin UI 2 Variables

    [Header("Unlock Skin UI 2 Variables")]
    [SerializeField] Button btnUnlockSkinWatchVid;
	[SerializeField] Animator animUnlockSkin2;
	[SerializeField] GameObject goUnlockSkinButtons;
    [SerializeField] GameObject goUISkin2Camera;

    #endregion

    #region Revive UI Variables

    [Header("Revive UI Variables")]
    [SerializeField] Image imgReviveCountdownBar;
    [SerializeField] Text txtReviveCountDown;
    [SerializeField] Text txtContinue;
    [SerializeField] Button btnRevive;
    [SerializeField] Button btnNoThanks;

    #endregion

    #region Game Over UI Variables

    [Header("Game Over UI Variables")]
	[SerializeField] Text txtGameOverBestScore;
	[SerializeField] Text txtGameOverSteps;

    #endregion

    #region Confetti Variables

    [Header("Confetti Variables")]
	[SerializeField] GameObject goConfetti;
	Coroutine crConfetti;

    #endregion

    #region Gatcha Variables

    [Header("Gatcha Variables")]
    [SerializeField] Image imgGatchaButton1;
    [SerializeField] Image imgGatchaButton2;
    [SerializeField] Sprite spriteGatcha100;
    [SerializeField] Sprite spriteGatcha200;
    [SerializeField] Sprite spriteGatcha300;
    [SerializeField] Sprite spriteGatcha400;
    [SerializeField] Sprite spriteGatcha500;
    int nCurrentGatcha;

    #endregion

    /// <summary>
    /// Count-up state: while a flag is set, LateUpdate moves the current value one unit per frame
    /// toward its maximum.
    /// </summary>
    bool incDiamond, incScore;
    bool isRevive;
    int nMaxDiamond, nCurrDiamond;
    int nCurrScore, nMaxScore;
    /// <summary>
    /// Seconds left on the revive timer; it starts at 5 and decreases only while isRevive is true.
    /// </summary>
    float fReviveCountdown;
    /// <summary>
    /// Cached settings flags, 1 for on and 0 for off, both defaulting to 1 when nothing is saved.
    /// </summary>
    int nVolume, nVibrate;
    void Awake(){
        Instance = this;
    }

    /// <summary>
    /// A serializable key-to-panel pair, so the panel list can be filled in the Inspector.
    /// </summary>
    [System.Serializable]
    public class PanelDetail{
        public string key;
        public GameObject panel;
    }

    void UpdatePanels(){
        
    }

    /// <summary>
    /// Hides every panel, then shows GamePlay and Home; Home goes second, so CurrentPanel ends as
    /// "Home" and PreviousPanel stays null.
    /// </summary>
    void Start(){
        InactiveAll();
        ActivePanelForThisKeyWithoutFadding("GamePlay");
		ActivePanelForThisKeyWithoutFadding("Home");

        // Loads the saved settings into the cache, but the setting icons are refreshed only later,
        // by UpdateSettingsButtons or a toggle.
        nVolume = PlayerPrefs.GetInt ("Volume", 1);
		nVibrate = PlayerPrefs.GetInt ("Vibrate", 1);

		UpdateGatchaButtons();

        // offsetMin and offsetMax are distances from the anchors, so this insets the unlock-skin
        // items 20 units on each side, 450 from the bottom and 820 from the top.
        rtUIItems.offsetMin = new Vector2(20f, 450f);
		rtUIItems.offsetMax = new Vector2(-20f, -820f);

		imgTitle.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        System.GC.Collect();

        // The gem and score count-up in LateUpdate advances one unit per frame, so this frame rate
        // also sets how fast they count.
        Application.targetFrameRate = 60;
        

        System.GC.Collect();
    }

    void Update(){
        if(isRevive){
            fReviveCountdown -= Time.deltaTime;
            // "F0" rounds to a whole number, so 4.6 seconds left shows "5", and the label reads
            // "0" once under half a second remains.
            txtReviveCountDown.text = fReviveCountdown.ToString("F0");
            // Fill is the share of the 5-second start value that is left; 2.5 seconds left gives
            // half a bar.
            imgReviveCountdownBar.fillAmount = fReviveCountdown/5f;
            // The decline button stays hidden for the first half of the countdown and shows from
            // 2.5 seconds down.
            if(fReviveCountdown <= 2.5f){
                btnNoThanks.gameObject.SetActive(true);
            }else{
                btnNoThanks.gameObject.SetActive(false);
            }
            // On expiry the timer is stopped first, so this branch runs once; then the revive
            // panel moves off screen and the game-over panel is shown.
            if(fReviveCountdown <= 0f){
                PauseReviveCountDown();
                DeactivatePanel("Revive");
                ActivePanelForThisKeyWithoutFadding("GameOver");
            }
        }
    }

	/// <summary>
	/// Resumes the timer after a pause; the revive button becomes clickable again only if time
	/// remains, so an expired timer leaves it disabled.
	/// </summary>
	public void ContinueReviveCountdown () {
		isRevive = true;
        if(fReviveCountdown > 0f)
		    btnRevive.interactable = true;
	}

    /// <summary>
    /// Resumes the timer but leaves the revive button's clickable state unchanged.
    /// </summary>
    public void ReviveClickedButNoSignal(){
        isRevive = true;
    }



    /// <summary>
    /// Freezes the timer at its current value and disables the revive button;
    /// ContinueReviveCountdown or StartReviveCountdown resumes it.
    /// </summary>
    public void PauseReviveCountDown(){
        isRevive = false;
        btnRevive.interactable = false;
    }

    /// <summary>
    /// Each frame adds one until the target is reached, then writes the target and clears the flag;
    /// going from 40 to 43 takes three counting frames and a fourth that stops.
    /// </summary>
    void LateUpdate(){
        if(incDiamond){
            if(nCurrDiamond < nMaxDiamond){
                nCurrDiamond++;
                txtDiamondCount.text = nCurrDiamond.ToString();
            }else{
                txtDiamondCount.text = nMaxDiamond.ToString();
                incDiamond = false;
            }

			// The gem labels of the skin and unlock screens copy the in-game one on every counting
			// frame, so all three agree.
			txtDiamondCount2.text = txtDiamondCount.text;
			txtDiamondCount3.text = txtDiamondCount.text;
        }

        if(incScore){
            if(nCurrScore < nMaxScore){
                nCurrScore++;
                txtSteps.text = nCurrScore.ToString();
            }else{
                txtSteps.text = nMaxScore.ToString();
                incScore = false;
            }
        }
    }

	/// <summary>
	/// Reads the current gift price from PlayerPrefs, with 100 as the default, and shows the
	/// matching sprite on both gift buttons.
	/// </summary>
	public void UpdateGatchaButtons () {
        nCurrentGatcha = PlayerPrefs.GetInt("CurrentGatcha", 100);

        switch(nCurrentGatcha)
        {
            case 100: 
                imgGatchaButton1.sprite = spriteGatcha100;
                imgGatchaButton2.sprite = spriteGatcha100;
                break;
            case 200: 
                imgGatchaButton1.sprite = spriteGatcha200;
                imgGatchaButton2.sprite = spriteGatcha200;
                break;
            case 300: 
                imgGatchaButton1.sprite = spriteGatcha300;
                imgGatchaButton2.sprite = spriteGatcha300;
                break;
            case 400: 
                imgGatchaButton1.sprite = spriteGatcha400;
                imgGatchaButton2.sprite = spriteGatcha400;
                break;
            case 500: 
                imgGatchaButton1.sprite = spriteGatcha500;
                imgGatchaButton2.sprite = spriteGatcha500;
                break;
            // A stored price outside the five listed shows the 100 sprite, but the affordability
            // check below still compares against the stored value.
            default:
                imgGatchaButton1.sprite = spriteGatcha100;
                imgGatchaButton2.sprite = spriteGatcha100;

                break;
        }
			

		// All three "can buy" markers show when saved gems are at least the price; 250 gems
		// against a price of 200 shows them.
		if (PlayerPrefs.GetInt("Diamonds", 0) >= nCurrentGatcha) {
			imgBuyNotif.gameObject.SetActive (true);
			imgBuyNotif2.gameObject.SetActive (true);
			imgSkinNotif.gameObject.SetActive (true);
		} else {
			imgBuyNotif.gameObject.SetActive (false);
			imgBuyNotif2.gameObject.SetActive (false);
			imgSkinNotif.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Starting sets GiftDrop only while it is false, so a repeated call leaves the drop state as
	/// it is; stopping clears the open state on both animators and hides the effects.
	/// </summary>
	public void AnimateNewSkinAnimation (bool bEnable) {
        if(bEnable){
			if (!animUnlockSkin.GetBool ("GiftDrop")) {
				animUnlockSkin.SetBool ("GiftDrop", bEnable);
			}
        }else{
			animUnlockSkin.SetBool ("GiftOpenIP5", bEnable);
			animUnlockSkin2.SetBool ("GiftOpenIP5", bEnable);
            goSpecialEffects.SetActive(bEnable);
        }
	}

	/// <summary>
	/// Puts the gift camera in a fixed pose, then moves both animators from the ready state to the
	/// open state.
	/// </summary>
	public void OpenGiftTapped () {
        goUISkin2Camera.transform.localPosition = new Vector3 (-6.134944f, 1.8f, -3.680903f);
        goUISkin2Camera.transform.localEulerAngles = new Vector3 (5.69f, 70.4f, 0f);
        animUnlockSkin.SetBool ("GiftReadyIP5", false);
		animUnlockSkin.SetBool ("GiftOpenIP5", true);
		animUnlockSkin2.SetBool ("GiftOpenIP5", true);
	}

    /// <summary>
    /// Turning on activates the camera before its Animator flag is set, and turning off clears the
    /// flag before deactivating it, so the flag is only ever changed on an active object; the
    /// player is disabled while the camera is on.
    /// </summary>
    public void EnableCameraGiftOpening (bool bEnable) {
        if(bEnable){
            goUISkin2Camera.SetActive(bEnable);
            PlayerController.Instance.EnablePlayer (!bEnable);
            goUISkin2Camera.GetComponent<Animator>().SetBool("CameraSkinOpenIP5", bEnable);
        }else{
            goUISkin2Camera.GetComponent<Animator>().SetBool("CameraSkinOpenIP5", bEnable);
            goUISkin2Camera.SetActive(bEnable);
        }
        PlayerController.Instance.EnablePlayer (!bEnable);
    }

	public void DisableNoAdsButton () {
		btnNoAds.interactable = false;
	}

	public void AllSkinsUnlocked () {
		btnBuySkin.interactable = false;
		btnTopWatchVideoAd.interactable = false;
		btnSkinChangeWatchVideoAd.interactable = false;
		btnUnlockSkinWatchVid.interactable = false;
	}

    public void EnableInGameTapToPlay (bool isEnabled) {
        imgTapToStart.gameObject.SetActive (isEnabled);
	}

    public void SetSkinPreviewImage(Sprite spriteSkin){
		imgPreview.sprite = spriteSkin;
		imgPreviewShadow.sprite = spriteSkin;
    }

    /// <summary>
    /// Starts a fresh 5-second countdown and makes sure the revive button is clickable; Update
    /// measures the bar against this same 5.
    /// </summary>
    public void StartReviveCountdown(){
        isRevive = true;
        if(!btnRevive.IsInteractable()){
            btnRevive.interactable = true;
        }
        fReviveCountdown = 5f;
    }

	/// <summary>
	/// Reloads both settings from PlayerPrefs and refreshes their icons, so the icons match the
	/// saved values.
	/// </summary>
	public void UpdateSettingsButtons () {
		nVolume = PlayerPrefs.GetInt ("Volume", 1);
		nVibrate = PlayerPrefs.GetInt ("Vibrate", 1);
		UpdateImageVibrate ();
		UpdateImageVolume ();
	}

	/// <summary>
	/// The same best score goes to the home label as a bare number and to the game-over label with
	/// a prefix.
	/// </summary>
	public void UpdateBestScore (int nScore) {
        txtBestScore.text = nScore.ToString();
		txtGameOverBestScore.text = "BEST SCORE: " + nScore;
	}

	public void UpdateLastScore () {
		txtGameOverSteps.text = GameplayManager.Instance.GetGameScore().ToString();
	}

    /// <summary>
    /// Returns the cached value, 1 for on and 0 for off, which is current after Start,
    /// UpdateSettingsButtons or a toggle.
    /// </summary>
    public int CheckIfVolumeOn(){
        return nVolume;
    }

    public int CheckIfVibrateOn(){
        return nVibrate;
    }

	/// <summary>
	/// Reads the saved value rather than the cache and flips it, so 0 becomes 1 and any other value
	/// becomes 0; then it saves the result and refreshes the icon.
	/// </summary>
	public void OnVibrateClicked () {
		nVibrate = PlayerPrefs.GetInt ("Vibrate", 1);
		if (nVibrate == 0) {
			nVibrate = 1;
		} else {
			nVibrate = 0;
		}

		ToggleVibrate (nVibrate);
	}

	/// <summary>
	/// Same flip as for vibration, applied to the saved volume.
	/// </summary>
	public void OnSoundClicked () {
		nVolume = PlayerPrefs.GetInt ("Volume", 1);
		if (nVolume == 0) {
			nVolume = 1;
		} else {
			nVolume = 0;
		}

		ToggleSound (nVolume);
	}

    /// <summary>
    /// Shows the gem total in compact form and refreshes the same "can buy" markers as
    /// UpdateGatchaButtons.
    /// </summary>
    public void UpdateDiamond () {
        int n = PlayerPrefs.GetInt("Diamonds", 0);
		if (n >= PlayerPrefs.GetInt ("CurrentGatcha", 100)) {
			imgBuyNotif.gameObject.SetActive (true);
			imgBuyNotif2.gameObject.SetActive (true);
			imgSkinNotif.gameObject.SetActive (true);
		} else {
			imgBuyNotif.gameObject.SetActive (false);
			imgBuyNotif2.gameObject.SetActive (false);
			imgSkinNotif.gameObject.SetActive (false);
		}
        // The thousands and the hundreds digit are both truncated, not rounded: 999 shows "999",
        // 2050 shows "2K" and 2399 shows "2.3K".
        int nThousands = n / 1000;
        int nDecimal = n % 1000 / 100;
        if(nThousands <= 0){
            txtDiamondCount.text = n.ToString();
        }else if(nDecimal <= 0){
            txtDiamondCount.text = nThousands.ToString() + "K";
        }else{
            txtDiamondCount.text = nThousands.ToString() + "." + nDecimal.ToString() + "K";
        }

        txtDiamondCount2.text = txtDiamondCount.text;
        txtDiamondCount3.text = txtDiamondCount.text;
    }
    /// <summary>
    /// Plays the "Animate" trigger on the gem labels of the skin and unlock screens, not on the
    /// in-game label.
    /// </summary>
    public void AnimateInsufficientDiamond(){
        txtDiamondCount2.GetComponent<Animator>().SetTrigger("Animate");
        txtDiamondCount3.GetComponent<Animator>().SetTrigger("Animate");
    }
    /// <summary>
    /// Sets the start value for the gem count-up, which then climbs from here to the saved total.
    /// </summary>
    public void SetCurrentDiamond(int nVal){
        nCurrDiamond = nVal;
    }

    /// <summary>
    /// Spawns a copy of the gem effect as a child of the header and activates it.
    /// </summary>
    public void TriggerAcquireDiamondAnim () {
        GameObject goEffect = Instantiate(goDiamondEffect, goHeader.transform);
        goEffect.SetActive(true);
    }

    /// <summary>
    /// Waits one frame before refreshing the gem display.
    /// </summary>
    public IEnumerator WaitForAcquireDiamondAnim () {
        yield return null;
        UpdateDiamondWithTime();
        StopCoroutine(crDiamond);
    }

    /// <summary>
    /// The count-up writes plain numbers, so it is used only below 1000 gems; at 1000 or more the
    /// compact text is written at once, so 1500 shows "1.5K".
    /// </summary>
    public void UpdateDiamondWithTime () {
        nMaxDiamond = PlayerPrefs.GetInt("Diamonds", 0);
        if(nMaxDiamond/1000 <= 0){
            incDiamond = true;
        }else{
            incDiamond = false;
            UpdateDiamond();
        }
    }

    /// <summary>
    /// Returns the panel GameObject for a key, or throws when no entry has that key.
    /// </summary>
    public GameObject GetPanelGameobject(string key){
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            return pd.panel;
        }else{
            throw new System.Exception("key does not exist");
        }
    }

    /// <summary>
    /// Returns the key of the first listed panel whose GameObject is active, or an empty string if
    /// none is; a panel moved off screen still counts as active.
    /// </summary>
    public string GetCurrentPanelKey(){
        string key = "";
        foreach(PanelDetail pd in listOfPanels){
            if(pd.panel.activeSelf){
                key = pd.key;
                break;
            }
        }
        return key;
    }
    
    /// <summary>
    /// The two unlock-skin keys are shown without touching CurrentPanel or PreviousPanel, so the
    /// navigation history survives them; PreviousPanel is replaced only when the key differs, so
    /// showing the current panel again keeps the earlier one.
    /// </summary>
    public void ActivatePanel(string key){
        if(key != "UnlockSkinUI" && key != "UnlockSkinUI2"){
            if(key != CurrentPanel){
                PreviousPanel = CurrentPanel;
            }
            CurrentPanel = key;
        }
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            // A shown panel is stretched to its anchors, with 10 units of overhang on every side.
            pd.panel.GetComponent<RectTransform>().offsetMax = new Vector2(10f, 10f);
            pd.panel.GetComponent<RectTransform>().offsetMin = new Vector2(-10f, -10f);
        }else{
            throw new System.Exception("key does not exist");
        }
    }

    /// <summary>
    /// Hides a panel by shifting it 3000 units to the left rather than deactivating it, so its
    /// GameObject stays active; CurrentPanel is not changed.
    /// </summary>
    public void DeactivatePanel(string key){
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            pd.panel.GetComponent<RectTransform>().offsetMax = new Vector2(-3000f, 10f);
            pd.panel.GetComponent<RectTransform>().offsetMin = new Vector2(-3000f, 10f);
        }else{
            throw new System.Exception("key does not exist");
        }
    }

    public string GetCurrentPanel(){
        return CurrentPanel;
    }
    public string GetPreviousPanel(){
        return PreviousPanel;
    }

    public void SetInGameLevelHeader(int prev, int next){
        txtPrevLevel.text = prev.ToString();
        txtNextLevel.text = next.ToString();
    }

    /// <summary>
    /// When shown, the saved game score (0 if none) becomes the current score; the label is
    /// rewritten only for a positive score, so with 0 it keeps its old text.
    /// </summary>
    public void EnableSteps(bool isEnable){
        txtSteps.gameObject.SetActive(isEnable);
        if(isEnable){
            int nScore = PlayerPrefs.GetInt("GameScore");
            if(nScore > 0){
                txtSteps.text = nScore.ToString();
            }
            GameplayManager.Instance.SetGameScore(nScore);
        }
    }

    public void EnableUIUnlockSkinsButtons(bool isEnable){
        goUnlockSkinButtons.SetActive(isEnable);
    }

    /// <summary>
    /// Adds one point plus one per follower, so a score of 10 with 3 followers becomes 14; the
    /// total goes straight to both score labels without counting up.
    /// </summary>
    public void IncreaseScore(){
		int nSteps = PlayerController.Instance.GetFollowerCount () + 1;
		nCurrScore = GameplayManager.Instance.GetGameScore();
		nMaxScore = nCurrScore + nSteps;
		GameplayManager.Instance.SetGameScore(nMaxScore);
		txtGameOverSteps.text = nMaxScore.ToString();
		txtSteps.text = nMaxScore.ToString();
		Instantiate(goIncreaseStepAnimPrefab, goTextAnimationParent.transform);
    }

    /// <summary>
    /// Turns a level and the steps within it into a running score worth 100 per completed level, so
    /// level 3 with 25 steps gives 225; a score of 0 or less leaves the in-game label blank, while
    /// the game-over label still shows the number.
    /// </summary>
    public void IncreaseSteps(int nSteps, int nLevel){
        nSteps = 100*nLevel - 100 + nSteps; 
        GameplayManager.Instance.SetGameScore(nSteps);
        if(nSteps > 0){
            txtSteps.text = nSteps.ToString();
        }else{
            txtSteps.text = "";
        }
        txtGameOverSteps.text = nSteps.ToString();
    }

    /// <summary>
    /// A full bar takes 50 steps on level 1 or below, 70 on level 2 and 100 after that; 35 steps on
    /// level 2 fill half.
    /// </summary>
    public void IncreaseBar(int nFill){
        float fIncreaseVal = 0f;
        int nLevel = GameplayManager.Instance.GetLevel();
        if(nLevel <= 1){
            fIncreaseVal = 1f/50f;
        }else if(nLevel == 2){
            fIncreaseVal = 1f/70f;
        }else{
            fIncreaseVal = 1f/100f;
        }
        imgBar.fillAmount = nFill * fIncreaseVal;
        // Unity clamps fillAmount to 0..1, so a full bar reads exactly 1; the next-level circle
        // then turns pink with white text, and back otherwise.
        if(imgBar.fillAmount >= 1f){
			SetNextCircleColor (clrPink);
			SetNextLevelTextColor (clrWhite);
        }else{
			SetNextCircleColor (clrWhite);
			SetNextLevelTextColor (clrPink);
		}
    }

	public void SetNextCircleColor (Color clr) {
		imgNextLevelCircle.color = clr;
	}

	public void SetNextLevelTextColor (Color clr) {
		txtNextLevel.color = clr;
	}

    /// <summary>
    /// Activates the fade overlay, then hands it the panel; unlike the no-fade version, this leaves
    /// CurrentPanel and PreviousPanel unchanged.
    /// </summary>
    public void ActivePanelForThisKeyWithFadding(string key){
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            FadeManager.Instance.gameObject.SetActive(true);
            FadeManager.Instance.ActiveThisWithFaddingEffect(pd.panel);
        }else{
            throw new System.Exception("key does not exist" + key);
        }
    }

    public void ActivePanelForThisKeyWithFadding_andChangeCamera(string key, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition){
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            FadeManager.Instance.gameObject.SetActive(true);
            FadeManager.Instance.ActiveThisWithFaddingEffect_andChangeCamera(pd.panel, pCameraWidth, pCameraRotation, pCameraPosition);
        }else{
            throw new System.Exception("key does not exist");
        }
    }

    /// <summary>
    /// Sets CurrentPanel before the lookup and never touches PreviousPanel, so an unknown key is
    /// still recorded before the exception.
    /// </summary>
    public void ActivePanelForThisKeyWithoutFadding(string key){
        CurrentPanel = key;
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            pd.panel.GetComponent<RectTransform>().offsetMax = new Vector2(10f, 10f);
            pd.panel.GetComponent<RectTransform>().offsetMin = new Vector2(-10f, -10f);
        }else{
            throw new System.Exception("key does not exist" + key);
        }
    }

    public void ActivePanelForThisKeyWithoutFadding_andChangeCamera(string key, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition){
        PanelDetail pd = listOfPanels.Find(c=>c.key.Equals(key));
        if(pd != null){
            FadeManager.Instance.gameObject.SetActive(true);
            FadeManager.Instance.ActiveThisWithoutFaddingEffect_andChangeCamera(pd.panel, pCameraWidth, pCameraRotation, pCameraPosition);
        }else{
            throw new System.Exception("key does not exist");
        }
    }

    /// <summary>
    /// Makes the fade overlay opaque black, then calls Fade with the given duration.
    /// </summary>
    public void StartBlackAndFade(float pDuration){
        FadeManager.Instance.gameObject.SetActive(true);
        FadeManager.Instance.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        FadeManager.Instance.Fade(pDuration);
    }

    /// <summary>
    /// Passes null instead of a panel to the fading activation.
    /// </summary>
    public void InactiveAllWithFaddingEffect(){
         FadeManager.Instance.gameObject.SetActive(true);
         FadeManager.Instance.ActiveThisWithFaddingEffect(null);
    }
	public void InactiveAllWithFaddingEffect_andChangeCamera(string key, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition){
			FadeManager.Instance.gameObject.SetActive(true);
			FadeManager.Instance.ActiveThisWithFaddingEffect_andChangeCamera(null, pCameraWidth, pCameraRotation, pCameraPosition);
	}

    /// <summary>
    /// Resets both navigation keys to null and moves every listed panel off screen; null panel
    /// entries are skipped.
    /// </summary>
    public void InactiveAll(){
        PreviousPanel = null;
        CurrentPanel = null;
        foreach(PanelDetail pd  in listOfPanels){
            if(pd.panel != null){
                pd.panel.GetComponent<RectTransform>().offsetMax = new Vector2(-3000f, 10f);
                pd.panel.GetComponent<RectTransform>().offsetMin = new Vector2(-3000f, 10f);
            }
        }
    }

    public void RequestForReview () {
		UnityEngine.iOS.Device.RequestStoreReview();
	}

    /// <summary>
    /// Starting keeps the coroutine handle, so a later stop can end it early; stopping always hides
    /// the confetti, even when none was running.
    /// </summary>
    public void EnableConfetti (bool bEnable) {
        if(bEnable){
            crConfetti = StartCoroutine(PlayConfetti());
        }else{
            if(crConfetti != null)
                StopCoroutine(crConfetti);
            goConfetti.SetActive(bEnable);
        }
    }

    /// <summary>
    /// Shows the confetti for three seconds, then hides it.
    /// </summary>
    IEnumerator PlayConfetti () {
        goConfetti.SetActive(true);
		yield return new WaitForSeconds (3f);
		StopCoroutine(crConfetti);
		goConfetti.SetActive(false);
    }

    void ActiveAll(){
        foreach(PanelDetail pd  in listOfPanels){
            pd.panel.SetActive(true);
        }
    }

    /// <summary>
    /// Only 0 and 1 change the icon; any other value leaves the current sprite.
    /// </summary>
    void UpdateImageVolume () {
		if (nVolume == 1) {
			imgVolume.sprite = imgVolOn;
			return;
		} 
		if (nVolume == 0) {
			imgVolume.sprite = imgVolOff;
			return;
		}
	}

	void UpdateImageVibrate () {
		if (nVibrate == 1) {
			imgVibrate.sprite = imgVibrateOn;
			return;
		} 
		if (nVibrate == 0) {
			imgVibrate.sprite = imgVibrateOff;
			return;
		}
	}

    /// <summary>
    /// Saves the value, then refreshes the icon from the cached nVolume that the caller has already
    /// set.
    /// </summary>
    void ToggleSound (int n) {
		PlayerPrefs.SetInt ("Volume", n);
		UpdateImageVolume ();
	}

	void ToggleVibrate (int n) {
		PlayerPrefs.SetInt ("Vibrate", n);
		UpdateImageVibrate ();
	}
}
