/*
 * Acts as the scene's central game controller. It stores the run level, highest level, score, high
 * score, gems and skin unlock state in PlayerPrefs, and it drives each round through StartGame,
 * ShowStageClear, GameOver, revive and restart. Other scripts reach it through the static
 * Instance, and it calls UIManager, PlayerController, BaseController and MainMenu to switch
 * panels, move the player and manage the stairs. At launch the skins are split into an unlocked
 * list and an unlockable list, and every unlock path moves one skin between them and saves an
 * "UnlockedSkin" key. Ads are loaded and shown through ironSource, and launches, plays and level
 * milestones are sent to Tenjin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplayManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance: the getter fills it on first use, or the setter assigns it
    /// directly.
    /// </summary>
    private static GameplayManager instance;

    [Header("Tenjin Variables")]
    [SerializeField] private string tenjin_API_KEY = "YOUR_TENJIN_API_KEY"; 

    [Header("IronSource Variables")]
    [SerializeField]private MyAppStart appStart;
    public MainMenu mainmenu;

    [SerializeField] private Camera camPlayer;

    [Header("Background Reference Variables")]
    [SerializeField] private List<GameObject> goHorizonBackground = new List<GameObject>();

    [Header("Unlock Skin Variables")]
    [SerializeField] private List<GameObject> goSkinList = new List<GameObject>();
    /// <summary>
    /// After UpdateUnlockedSkinList runs, this list and goUnlockableSkinList together split
    /// goSkinList. Every unlock moves a skin from the unlockable list into this one.
    /// </summary>
    [SerializeField] private List<GameObject> goUnlockedSkinList = new List<GameObject>();
    [SerializeField] private List<GameObject> goUnlockableSkinList = new List<GameObject>();
    /// <summary>
    /// The level at which the next stage clear awards a random skin. Start overwrites it with the
    /// value from PlayerPrefs.
    /// </summary>
    public int nNextSkinUnlockLevel = 1;
    /// <summary>
    /// The level at which the next review prompt appears. It is read back from PlayerPrefs before
    /// each comparison.
    /// </summary>
    public int nNextReviewLevel = 3;

    public CameraController cameraController;
    /// <summary>
    /// One handle shared by the start delay and the deferred gift-panel purchase, so whichever
    /// coroutine starts later replaces the other's handle.
    /// </summary>
    private Coroutine cr;
    /// <summary>
    /// Handle for the delayed NextLevel call that follows a stage clear.
    /// </summary>
    private Coroutine crNextLevel;

    [Header("Audio Variables")]
    [SerializeField] private AudioSource asMain;
    [SerializeField] private AudioSource asHurdles;
    [SerializeField] AudioClip acWin, acConfirm, acThorn, acFallingObject, acJump, acDiamond, acFloat, acBoost;

    /// <summary>
    /// Index of the next background to show. Awake resets it to 0.
    /// </summary>
    private int nBG;

    [Header("Reference Variables")]
    public bool isGameStarted;
    public bool isGameOver;
    public bool isGameEnd;
    public bool isLevelFinished;
    /// <summary>
    /// Only PauseGame sets this, so ResumeGame can ignore calls when the game is not paused.
    /// </summary>
    private bool isPaused;

    public Text score, stars;
    /// <summary>
    /// gameDiamond mirrors the "Diamonds" key, but it is re-read from PlayerPrefs before every
    /// change, so the stored value is the one that counts.
    /// </summary>
    public int gameScore, gameDiamond, nHighestLevel, nLevel, nCurrentUnlockedSkinIndex;
    public GameObject goTapStageClear, goUnlockSkinButton;

    [SerializeField] private Image imgUnlockSkinPreview;
    [SerializeField] private Image imgUnlockShadowPreview;
    private GameObject goCurrentUnlockedSkin;

    [Header("Player Reference Variables")]
    public GameObject player;
    private GameObject prevPlayer;

    public static bool gameRestart;

    /// <summary>
    /// Returns the cached manager and searches the scene when the field is empty. After a scene
    /// reload, the destroyed object compares equal to null under Unity's rules, so the search runs
    /// again.
    /// </summary>
    public static GameplayManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameplayManager>();
            }
            return instance;
        }
        set { instance = value; }
    }

    public delegate void GameStartedAction(); // your event delegate
    public static event GameStartedAction OnGameStarted;

    public delegate void GameReStartedAction(); // your event delegate
    public static event GameStartedAction OnGameReStarted;

    public delegate void GameOverAction(); // your event delegate
    public static event GameOverAction OnGameOver;

    void Awake()
    {
        nBG = 0;
    }

    private void Start()
    {
        
    // Creates the Tenjin client with the serialized key and connects it at launch.
    BaseTenjin instance = Tenjin.getInstance (tenjin_API_KEY);
     
    instance.Connect ();

        // The first call shows background 0 and advances the index to 1.
        UpdateBackground();

        // A stored 1 under this key means ads were removed, so the UI hides the purchase button.
        if( PlayerPrefs.GetInt( "HoppingTower_NoAds") == 1)
        {
            UIManager.Instance.DisableNoAdsButton();
        }
        UIManager.Instance.UpdateBestScore(getHighScore());
        UIManager.Instance.UpdateDiamond();

        // Caches the run level and the highest level. Both default to 1 when nothing has been
        // saved.
        nLevel = GetLevel();
        nHighestLevel = GetHighestLevel();

        // Must run only once per scene load, because it appends to the skin lists and a second
        // call would add every skin again.
        UpdateUnlockedSkinList();

        nNextSkinUnlockLevel = GetNextSkinUnlockLevel();

        // The header shows the highest level reached and the one after it, for example 4 and 5.
        UIManager.Instance.SetInGameLevelHeader(nHighestLevel, nHighestLevel + 1);
    }

    #region Set Count

    /// <summary>
    /// Writes the value directly without comparing it to the stored high score, unlike
    /// ShowStageClear and GameOver.
    /// </summary>
    public void SetHighScore(int nCount)
    {
        PlayerPrefs.SetInt("HighScore", nCount);
    }

    /// <summary>
    /// Changes only the in-memory score. SaveGameScore is what persists it.
    /// </summary>
    public void SetGameScore(int nCount)
    {
        gameScore = nCount;
    }

    public void SaveGameScore()
    {
        PlayerPrefs.SetInt("GameScore", gameScore);
    }

    /// <summary>
    /// Updates the field and the saved key together, so a later GetNextSkinUnlockLevel returns the
    /// same value.
    /// </summary>
    public void SetNextSkinUnlockLevel(int p_nLevel)
    {
        nNextSkinUnlockLevel = p_nLevel;
        PlayerPrefs.SetInt("NextSkinUnlockLevel", nNextSkinUnlockLevel);
    }

    public void SetNextReviewLevel(int p_nLevel)
    {
        nNextReviewLevel = p_nLevel;
        PlayerPrefs.SetInt("NextReviewLevel", nNextReviewLevel);
    }

    public void SetLevel(int nCount)
    {
        PlayerPrefs.SetInt("Level", nCount);
    }

    public void SetHighestLevel(int nCount)
    {
        PlayerPrefs.SetInt("HighestLevel", nCount);
    }

    #endregion

    #region GetMethods

    public GameObject GetCurrentUnlockedSkin()
    {
        return goCurrentUnlockedSkin;
    }

    /// <summary>
    /// Reloads the value from PlayerPrefs and refreshes the field as a side effect. The default of
    /// 1 makes clearing level 1 award the first skin.
    /// </summary>
    public int GetNextSkinUnlockLevel()
    {
        nNextSkinUnlockLevel = PlayerPrefs.GetInt("NextSkinUnlockLevel", 1);
        return nNextSkinUnlockLevel;
    }

    /// <summary>
    /// Defaults to 3 when nothing is saved, and refreshes the field as a side effect.
    /// </summary>
    public int GetNextReviewLevel()
    {
        nNextReviewLevel = PlayerPrefs.GetInt("NextReviewLevel", 3);
        return nNextReviewLevel;
    }

    /// <summary>
    /// The same index is the skin id used in the "UnlockedSkin" keys and the "SelectedSkin" key.
    /// </summary>
    public GameObject GetSkinListByIndex(int n)
    {
        return goSkinList[n].gameObject;
    }

    /// <summary>
    /// Level of the current run. RestartButtonClicked resets it to 1, while HighestLevel survives
    /// restarts.
    /// </summary>
    public int GetLevel()
    {
        nLevel = PlayerPrefs.GetInt("Level", 1);
        return nLevel;
    }

    public int GetHighestLevel()
    {
        nHighestLevel = PlayerPrefs.GetInt("HighestLevel", 1);
        return nHighestLevel;
    }

    /// <summary>
    /// Returns 0 when no high score has ever been saved.
    /// </summary>
    public int getHighScore()
    {
        return PlayerPrefs.GetInt("HighScore");
    }

    public int GetGameScore()
    {
        return gameScore;
    }

    #endregion

    #region Increases Counter
    /// <summary>
    /// Adds nCount to the stored level and raises the stored highest level if the new level passes
    /// it. For example, level 4 with highest 4 and nCount 1 saves level 5 and highest 5.
    /// </summary>
    public void IncreaseLevel(int nCount)
    {
        nLevel = PlayerPrefs.GetInt("Level", 1);
        nLevel += nCount;
        PlayerPrefs.SetInt("Level", nLevel);

        nHighestLevel = GetHighestLevel();
        if (nLevel > nHighestLevel)
        {
            PlayerPrefs.SetInt("HighestLevel", nLevel);
        }
    }

    /// <summary>
    /// Adds to the stored highest level without comparing it to Level.
    /// </summary>
    public void IncreaseHighestLevel(int nCount)
    {
        nHighestLevel = PlayerPrefs.GetInt("HighestLevel", 1);
        nHighestLevel += nCount;
        PlayerPrefs.SetInt("HighestLevel", nHighestLevel);
    }

    /// <summary>
    /// The UI receives the balance from before nCount is added, and then the new total is saved.
    /// For example, with 40 stored and nCount 5, the UI gets 40 and 45 is saved.
    /// </summary>
    public void IncreaseDiamond(int nCount)
    {
        gameDiamond = PlayerPrefs.GetInt("Diamonds", 0);

        UIManager.Instance.SetCurrentDiamond(gameDiamond);

        gameDiamond += nCount;
        PlayerPrefs.SetInt("Diamonds", gameDiamond);
    }

    /// <summary>
    /// Subtracts with no lower bound. Both purchase methods check the balance before calling this.
    /// The UI is then refreshed from the stored value.
    /// </summary>
    public void DecreaseDiamond(int nCount)
    {
        gameDiamond = PlayerPrefs.GetInt("Diamonds", 0);

        gameDiamond -= nCount;
        PlayerPrefs.SetInt("Diamonds", gameDiamond);

        UIManager.Instance.UpdateDiamond();
    }

    #endregion

    #region GameControl Methods

    public void StartCameraAnimation()
    {
        // Fires the "StartCameraAnim" trigger on the Animator attached to the camera controller's
        // object.
        cameraController.GetComponent<Animator>().SetTrigger("StartCameraAnim");
    }

    /// <summary>
    /// Each round start advances the background, and StartGame runs half a second later.
    /// </summary>
    public void WaitForStartGame()
    {
        UpdateBackground();

        cr = StartCoroutine(IEWaitForStartGame());
    }

    IEnumerator IEWaitForStartGame()
    {
        // WaitForSeconds counts scaled time, so a timeScale of 0 set by PauseGame holds the start.
        yield return new WaitForSeconds(0.5f);

        StartGame();

        StopCoroutine(cr);
    }

    public void StartGame()
    {
        // Clearing DidRevive here gives every started round one chance at the revive offer in
        // GameOver.
        PlayerPrefs.SetInt("DidRevive", 0);

        UIManager.Instance.EnableInGameTapToPlay(true);

        isGameStarted = true;
        isLevelFinished = false;

        UIManager.Instance.EnableSteps(true);

        // Restarts the stair sequence at index 0 and puts the player's current stair there.
        BaseController.Instance.SetCurrentIndex(0);
        PlayerController.Instance.currentStair = BaseController.Instance.GetStairByIndex(0);

        // A kinematic rigidbody is not moved by gravity or physics forces.
        PlayerController.Instance.rb.isKinematic = true;
    }

    #endregion

    #region Tenjin Events

    public void OnPlayButtonClickedEvent()
    {
        BaseTenjin instance = Tenjin.getInstance (tenjin_API_KEY);
        instance.SendEvent ("StartButtonClicked");
    }

    /// <summary>
    /// Sends milestone events only for each level from 1 to 9 and for each multiple of 10 up to 50.
    /// For example, 7 sends "ReachedLevel7", 30 sends "ReachedLevel30", and 15 or 60 send nothing.
    /// </summary>
    public void OnLevelReachedEvent(int p_nLevel)
    {
        string sEvent = "";
        
        if (p_nLevel < 10)
        {
            sEvent = "ReachedLevel" + p_nLevel;
        } 
        else if (p_nLevel % 10 == 0 && p_nLevel <= 50)
        {
            sEvent = "ReachedLevel" + p_nLevel;
        }

        // An empty name means the level is not a milestone, so no Tenjin call is made.
        if (sEvent != "")
        {
            BaseTenjin instance = Tenjin.getInstance(tenjin_API_KEY);
            instance.SendEvent(sEvent);
        }
    }


    #endregion

    #region UI and Scene Methods

    /// <summary>
    /// Hides every background, shows the one at nBG, then advances nBG.
    /// </summary>
    public void UpdateBackground()
    {
        for (int i = 0; i < goHorizonBackground.Count; i++)
        {
            goHorizonBackground[i].SetActive(false);
        }

        goHorizonBackground[nBG].SetActive(true);
        nBG++;

        // For example, the fifth call shows index 4, nBG becomes 5 and is reset to 0, so the sixth
        // call shows index 0 again.
        if (nBG >= 5)
        {
            nBG = 0;
        }
    }

    /// <summary>
    /// A timeScale of 0 stops physics, animations and coroutines that wait in scaled time.
    /// </summary>
    public void PauseGame()
    {
        Time.timeScale = 0f;
        isPaused = true;
    }

    /// <summary>
    /// Only undoes a pause made by PauseGame. A timeScale set anywhere else is left as it is.
    /// </summary>
    public void ResumeGame()
    {
        if (isPaused)
        {
            Time.timeScale = 1f;
            isPaused = false;
        }
    }

    #endregion

    #region Audio Methods

    /// <summary>
    /// Plays nothing unless a round is running. The vibration on "Jump" depends only on the vibrate
    /// setting, so it still happens when volume is off.
    /// </summary>
    public void PlayAudio( string sAudio )
    {
        if(isGameStarted)
        {
            if (UIManager.Instance.CheckIfVibrateOn() == 1 && sAudio == "Jump")
            {
                VibrationManager.Instance.TriggerLightImpact();
            }

            if (UIManager.Instance.CheckIfVolumeOn() == 1)
            {
                // Jump, Diamond, Confirm and Win share asMain, so each one cuts off the last.
                // Thorn and Fall use asHurdles, so hazard sounds play over them. Any name not
                // listed plays nothing.
                switch (sAudio)
                {
                    case "Jump":
                        asMain.clip = acJump;
                        asMain.Play();

                        break;

                    case "Diamond":

                        asMain.clip = acDiamond;
                        asMain.Play();

                        break;

                    case "Thorn":

                        asHurdles.clip = acThorn;
                        asHurdles.Play();

                        break;

                    case "Fall":

                        asHurdles.clip = acFallingObject;
                        asHurdles.Play();

                        break;

                    case "Confirm":

                        asMain.clip = acConfirm;
                        asMain.Play();

                        break;

                    case "Win":

                        asMain.clip = acWin;
                        asMain.Play();

                        break;

                    case "Boost":

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Any value other than "Main" stops the hurdles source. Looping is switched off before the
    /// source is stopped.
    /// </summary>
    public void StopAudio(string sAudioSourceType)
    {
        if (sAudioSourceType == "Main")
        {
            asMain.loop = false;
            asMain.Stop();
        }
        else
        {
            asHurdles.loop = false;
            asHurdles.Stop();
        }
    }

    #endregion

    #region UI Methods 

    /// <summary>
    /// Ends the round on a clear and records score and progress. The order matters: the skin check
    /// uses the level just cleared, and the review check runs after the level has been increased.
    /// </summary>
    public void ShowStageClear()
    {
        isGameStarted = false;
        isGameEnd = true;

        UIManager.Instance.EnableSteps(false);

        // Saves the round score before comparing it with the high score.
        SaveGameScore();

        int nBestScore = getHighScore();

        if (gameScore > nBestScore)
        {
            PlayerPrefs.SetInt("HighScore", gameScore);
            nBestScore = gameScore;
        }

        UIManager.Instance.UpdateBestScore(nBestScore);
        UIManager.Instance.UpdateDiamond();

        // Runs before the level counters rise, so UpdateUnlockedSkin compares against the level
        // that was just cleared.
        UpdateUnlockedSkin();

        IncreaseHighestLevel(1);
        IncreaseLevel(1);

        if (PlayerPrefs.GetInt("HoppingTower_NoAds", 0) == 0)
        {
            // An interstitial is loaded only when ads have not been removed. RestartButtonClicked
            // is what shows it.
            IronSource.Agent.loadInterstitial();
        }
        BaseController.Instance.RemoveOccupants();

        // After IncreaseLevel(1), nLevel holds the next level. With the default review level of 3,
        // the prompt therefore appears when level 2 is cleared.
        if (nLevel == GetNextReviewLevel())
        {
            UIManager.Instance.RequestForReview();
            UpdateNextReviewLevel();
        }

        UIManager.Instance.ActivePanelForThisKeyWithoutFadding("StageClear");
    }

    /// <summary>
    /// Called only when nLevel equals the saved review level. Below 8, only level 3 moves the
    /// target, to 8. From then on each match adds 5, giving 8, 13, 18 and so on.
    /// </summary>
    public void UpdateNextReviewLevel()
    {
        if (nLevel < 8)
        {
            if (nLevel == 3)
            {
                SetNextReviewLevel(8);
            }
        } else
        {
            int nloc_ReviewLevel = GetNextReviewLevel();

            if(nloc_ReviewLevel == nLevel)
            {
                SetNextReviewLevel(nloc_ReviewLevel + 5);
            }
        }
    }

    /// <summary>
    /// Applies the newly unlocked skin, tells the main menu, and then has the player controller
    /// apply the current player.
    /// </summary>
    public void SkinChangeButtonClicked()
    {
        goCurrentUnlockedSkin.GetComponent<SkinHandler>().SkinChange();
        mainmenu.SkinChangePanelUIClicked();

        PlayerController.Instance.SetCurrentPlayer();
    }

    /// <summary>
    /// Marks the skin as unlocked and saves its index under "UnlockedSkinIndex", which
    /// AddSkinRewardVideo reads.
    /// </summary>
    void UnlockSkinByIndex(int nIndex)
    {
        PlayerPrefs.SetInt("UnlockedSkinIndex", nIndex);

        goUnlockSkinButton.SetActive(true);

        goSkinList[nIndex].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
        goSkinList[nIndex].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

        goCurrentUnlockedSkin = goSkinList[nIndex].gameObject;

        imgUnlockSkinPreview.sprite = goSkinList[nIndex].GetComponent<SkinHandler>().GetImage().sprite;
        imgUnlockShadowPreview.sprite = goSkinList[nIndex].GetComponent<SkinHandler>().GetImage().sprite;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any entry can be chosen. The
    /// list must not be empty; UpdateUnlockedSkin checks this before calling.
    /// </summary>
    void UnlockSkinByRandom()
    {
        int nRandomIndex = Random.Range(0, goUnlockableSkinList.Count);
        // The object's name must equal its index in goSkinList.
        int nSkinToUnlock = int.Parse(goUnlockableSkinList[nRandomIndex].name);

        goUnlockSkinButton.SetActive(true);

        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

        // Moving the skin between the lists stops it from being drawn again.
        goUnlockedSkinList.Add(goSkinList[nSkinToUnlock]);
        goUnlockableSkinList.Remove(goSkinList[nSkinToUnlock]);

        goCurrentUnlockedSkin = goSkinList[nSkinToUnlock].gameObject;

        imgUnlockSkinPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;
        imgUnlockShadowPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;

        // Saving this key makes UpdateUnlockedSkinList treat the skin as unlocked on the next
        // launch.
        PlayerPrefs.SetInt("UnlockedSkin" + nSkinToUnlock , 1);

        // If that was the last unlockable skin, the UI is told that all skins are unlocked.
        CheckUnlockableCount();
    }

    /// <summary>
    /// The price comes from "CurrentGatcha", which starts at 100. The current price is charged
    /// first, and the skin itself is chosen one frame later in WaitForPreparation.
    /// </summary>
    public void BuySkinByDiamondAtSkinGiftPanelUI()
    {
        gameDiamond = PlayerPrefs.GetInt("Diamonds", 0);
        int nloc_Diamond = PlayerPrefs.GetInt("CurrentGatcha", 100);

        if ( gameDiamond >= nloc_Diamond)
        {
            UIManager.Instance.EnableUIUnlockSkinsButtons(false);

            UIManager.Instance.AnimateNewSkinAnimation(false);

            mainmenu.BuySkinByDiamondsClicked();

            DecreaseDiamond(nloc_Diamond);

            nloc_Diamond += 100;

            // The price rises by 100 per purchase up to a cap of 500: 100, 200, 300, 400, 500,
            // then 500 again.
            if (nloc_Diamond >= 500)
            {
                nloc_Diamond = 500;
            }

            PlayerPrefs.SetInt("CurrentGatcha", nloc_Diamond);

            UIManager.Instance.UpdateGatchaButtons();

            cr = StartCoroutine(WaitForPreparation());
        } 
        else
        {
            // Nothing is charged or unlocked.
            UIManager.Instance.AnimateInsufficientDiamond();
        }
    }

    /// <summary>
    /// Waits one frame and then performs the same random unlock as BuySkinByDiamonds, including the
    /// player preview.
    /// </summary>
    IEnumerator WaitForPreparation()
    {
        yield return null;

        int nRandomIndex = Random.Range(0, goUnlockableSkinList.Count);
        int nSkinToUnlock = int.Parse(goUnlockableSkinList[nRandomIndex].name);

        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

        // Shows the chosen character on the player as a preview.
        PlayerController.Instance.SetTemporaryPreviewOfPlayer(goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().goCharacter);

        goUnlockedSkinList.Add(goSkinList[nSkinToUnlock]);
        goUnlockableSkinList.Remove(goSkinList[nSkinToUnlock]);

        goCurrentUnlockedSkin = goSkinList[nSkinToUnlock].gameObject;

        imgUnlockSkinPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;
        imgUnlockShadowPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;

        PlayerPrefs.SetInt("UnlockedSkin" + nSkinToUnlock, 1);

        CheckUnlockableCount();

        StopCoroutine(cr);
    }

    /// <summary>
    /// Uses the same pricing as the gift panel, but chooses the skin immediately and leaves the
    /// unlock buttons enabled.
    /// </summary>
    public void BuySkinByDiamonds()
    {
        gameDiamond = PlayerPrefs.GetInt("Diamonds", 0);
        int nloc_Diamond = PlayerPrefs.GetInt("CurrentGatcha", 100);

        if (gameDiamond >= nloc_Diamond)
        {
            mainmenu.BuySkinByDiamondsClicked();

            int nRandomIndex = Random.Range(0, goUnlockableSkinList.Count);
            // The skin is chosen before the charge. This needs at least one unlockable skin.
            int nSkinToUnlock = int.Parse(goUnlockableSkinList[nRandomIndex].name);

            DecreaseDiamond(nloc_Diamond);

            nloc_Diamond += 100;

            if( nloc_Diamond >= 500)
            {
                nloc_Diamond = 500;
            }

            PlayerPrefs.SetInt("CurrentGatcha", nloc_Diamond);

            UIManager.Instance.UpdateGatchaButtons();

            goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
            goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

            PlayerController.Instance.SetTemporaryPreviewOfPlayer(goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().goCharacter);

            goUnlockedSkinList.Add(goSkinList[nSkinToUnlock]);
            goUnlockableSkinList.Remove(goSkinList[nSkinToUnlock]);

            goCurrentUnlockedSkin = goSkinList[nSkinToUnlock].gameObject;

            imgUnlockSkinPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;
            imgUnlockShadowPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;

            PlayerPrefs.SetInt("UnlockedSkin" + nSkinToUnlock, 1);

            CheckUnlockableCount();
        } 
        else
        {
            UIManager.Instance.AnimateInsufficientDiamond();
        }
    }

    /// <summary>
    /// Unlocks a random skin at no gem cost, following the same steps as the purchase paths.
    /// </summary>
    public void AddRandomSkinRewardVideo()
    {
        UIManager.Instance.EnableUIUnlockSkinsButtons(false);

        UIManager.Instance.AnimateNewSkinAnimation(false);

        mainmenu.BuySkinByDiamondsClicked();

        int nRandomIndex = Random.Range(0, goUnlockableSkinList.Count);
        int nSkinToUnlock = int.Parse(goUnlockableSkinList[nRandomIndex].name);

        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
        goSkinList[nSkinToUnlock].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

        goUnlockedSkinList.Add(goSkinList[nSkinToUnlock]);
        goUnlockableSkinList.Remove(goSkinList[nSkinToUnlock]);

        PlayerController.Instance.SetTemporaryPreviewOfPlayer(goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().goCharacter);

        goCurrentUnlockedSkin = goSkinList[nSkinToUnlock].gameObject;

        imgUnlockSkinPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;
        imgUnlockShadowPreview.sprite = goSkinList[nSkinToUnlock].GetComponent<SkinHandler>().GetImage().sprite;

        PlayerPrefs.SetInt("UnlockedSkin" + nSkinToUnlock, 1);

        CheckUnlockableCount();
    }

    /// <summary>
    /// Unlocks the skin after the index saved in "UnlockedSkinIndex" rather than a random one. For
    /// example, a stored 2 unlocks 3 and saves 3, and with nothing stored the first call unlocks
    /// index 1. Once the last skin's index is stored, nothing happens.
    /// </summary>
    public void AddSkinRewardVideo()
    {
        if (PlayerPrefs.GetInt("UnlockedSkinIndex", 0) + 1 >= goSkinList.Count)
        {
            return;
        }

        mainmenu.BuySkinByDiamondsClicked();

        nCurrentUnlockedSkinIndex = PlayerPrefs.GetInt("UnlockedSkinIndex", 0);

        nCurrentUnlockedSkinIndex++;

        goSkinList[nCurrentUnlockedSkinIndex].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);
        goSkinList[nCurrentUnlockedSkinIndex].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);

        goUnlockedSkinList.Add(goSkinList[nCurrentUnlockedSkinIndex]);
        goUnlockableSkinList.Remove(goSkinList[nCurrentUnlockedSkinIndex]);

        goCurrentUnlockedSkin = goSkinList[nCurrentUnlockedSkinIndex].gameObject;

        imgUnlockSkinPreview.sprite = goSkinList[nCurrentUnlockedSkinIndex].GetComponent<SkinHandler>().GetImage().sprite;
        imgUnlockShadowPreview.sprite = goSkinList[nCurrentUnlockedSkinIndex].GetComponent<SkinHandler>().GetImage().sprite;

        PlayerPrefs.SetInt("UnlockedSkinIndex", nCurrentUnlockedSkinIndex);
        PlayerPrefs.SetInt("UnlockedSkin" + nCurrentUnlockedSkinIndex, 1);

        CheckUnlockableCount();
    }

    /// <summary>
    /// Rebuilds both lists from the saved "UnlockedSkin" keys. Skin 0 is forced to unlocked on
    /// every launch so at least one skin is always available, and the skin saved as "SelectedSkin"
    /// is shown as selected.
    /// </summary>
    private void UpdateUnlockedSkinList()
    {
        int nSelectedSkinIndex = PlayerPrefs.GetInt("SelectedSkin", 0);

        for ( int i = 0; i < goSkinList.Count; i++)
        {
            if(i == 0)
            {
                PlayerPrefs.SetInt("UnlockedSkin" + i, 1);
            }

            if (PlayerPrefs.GetInt("UnlockedSkin" + i, 0) == 1)
            {
                goUnlockedSkinList.Add(goSkinList[i]);
                goSkinList[i].gameObject.GetComponent<SkinHandler>().ChangeItemState(SkinHandler.ItemState.Unlocked);

                if ( i == nSelectedSkinIndex)
                {
                    goSkinList[i].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.Selected);
                } else
                {
                    goSkinList[i].gameObject.GetComponent<SkinHandler>().ChangeButtonState(SkinHandler.ButtonState.UnSelected);
                }
            } else
            {
                goUnlockableSkinList.Add(goSkinList[i]);
            }
        }

        CheckUnlockableCount();
    }

    /// <summary>
    /// Notifies the UI once no unlockable skin remains.
    /// </summary>
    void CheckUnlockableCount()
    {
        if( goUnlockableSkinList.Count <= 0)
        {
            UIManager.Instance.AllSkinsUnlocked();
        }
    }
     
    /// <summary>
    /// When skins remain and the cleared level matches the saved target, a random skin is unlocked
    /// and the next target follows the schedule 1, 2, 3, 5, 8, 12, then adds 5 each time. In that
    /// case no delayed NextLevel is started here; otherwise NextLevel runs after 1.5 seconds.
    /// </summary>
    void UpdateUnlockedSkin()
    {
        if (goUnlockableSkinList.Count > 0)
        {
            int nSkinToUnlockLevel = GetNextSkinUnlockLevel();

            if (nSkinToUnlockLevel == nLevel)
            {
                UnlockSkinByRandom();

                if (nLevel == 1)
                {
                    SetNextSkinUnlockLevel(2);
                }
                else if (nLevel == 2)
                {
                    SetNextSkinUnlockLevel(3);
                }
                else if (nLevel == 3)
                {
                    SetNextSkinUnlockLevel(5);
                }
                else if (nLevel == 5)
                {
                    SetNextSkinUnlockLevel(8);
                }
                else if (nLevel == 8)
                {
                    SetNextSkinUnlockLevel(12);
                }
                else
                {
                    // For example, after the unlock at 12 the next target is 17.
                    SetNextSkinUnlockLevel(nSkinToUnlockLevel + 5);
                }
            }
            else
            {
                crNextLevel = StartCoroutine(InitiateNextLevel());
            }
        } 
        else
        {
            crNextLevel = StartCoroutine(InitiateNextLevel());
        }

    }

    /// <summary>
    /// Ends the run. It keeps the highest level, resets the level to 1 and the score to 0, clears
    /// the follower count and revive flag, may show an interstitial, and reloads the scene.
    /// </summary>
    public void RestartButtonClicked()
    {
        isGameStarted = false;
        isGameOver = false;
        nLevel = GetLevel();

        if( nLevel > GetHighestLevel() )
        {
            SetHighestLevel(nLevel);
        }

        SetLevel(1);
        SetGameScore(0);
        SaveGameScore();

        PlayerPrefs.SetInt( "FollowerCount", 0 );
        PlayerPrefs.SetInt("DidRevive", 0);

        // An interstitial is shown only when one is ready and the highest level is at least 3, so
        // the first levels show no ad on restart.
        if (IronSource.Agent.isInterstitialReady() && GetHighestLevel() >= 3)
        {
            IronSource.Agent.showInterstitial();
        }

        // Reloading rebuilds the scene objects, so Start runs again.
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Declining the revive replaces the Revive panel with the GameOver panel.
    /// </summary>
    public void NoThanksClicked()
    {
        UIManager.Instance.DeactivatePanel("Revive");
        UIManager.Instance.ActivatePanel("GameOver");
    }

    public void RewardedVideoSkinsClicked()
    {
        appStart.ShowRewardedVideoButtonClicked("Skins");
    }

    public void RewardedVideoReviveClicked()
    {
        appStart.ShowRewardedVideoButtonClicked("Revive");
    }

    /// <summary>
    /// Continues the same run. It restores the flags, revives the player and sets DidRevive to 1 so
    /// GameOver won't offer another revive this round, then resumes removing stairs.
    /// </summary>
    public void ReviveButtonClicked()
    {
        isGameStarted = true;
        isGameOver = false;
        isGameEnd = false;

        PlayerController.Instance.ReviveCharacter();

        PlayerPrefs.SetInt("DidRevive", 1);

        UIManager.Instance.DeactivatePanel("Revive");
        UIManager.Instance.DeactivatePanel("GameOver");

        BaseController.Instance.ContinueRemovingStairs();
    }

    /// <summary>
    /// Saves a new high score and the highest level, and loads an interstitial unless ads have been
    /// removed.
    /// </summary>
    public void GameOver()
    {
        isGameStarted = false;
        isGameOver = true;
        isGameEnd = true;
        

        if ( gameScore > PlayerPrefs.GetInt("HighScore") )
        {
            PlayerPrefs.SetInt("HighScore", gameScore);
        }

        nLevel = GetLevel();

        if(nLevel > GetHighestLevel())
        {
            SetHighestLevel(nLevel);
        }

        UIManager.Instance.UpdateBestScore(getHighScore());

        if( PlayerPrefs.GetInt("HoppingTower_NoAds", 0) == 0)
        {
            IronSource.Agent.loadInterstitial();
        }

        // A revive is offered only when none was used this round and a rewarded video is
        // available. The score is kept so a revived round can continue with it.
        if( PlayerPrefs.GetInt("DidRevive", 0) == 0 && IronSource.Agent.isRewardedVideoAvailable() )
        {

            UIManager.Instance.ActivePanelForThisKeyWithoutFadding("Revive");
            UIManager.Instance.StartReviveCountdown();
        } 
        else
        {
            // Otherwise the round is final: the GameOver panel is shown and the saved score is
            // reset to 0.
            UIManager.Instance.ActivePanelForThisKeyWithoutFadding("GameOver");

            SetGameScore(0);
            SaveGameScore();
        }
    }

    /// <summary>
    /// Waits 1.5 seconds of scaled time before moving on.
    /// </summary>
    IEnumerator InitiateNextLevel()
    {
        yield return new WaitForSeconds(1.5f);

        NextLevel();

        StopCoroutine(crNextLevel);
    }

    /// <summary>
    /// Clears the end flag, hides the confetti and the StageClear panel, and readies the player for
    /// the next jump.
    /// </summary>
    public void NextLevel()
    {
        isGameEnd = false;

        UIManager.Instance.EnableConfetti(false);
        UIManager.Instance.DeactivatePanel("StageClear");


        PlayerController.Instance.ReadyToJump();
    }

    /// <summary>
    /// Shows or hides the player camera by switching its GameObject on or off.
    /// </summary>
    public void EnablePlayerCamera(bool isEnabled)
    {
        camPlayer.gameObject.SetActive(isEnabled);
    }

    public string GetTenjinApiKey()
    {
       return tenjin_API_KEY; 
    }

    #endregion

    /// <summary>
    /// The parameter hides the isPaused field, so this method never touches PauseGame's state. On
    /// resume it reconnects Tenjin and sends an event, and every pause change is passed on to
    /// ironSource.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (!isPaused) {
            
            BaseTenjin instance = Tenjin.getInstance (tenjin_API_KEY);
 
            instance.Connect ();
            instance.SendEvent ("nameWithValue", "value");
        }

        // IRONSOURCE ACTIONS
        IronSource.Agent.onApplicationPause (isPaused);

    }


    /// <summary>
    /// Quitting while the Revive panel is open abandons the run: the same reset as
    /// RestartButtonClicked is applied, without the ad or the scene reload.
    /// </summary>
    private void OnApplicationQuit()
    {
        if(UIManager.Instance.GetCurrentPanel() == "Revive")
        {
            isGameStarted = false;
            isGameOver = false;
            nLevel = GetLevel();

            if (nLevel > GetHighestLevel())
            {
                SetHighestLevel(nLevel);
            }

            SetLevel(1);
            SetGameScore(0);
            SaveGameScore();

            PlayerPrefs.SetInt("FollowerCount", 0);
            PlayerPrefs.SetInt("DidRevive", 0);
        }
        
    }

}
