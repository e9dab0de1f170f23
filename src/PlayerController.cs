/*
 * Moves a character up a chain of stair objects and keeps a trail of followers behind it. A held
 * tap in FixedUpdate starts Move_Routine toward the landing position BaseController gives for the
 * current index; on arrival the shared index, score and a "+1" pop advance. Update eases each
 * follower toward the stair behind the player or back to its rest slot. A boost pickup lifts the
 * body, enlarges its collider and lets FixedUpdate advance stair by stair with no tap until
 * EndBoost lowers it. Passing the last stair plays the win rotation and stage clear, and hitting a
 * hurdle runs the death sequence. nIndex, nextpos, nextrot, fTime and crAnimating are shared by
 * both update loops and the coroutines, and skin choice and follower count persist in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Cached by the Instance getter; filled by a scene search on first read if nothing was
    /// assigned.
    /// </summary>
    private static PlayerController instance;

    [SerializeField]
    private GameObject[] playerPrefabs;
    /// <summary>
    /// Template cloned by InstantiateFollowers, once for each counted follower.
    /// </summary>
    [SerializeField]
    private GameObject followerPrefab;
    /// <summary>
    /// Its child count bounds every follower loop, so goFollowers must hold at least that many
    /// entries in the same order.
    /// </summary>
    [SerializeField]
    private GameObject goFollowingParent;
    /// <summary>
    /// Children are switched on by UpdateAnimateFollowers up to the capped follower count, so it
    /// needs at least that many children.
    /// </summary>
    [SerializeField]
    private GameObject AnimFollowerParent;

    private Animator animator;
    [SerializeField]
    private List<GameObject> goFollowers = new List<GameObject>();
    [SerializeField]
    private List<Vector3> v3InitialFollowerPos = new List<Vector3>();
    [SerializeField]
    private List<Vector3> v3InitialFollowerPos2 = new List<Vector3>();
    [SerializeField]
    private List<Vector3> v3InitialFollowerRot = new List<Vector3>();
    [SerializeField]
    private List<Vector3> v3InitialFollowerRot2 = new List<Vector3>();

    [SerializeField]
    public GameObject goPlusOne;

    private Animation anim;

    [SerializeField]
    public GameObject goBreakAnim;

    public GameObject goParticle, goBoostFX;

    private bool bAnimating;

    /// <summary>
    /// Handle of the last movement coroutine; the routines end by stopping whatever this points to.
    /// </summary>
    private Coroutine crAnimating;

    public GameObject currentStair;

    [SerializeField]
    private int nIndex;
    /// <summary>
    /// nBoostIndex is the index at which the current boost ends; nCounter caches the capped value
    /// from GetCounter.
    /// </summary>
    private int nBoostIndex, nFollowerCount, nCounter;

    [SerializeField]
    private GameObject player, prevPlayer, newPreviewPlayer;

    private string playerName;

    [SerializeField]
    private GameObject selectedSkinButton;

    [SerializeField]
    private bool bJumping;

    public Rigidbody rb;
    public Vector3 dr;

    /// <summary>
    /// isReadyBoost is raised by a boost pickup and cleared at the end of EndBoost, and it keeps
    /// taps from starting jumps in between.
    /// </summary>
    private bool isDead, isFollowerJump, isFollowerLand, isReadyBoost;

    public bool isBoosted;

    [SerializeField]
    private Vector3 v3StartingPos, v3StartingRot, v3InitJumpPos, v3InitJumpRot;

    /// <summary>
    /// Targets shared by whichever movement routine is running; a new routine overwrites them.
    /// </summary>
    private Vector3 currentpos, nextpos, nextrot, winrot;

    /// <summary>
    /// startHideTiles makes StartRemovingStairs run once per run; PlayerLanding clears it.
    /// </summary>
    private bool startHideTiles, stopMove;

    /// <summary>
    /// fTime is the ease clock for follower motion and restarts at 0 on each jump or follower state
    /// change.
    /// </summary>
    private float fTime, xTime;

    private GameObject goCauseOfDeath;

    /// <summary>
    /// Ends at 0 after Awake and is passed as the pointer id in the UI check.
    /// </summary>
    int fingerID;
    bool onUI;

    public static PlayerController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PlayerController>();
            }
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Puts the object at the serialized start pose before any other script's Start reads it.
    /// </summary>
    void Awake()
    {
        transform.localPosition = v3StartingPos;
        transform.localEulerAngles = v3StartingRot;

        fingerID = -1;
        onUI = false;

        fingerID = 0;
    }

    void Start()
    {
        // FixedUpdate ends the game when this stair is deactivated, so it must point at a real
        // stair before play starts.
        currentStair = BaseController.Instance.GetStairByIndex(0);
        GetSavedSelectedPlayer();
    }

    /// <summary>
    /// Order matters: record the existing clone, swap in the saved skin's character (index 0 if
    /// none was saved), then destroy the old clone and spawn the new one.
    /// </summary>
    private void GetSavedSelectedPlayer()
    {
        SetPrevPlayer();
        SetPlayer(GameplayManager.Instance.GetSkinListByIndex(PlayerPrefs.GetInt("SelectedSkin", 0)).GetComponent<SkinHandler>().GetCharacter());
        SetCurrentPlayer();
    }

    /// <summary>
    /// The player clone needs Rigidbody, Animation, Animator and Player components; any of them
    /// switched off is switched back on.
    /// </summary>
    private void InitializePlayer()
    {
        rb = player.GetComponent<Rigidbody>();
        anim = player.GetComponent<Animation>();
        animator = player.GetComponent<Animator>();

        if (!anim.enabled)
            anim.enabled = true;

        if (!animator.enabled)
            animator.enabled = true;

        if (!player.GetComponent<Player>().enabled)
            player.GetComponent<Player>().enabled = true;

        nFollowerCount = GetFollowerCount();
        goFollowingParent.transform.localPosition = Vector3.zero;

        // Followers are spawned only when the parent is empty, so changing skin keeps the
        // followers that already exist.
        if (goFollowingParent.transform.childCount <= 0)
        {
            goFollowers = new List<GameObject>(GetCounter());
            InstantiateFollowers();
        }
        UpdateAnimateFollowers();

        playerName = player.name;
    }

    /// <summary>
    /// Switching off then on again makes effects that start on enable run again even when the
    /// object was already active.
    /// </summary>
    public void Smoke()
    {
        goParticle.SetActive(false);
        goParticle.SetActive(true);
    }

    /// <summary>
    /// Only turns children on, never off, so lowering the count leaves extra ones visible.
    /// </summary>
    void UpdateAnimateFollowers()
    {
        for (int i = 0; i < GetCounter(); i++)
        {
            AnimFollowerParent.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each clone is placed at its world rest position, shrunk to a quarter scale and gets its
    /// "WhitePigeon" child's collider enabled so it can be hit.
    /// </summary>
    void InstantiateFollowers()
    {
        for (int i = 0; i < GetCounter(); i++)
        {
            goFollowers.Add(Instantiate(followerPrefab, Vector3.zero, Quaternion.identity, goFollowingParent.transform));
            goFollowers[i].transform.Find("WhitePigeon").GetComponent<BoxCollider>().enabled = true;
            goFollowers[i].transform.position = v3InitialFollowerPos[i];
            goFollowers[i].transform.localEulerAngles = v3InitialFollowerRot[i];
            goFollowers[i].transform.localScale = Vector3.one * 0.25f;
        }
    }

    /// <summary>
    /// Puts each follower back on its rest slot, using local coordinates under the parent.
    /// </summary>
    public void ResetFollowerPosition()
    {
        goFollowingParent.SetActive(true);
        for (int i = 0; i < goFollowingParent.transform.childCount; i++)
        {
            goFollowers[i].transform.localPosition = v3InitialFollowerPos[i];
            goFollowers[i].transform.localEulerAngles = v3InitialFollowerRot[i];
        }
    }

    void AnimateFollowers()
    {
        for (int i = 0; i < goFollowingParent.transform.childCount; i++)
        {
            goFollowers[i].transform.Find("WhitePigeon").GetComponent<Follower>().PlayFlyAnimation();
        }
    }

    /// <summary>
    /// Caps the saved follower count at 30 for spawning and looping, e.g. 45 gives 30 and 12 gives
    /// 12.
    /// </summary>
    public int GetCounter()
    {
        if (nFollowerCount > 30)
        {
            nCounter = 30;
        }
        else
        {
            nCounter = nFollowerCount;
        }
        return nCounter;
    }

    public void WhileJumping(bool bisJumping)
    {
        bJumping = bisJumping;
    }

    /// <summary>
    /// Zeroing fTime restarts the eased step from a standstill.
    /// </summary>
    public void SetFollowerJump(bool bEnable)
    {
        fTime = 0f;
        isFollowerJump = bEnable;
    }

    public void SetFollowerLand(bool bEnable)
    {
        fTime = 0f;
        isFollowerLand = bEnable;
    }

    /// <summary>
    /// Hangs a "+1" clone 2.5 units above each counted follower at double local scale.
    /// </summary>
    public void EnableFollowerPlusOne()
    {
        for (int i = 0; i < GetCounter(); i++)
        {
            GameObject plusone = Instantiate(goPlusOne, goFollowers[i].transform);
            plusone.transform.localPosition = new Vector3(0, 2.5f, 0);
            plusone.transform.localScale = new Vector3(2, 2, 2);
            plusone.SetActive(true);
        }
    }

    /// <summary>
    /// Resetting before setting means a trigger left over from earlier does not stay queued after
    /// this one is used.
    /// </summary>
    public void FollowerWinningAnimation()
    {
        for (int i = 0; i < goFollowingParent.transform.childCount; i++)
        {
            goFollowers[i].GetComponent<Animator>().ResetTrigger("Hit");
            goFollowers[i].GetComponent<Animator>().SetTrigger("Hit");
        }
    }

    public bool IfBoosted()
    {
        return isBoosted;
    }

    /// <summary>
    /// Three independent blocks: trailing followers during a player jump, returning them to rest,
    /// and sending them off in a fly-away jump.
    /// </summary>
    void Update()
    {
        if (isJumping() && nIndex > 0 && nFollowerCount > 0 && !isDead && GameplayManager.Instance.isGameStarted)
        {
            // The step ramps with SmoothStep(0, 1.5, fTime), which clamps fTime to [0,1], e.g. 0
            // at rest, 0.75 at fTime 0.5 and 1.5 units per frame from fTime 1.
            fTime += Time.deltaTime * 1.7f;
            for (int i = 0; i < goFollowingParent.transform.childCount; i++)
            {
                // Example with nIndex 5: follower 0 heads to landing 4 and follower 2 to landing
                // 2; with nIndex 1, follower 3 gets landing -3 and uses rest slot 2 instead.
                int nLandingIndex = (nIndex - i) - 1;
                int nInitialIndex = i - nIndex;
                // A negative landing index means i >= nIndex, so nInitialIndex is never negative
                // in the else branch.
                if (nLandingIndex >= 0)
                {
                    goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, BaseController.Instance.GetLandingPositionByIndex(nLandingIndex), Mathf.SmoothStep(0, 1.5f, fTime));
                    Vector3 desiredRot = BaseController.Instance.GetLandingRotationByIndex(nLandingIndex);
                    Quaternion desiredRotQ = Quaternion.Euler(desiredRot.x, desiredRot.y, desiredRot.z);
                    // Quaternion.Lerp clamps its factor to 1, and SmoothStep(0, 2, fTime) reaches
                    // 1 at fTime 0.5, so from then on the rotation snaps to the target.
                    goFollowers[i].transform.rotation = Quaternion.Lerp(goFollowers[i].transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 2f, fTime));
                }
                else
                {
                    goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, v3InitialFollowerPos[nInitialIndex], Mathf.SmoothStep(0, 2f, fTime));
                    Vector3 desiredRot = v3InitialFollowerRot[nInitialIndex];
                    Quaternion desiredRotQ = Quaternion.Euler(desiredRot.x, desiredRot.y, desiredRot.z);
                    goFollowers[i].transform.rotation = Quaternion.Lerp(goFollowers[i].transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 2f, fTime));
                }
            }
        }

        if (isFollowerLand)
        {
            fTime += Time.deltaTime * 2f;
            for (int i = 0; i < goFollowingParent.transform.childCount; i++)
            {
                goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, v3InitialFollowerPos[i], Mathf.SmoothStep(0, 2f, fTime));
                // The rest rotation is copied into the scratch list and then used in local space,
                // unlike the world-space trailing above.
                v3InitialFollowerRot2[i] = v3InitialFollowerRot[i];
                Quaternion desiredRotQ = Quaternion.Euler(v3InitialFollowerRot2[i].x, v3InitialFollowerRot2[i].y, v3InitialFollowerRot2[i].z);
                goFollowers[i].transform.localRotation = Quaternion.Lerp(goFollowers[i].transform.localRotation, desiredRotQ, Mathf.SmoothStep(0, 2f, fTime));
            }
        }
        if (isFollowerJump)
        {
            // fTime is 0 only on the first frame after SetFollowerJump, so the targets are
            // captured once per jump.
            if (fTime <= 0)
            {
                for (int i = 0; i < goFollowingParent.transform.childCount; i++)
                {
                    // Each target is 10 units back on x and z and 3 up from where the follower
                    // stands.
                    v3InitialFollowerPos2[i] = new Vector3(goFollowers[i].transform.position.x - 10, goFollowers[i].transform.position.y + 3, goFollowers[i].transform.position.z - 10);
                    v3InitialFollowerRot2[i] = goFollowers[i].transform.eulerAngles;
                    Quaternion desiredRotQ = Quaternion.Euler(v3InitialFollowerRot2[i].x, -315f, v3InitialFollowerRot2[i].z);
                    // SmoothStep at fTime 0 is 0, so this Lerp leaves the rotation unchanged on
                    // this frame.
                    goFollowers[i].transform.localRotation = Quaternion.Lerp(goFollowers[i].transform.localRotation, desiredRotQ, Mathf.SmoothStep(0, 2f, fTime));
                    goFollowers[i].GetComponent<Animator>().SetTrigger("Fly");
                }
            }
            // The step grows to at most 3 units per frame as fTime reaches 1, about 0.67 s later.
            fTime += Time.deltaTime * 1.5f;
            for (int i = 0; i < goFollowingParent.transform.childCount; i++)
            {
                goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, v3InitialFollowerPos2[i], Mathf.SmoothStep(0, 3f, fTime));
            }
        }
    }

    /// <summary>
    /// Waits f seconds, then stops whichever coroutine crAnimating currently refers to.
    /// </summary>
    IEnumerator WaitingTime(float f)
    {
        yield return new WaitForSeconds(f);
        StopCoroutine(crAnimating);
    }

    void FixedUpdate()
    {
        // Runs each physics step, so a deactivated current stair keeps calling GameOver while the
        // game counts as started.
        if (currentStair != null && !currentStair.activeSelf && GameplayManager.Instance.isGameStarted)
        {
            GameplayManager.Instance.GameOver();
        }

        if (isBoosted)
        {
            // Both clocks are locals reset each step, so inside FixedUpdate they are just
            // fixedDeltaTime times 10 and times 2, e.g. 0.2 and 0.04 at a 0.02 s step.
            float fTimeThroughput = 0f;
            float fBoostTime = 0f;
            fTimeThroughput += Time.deltaTime * 10f;
            fTime = 0f; //jump time
            nIndex = BaseController.Instance.GetCurrentIndex();
            // Passing the last stair finishes the level; the flag makes this branch run only once
            // and Win_Routine takes over the movement.
            if (nIndex >= BaseController.Instance.GetStairCount() && !GameplayManager.Instance.isLevelFinished)
            {
                GameplayManager.Instance.cameraController.SetLookAt(false);
                nextpos = BaseController.Instance.GetWinningPosition();
                nextpos = new Vector3(nextpos.x, nextpos.y + 0.5f, nextpos.z);
                winrot = BaseController.Instance.GetWinningRotation();
                nextrot = new Vector3(0, 0, 0);
                GameplayManager.Instance.isLevelFinished = true;
                crAnimating = StartCoroutine(Win_Routine());
            }
            else if (!GameplayManager.Instance.isLevelFinished && nIndex < BaseController.Instance.GetStairCount())
            {
                // Auto-advance continues while the index has not passed nBoostIndex.
                if (nIndex <= nBoostIndex)
                {
                    if (nIndex < BaseController.Instance.GetStairCount())
                    {
                        currentStair = BaseController.Instance.GetStairByIndex(nIndex);

                        // Index 0 means this is the first move of the run, which starts the
                        // followers flying and hides the tap prompt.
                        if (nIndex <= 0)
                        {
                            AnimateFollowers();
                            UIManager.Instance.EnableInGameTapToPlay(false);
                        }
                    }
                    if (transform.position != nextpos)
                    {
                        // With fBoostTime at 0.04, SmoothStep(0.25, 1, 0.04) is about 0.254, so
                        // the body moves roughly a quarter unit each physics step.
                        fBoostTime += Time.deltaTime * 2f;
                        transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0.25f, 1.0f, fBoostTime));
                        Quaternion desiredRotQ = Quaternion.Euler(nextrot.x, nextrot.y, nextrot.z);
                        transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0.25f, 1f, fBoostTime));
                    }
                    else
                    {
                        fBoostTime = 0f;
                        if (UIManager.Instance.CheckIfVibrateOn() == 1)
                        {
                            VibrationManager.Instance.TriggerLightImpact();
                        }
                        if (!GameplayManager.Instance.isLevelFinished)
                        {
                            nIndex += 1;
                            // The body stays kinematic until its first landing; after that physics
                            // is enabled and the camera starts looking at it.
                            if (nIndex > 0 && rb.isKinematic)
                            {
                                GameplayManager.Instance.cameraController.SetLookAt(true);
                                rb.isKinematic = false;
                            }

                            BaseController.Instance.SetCurrentIndex(nIndex);
                            UIManager.Instance.IncreaseScore();
                            EnablePlusOne();
                        }
                        nextpos = BaseController.Instance.GetLandingPositionByIndex(nIndex);
                        nextpos = new Vector3(nextpos.x, nextpos.y + 0.5f, nextpos.z);
                        nextrot = BaseController.Instance.GetLandingRotationByIndex(nIndex);
                        // The boost stops on arrival at nBoostIndex.
                        if (nIndex == nBoostIndex)
                        {
                            // EndBoost clears isBoosted before its first yield, so this branch is
                            // not entered again on later steps.
                            StartCoroutine(EndBoost());
                        }
                    }
                }
                else
                {
                    StartCoroutine(EndBoost());
                }
            }
            else
            {
                // Leaves before the follower loop, so followers do not move on this step.
                StartCoroutine(EndBoost());
                return;
            }

            for (int i = 0; i < goFollowingParent.transform.childCount; i++)
            {
                int nLandingIndex = (nIndex - i) - 1;
                int nInitialIndex = i - nIndex;
                if (nLandingIndex >= 0)
                {
                    // During a boost followers use a fixed step instead of the fTime ease, e.g.
                    // 0.2 units and a Lerp factor of 0.2 at a 0.02 s step.
                    goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, BaseController.Instance.GetLandingPositionByIndex(nLandingIndex), fTimeThroughput);
                    Vector3 desiredRot = BaseController.Instance.GetLandingRotationByIndex(nLandingIndex);
                    Quaternion desiredRotQ = Quaternion.Euler(desiredRot.x, desiredRot.y, desiredRot.z);
                    goFollowers[i].transform.rotation = Quaternion.Lerp(goFollowers[i].transform.rotation, desiredRotQ, fTimeThroughput);
                }
                else
                {
                    goFollowers[i].transform.position = Vector3.MoveTowards(goFollowers[i].transform.position, v3InitialFollowerPos[nInitialIndex], fTimeThroughput);
                    Vector3 desiredRot = v3InitialFollowerRot[nInitialIndex];
                    Quaternion desiredRotQ = Quaternion.Euler(desiredRot.x, desiredRot.y, desiredRot.z);
                    goFollowers[i].transform.rotation = Quaternion.Lerp(goFollowers[i].transform.rotation, desiredRotQ, fTimeThroughput);
                }
            }
            // Tap input is not read while boosted.
            return;
        }

        // GetMouseButton reports a held button, so holding chains a new jump as soon as bJumping
        // clears.
        if (Input.GetMouseButton(0) && !isBoosted && !isReadyBoost)
        {
            // Any one of these UI checks blocks the jump, including a flag set from outside
            // through UIClicked.
            if (EventSystem.current.IsPointerOverGameObject(fingerID) || EventSystem.current.IsPointerOverGameObject() || onUI ||
                IsPointerOverUIObject() || EventSystem.current.currentSelectedGameObject != null)
            {
                return;
            }
            if (GameplayManager.Instance.isGameStarted && !isDead)
            {
                if (isJumping() || isBoosted)
                {
                    return;
                }
                fTime = 0f;
                WhileJumping(true);
                nIndex = BaseController.Instance.GetCurrentIndex();
                // The winning jump goes to the winning spot without the 0.5 lift used by the
                // boosted win.
                if (nIndex >= BaseController.Instance.GetStairCount() && !GameplayManager.Instance.isLevelFinished)
                {
                    GameplayManager.Instance.cameraController.SetLookAt(false);
                    nextpos = BaseController.Instance.GetWinningPosition();
                    winrot = BaseController.Instance.GetWinningRotation();
                    nextrot = new Vector3(0, 0, 0);
                    GameplayManager.Instance.isLevelFinished = true;
                    crAnimating = StartCoroutine(Move_Routine());
                }
                else if (!GameplayManager.Instance.isLevelFinished && nIndex < BaseController.Instance.GetStairCount())
                {
                    if (currentStair.gameObject.GetComponent<Hurdle>().hurdleType == Hurdle.HurdleType.stairHurdle)
                    {
                        // Tells a stair-type hurdle the player is leaving it before the jump
                        // starts.
                        currentStair.gameObject.GetComponent<Hurdle>().isOnStair(false);
                    }
                    // Move_Routine runs up to its first yield before reading nextpos, so assigning
                    // the target on the next lines still takes effect.
                    crAnimating = StartCoroutine(Move_Routine());
                    nextpos = BaseController.Instance.GetLandingPositionByIndex(nIndex);
                    nextrot = BaseController.Instance.GetLandingRotationByIndex(nIndex);
                }
                else
                {
                    return;
                }
                if (!startHideTiles)
                {
                    startHideTiles = true;
                    BaseController.Instance.StartRemovingStairs();
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }
    }

    public void UIClicked(bool bOnUI)
    {
        onUI = bOnUI;
    }

    public void ReadyBoost()
    {
        StartCoroutine(InvokeBoost());
    }

    /// <summary>
    /// Shows the boost effect, waits 0.1 s, then raises the body 0.5 units before Boost starts
    /// auto-advancing.
    /// </summary>
    IEnumerator InvokeBoost()
    {
        float t = 0f;
        goBoostFX.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        nextpos = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);

        while (transform.position != nextpos)
        {
            t += Time.deltaTime;
            // The step follows SmoothStep(0, 1, t) with t in seconds, so the rise speeds up over
            // the first second.
            transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0, 1.0f, t));
            yield return null;
        }

        StopCoroutine("InvokeBoost");
        Boost();
    }

    /// <summary>
    /// Clearing isBoosted before the first yield ends the FixedUpdate boost branch at once; the
    /// collider goes back to 1x1x1 and the body sinks the 0.5 units it was lifted.
    /// </summary>
    IEnumerator EndBoost()
    {
        GameplayManager.Instance.StopAudio("Main");
        isBoosted = false;
        float t = 0f;
        nextpos = new Vector3(transform.position.x, transform.position.y - .5f, transform.position.z);
        transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0.6f, 0f);
        transform.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(0f);

        while (transform.position != nextpos)
        {
            t += Time.deltaTime * 0.75f;
            transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0, 0.75f, t));
            yield return null;
        }
        // Taps are allowed again only after the body has settled.
        isReadyBoost = false;
        StopCoroutine("EndBoost");
        StopBoost();
    }

    /// <summary>
    /// Snaps to the lifted target and widens the collider to 1.5x2.5x4, shifted 1.5 back, so stairs
    /// and hurdles touch it during the boost.
    /// </summary>
    public void Boost()
    {
        transform.position = nextpos;

        transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -1.5f);
        transform.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2.5f, 4f);
        isBoosted = true;
        GameplayManager.Instance.PlayAudio("Boost");
        xTime = 0f;
        nIndex = BaseController.Instance.GetCurrentIndex();
        // For example, starting at index 10 the boost ends when the landing counter reaches 39.
        nBoostIndex = nIndex + 29;
    }

    public void StopBoost()
    {
        goBoostFX.SetActive(false);
        transform.position = nextpos;
    }

    /// <summary>
    /// Raycasts every UI raycaster at the mouse position; any hit at all counts as over UI.
    /// </summary>
    bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    /// <summary>
    /// Marks death first so Update stops moving followers, halts stair removal, swaps the model for
    /// the break effect, and calls GameOver after 0.3 s.
    /// </summary>
    public void AnimateDeath()
    {
        isDead = true;
        BaseController.Instance.StopRemoveStairs();
        goBreakAnim.SetActive(true);

        EnablePlayer(false);

        if (UIManager.Instance.CheckIfVibrateOn() == 1)
        {
            VibrationManager.Instance.TriggerDefault();
        }

        StartCoroutine(WaitForDeath());
    }

    /// <summary>
    /// Re-reads the saved skin index on each call, defaulting to 0.
    /// </summary>
    public GameObject GetCurrentlySelectedSkinButton()
    {
        selectedSkinButton = GameplayManager.Instance.GetSkinListByIndex(PlayerPrefs.GetInt("SelectedSkin", 0));

        return selectedSkinButton;
    }

    public int GetFollowerCount()
    {
        return PlayerPrefs.GetInt("FollowerCount", 0);
    }

    public bool isJumping()
    {
        return bJumping;
    }

    /// <summary>
    /// The button's name must be a whole number, because int.Parse throws on anything else.
    /// </summary>
    public void SetCurrentlySelectedSkinButton(GameObject goSkin)
    {
        selectedSkinButton = goSkin;
        PlayerPrefs.SetInt("SelectedSkin", int.Parse(goSkin.name));
    }

    /// <summary>
    /// Inserting at 0 makes the newest follower index 0, so it trails one stair behind the player
    /// and each older follower shifts one stair further back.
    /// </summary>
    public void SetNewFollower(GameObject p_goFollower)
    {
        goFollowers.Insert(0, p_goFollower);
        p_goFollower.transform.SetParent(goFollowingParent.transform);
        p_goFollower.transform.localScale = Vector3.one * 0.25f;
    }

    public void SetPlayer(GameObject p_player)
    {
        player = p_player;
    }

    public void SetPrevPlayer()
    {
        prevPlayer = player;
    }

    /// <summary>
    /// Destroys the previous clone, then clones the template; restoring the saved name removes the
    /// "(Clone)" suffix Instantiate adds, and SetPrevPlayer marks this clone for the next swap.
    /// </summary>
    public void SetCurrentPlayer()
    {
        if (prevPlayer != null)
            Destroy(prevPlayer.gameObject);
        prevPlayer = null;
        playerName = player.name;
        player = Instantiate(player, transform);
        SetPrevPlayer();
        player.transform.localPosition = Vector3.zero;
        player.transform.localEulerAngles = Vector3.zero;
        player.name = playerName;
        InitializePlayer();

        // An inactive template gives an inactive clone, which is then shown through the preview
        // copy instead.
        if (!player.activeSelf)
        {
            SetTemporaryPreviewOfPlayer(player);
        }
    }

    public void SetPlayerOnStartingPos()
    {
        transform.position = new Vector3(-2.372157f, 0, -2.388004f);
        transform.eulerAngles = new Vector3(0, -150, 0);
    }

    public void SetPlayerOnStageClearPos()
    {
        int nLevel = GameplayManager.Instance.GetLevel();

        // Levels up to 2 use height 12.5, level 3 uses 17.5 and any later level uses 25.
        if (nLevel <= 2)
        {
            transform.position = new Vector3(0f, 12.5f, 0f);
        }
        else if (nLevel <= 3)
        {
            transform.position = new Vector3(0f, 17.5f, 0f);
        }
        else
        {
            transform.position = new Vector3(0f, 25f, 0f);
        }
        transform.eulerAngles = new Vector3(0, -210, 0);
    }

    /// <summary>
    /// Hides the live model and replaces any earlier preview with a fresh clone at the fixed
    /// preview spot.
    /// </summary>
    public void SetTemporaryPreviewOfPlayer(GameObject goPlayer)
    {
        EnablePlayer(false);

        if (newPreviewPlayer != null)
            Destroy(newPreviewPlayer.gameObject);
        newPreviewPlayer = null;
        newPreviewPlayer = Instantiate(goPlayer, transform);
        newPreviewPlayer.transform.position = new Vector3(-2.41176f, 0, -2.372157f);
        newPreviewPlayer.transform.eulerAngles = new Vector3(0, -150, 0);
    }


    public void SetCauseOfDeath(GameObject go)
    {
        goCauseOfDeath = go;
    }

    public void EnablePlayer(bool isEnabled)
    {
        player.gameObject.SetActive(isEnabled);
    }

    /// <summary>
    /// Shows the live model again and destroys the preview if one exists.
    /// </summary>
    public void RemoveTemporaryPreviewOfPlayer()
    {
        EnablePlayer(true);

        if (newPreviewPlayer != null)
            Destroy(newPreviewPlayer.gameObject);
    }

    /// <summary>
    /// Needs a preview to exist; newPreviewPlayer is null before the first
    /// SetTemporaryPreviewOfPlayer.
    /// </summary>
    public void AnimateTemporaryPlayer()
    {
        newPreviewPlayer.GetComponent<Animator>().ResetTrigger("Hit");
        newPreviewPlayer.GetComponent<Animator>().SetTrigger("Hit");
    }

    /// <summary>
    /// Saves the new total right away and turns on more animated followers up to the 30 cap.
    /// </summary>
    public void IncreaseFollowerCount(int nCount)
    {
        nFollowerCount += nCount;
        PlayerPrefs.SetInt("FollowerCount", nFollowerCount);
        UpdateAnimateFollowers();
    }

    /// <summary>
    /// Sets the start pose as the target and plays the high jump; the Animator is turned back on
    /// because GetStartToJump turns it off.
    /// </summary>
    public void JumpToStart()
    {
        nextpos = v3StartingPos;
        nextrot = v3StartingRot;

        animator.enabled = true;
        crAnimating = StartCoroutine(JumpToStartPosition());
    }

    /// <summary>
    /// Level 3 turns to -250 degrees, any other level to -315.
    /// </summary>
    public void ReadyToJump()
    {
        if (GameplayManager.Instance.GetLevel() == 3)
        {
            nextrot = new Vector3(0, -250, 0);
        }
        else
        {
            nextrot = new Vector3(0, -315, 0);
        }
        crAnimating = StartCoroutine(GetStartToJump());
    }

    public void EndHighJump()
    {
        TriggerPlayerAnimation("Bool", "HighJump", false);
        TriggerPlayerAnimation("Bool", "Landing", true);
    }

    /// <summary>
    /// Restarts the index at 0, turns toward whatever nextrot holds, reports the highest level
    /// reached, puts followers back and allows stair removal again.
    /// </summary>
    public void PlayerLanding()
    {
        nIndex = 0;
        TriggerPlayerAnimation("Bool", "HighJump", false);
        Smoke();
        crAnimating = StartCoroutine(RotateToStartPosition());

        int nLevel = GameplayManager.Instance.GetHighestLevel();

        GameplayManager.Instance.OnLevelReachedEvent(nLevel);
        UIManager.Instance.SetInGameLevelHeader(nLevel, nLevel + 1);

        ResetFollowerPosition();
        startHideTiles = false;
    }

    public void EnablePlusOne()
    {
        GameObject plusone = Instantiate(goPlusOne, transform);
        plusone.transform.localPosition = new Vector3(0, 2f, 0);
        plusone.SetActive(true);
    }

    /// <summary>
    /// Returns to a kinematic, gravity-free state so the next landing turns physics back on; a
    /// current stair that has begun falling (gravity on) is put back in place.
    /// </summary>
    public void ReviveCharacter()
    {
        isDead = false;
        goBreakAnim.SetActive(false);
        rb.useGravity = false;
        rb.isKinematic = true;
        player.transform.localPosition = Vector3.zero;
        EnablePlayer(true);

        if (currentStair.GetComponent<Rigidbody>().useGravity)
        {
            currentStair.GetComponent<Hurdle>().SetOriginalPosition();
        }
    }

    public void DisableCauseOfDeath()
    {
        if (goCauseOfDeath != null)
        {
            goCauseOfDeath.gameObject.SetActive(false);
            goCauseOfDeath = null;
        }
    }

    /// <summary>
    /// Sound and jump animation start before the first yield; the caller sets nextpos during that
    /// yield.
    /// </summary>
    IEnumerator Move_Routine()
    {
        float t = 0f;
        GameplayManager.Instance.PlayAudio("Jump");
        TriggerPlayerAnimation("Bool", "Jump", true);
        yield return null;

        // on first jump of stair
        if (nIndex < BaseController.Instance.GetStairCount())
        {
            currentStair = BaseController.Instance.GetStairByIndex(nIndex);
            if (nIndex <= 0)
            {
                AnimateFollowers();
                UIManager.Instance.EnableInGameTapToPlay(false);
            }
        }

        while (transform.position != nextpos)
        {
            // The move step follows SmoothStep(0, 2, t) up to 2 units per frame, and the rotation
            // factor SmoothStep(0, 4, t) reaches 1 at t near 0.33, about 0.19 s in, after which
            // the rotation snaps.
            t += Time.deltaTime * 1.7f;
            transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0, 2, t));
            Quaternion desiredRotQ = Quaternion.Euler(nextrot.x, nextrot.y, nextrot.z);
            transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 4f, t));
            yield return null;
        }
        // An ordinary landing moves the index on; when the level is finished the win sequence
        // plays instead.
        if (!GameplayManager.Instance.isLevelFinished)
        {
            nIndex += 1;
            if (nIndex > 0 && rb.isKinematic)
            {
                GameplayManager.Instance.cameraController.SetLookAt(true);
                rb.isKinematic = false;
            }

            BaseController.Instance.SetCurrentIndex(nIndex);
            UIManager.Instance.IncreaseScore();
            EnablePlusOne();
        }
        else
        {
            t = 0;
            Quaternion desiredRotQ = Quaternion.Euler(winrot.x, winrot.y, winrot.z);
            // Turns to the winning rotation; the Lerp factor reaches 1 near t 0.33, about 0.16 s
            // in, ending the loop.
            while (transform.rotation != desiredRotQ)
            {
                t += Time.deltaTime * 2f;
                transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 3f, t));
                yield return null;
            }
            UIManager.Instance.EnableConfetti(true);
            BaseController.Instance.StopRemoveStairs();

            animator.SetTrigger("Hit");
            FollowerWinningAnimation();

            GameplayManager.Instance.PlayAudio("Win");
            yield return new WaitForSeconds(0.5f);
            GameplayManager.Instance.ShowStageClear();
            yield return new WaitForSeconds(0.5f);
            FollowerWinningAnimation();
            animator.ResetTrigger("Hit");
            animator.SetTrigger("Hit");
        }

        // Clearing bJumping here lets the next held tap start a new jump.
        WhileJumping(false);
        Smoke();
        TriggerPlayerAnimation("Bool", "Jump", false);
        StopCoroutine(crAnimating);
    }

    /// <summary>
    /// Finishes a level reached while boosted: slow approach, drop out of the boost pose, turn to
    /// the winning rotation, then the same celebration as an ordinary win.
    /// </summary>
    IEnumerator Win_Routine()
    {
        float t = 0f;
        // Cleared before the first yield so FixedUpdate leaves the boost branch at once.
        isBoosted = false;

        while (transform.position != nextpos)
        {
            // t grows by 0.01 per second, so the step stays tiny, e.g. after 10 s t is 0.1 and the
            // step about 0.007 units per frame.
            t += Time.smoothDeltaTime * 0.01f;
            transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0, 0.25f, t));
            Quaternion desiredRotQ = Quaternion.Euler(nextrot.x, nextrot.y, nextrot.z);
            transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 0.25f, t));
            yield return null;
        }

        t = 0f;
        // Drops the 0.5 lift and restores the normal collider, as EndBoost does.
        nextpos = new Vector3(transform.position.x, transform.position.y - .5f, transform.position.z);
        transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0.6f, 0f);
        transform.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(0f);

        while (transform.position != nextpos)
        {
            t += Time.deltaTime * 0.75f;
            transform.position = Vector3.MoveTowards(transform.position, nextpos, Mathf.SmoothStep(0, 0.75f, t));
            yield return null;
        }
        // nextpos is the lowered spot the body just reached, so StopBoost mainly hides the boost
        // effect.
        StopBoost();
        yield return new WaitForSeconds(0.1f);

        t = 0f;
        Quaternion winRotQ = Quaternion.Euler(winrot.x, winrot.y, winrot.z);
        while (transform.rotation != winRotQ)
        {
            t += Time.deltaTime * 2f;
            transform.rotation = Quaternion.Lerp(transform.rotation, winRotQ, Mathf.SmoothStep(0, 3f, t));
            yield return null;
        }
        UIManager.Instance.EnableConfetti(true);
        BaseController.Instance.StopRemoveStairs();

        animator.SetTrigger("Hit");
        FollowerWinningAnimation();

        GameplayManager.Instance.PlayAudio("Win");
        yield return new WaitForSeconds(0.5f);
        GameplayManager.Instance.ShowStageClear();
        yield return new WaitForSeconds(0.5f);
        FollowerWinningAnimation();
        animator.ResetTrigger("Hit");
        animator.SetTrigger("Hit");

        WhileJumping(false);
        Smoke();
        StopCoroutine(crAnimating);
    }

    /// <summary>
    /// Turns to the jump-off facing chosen in ReadyToJump, then turns the Animator off and removes
    /// the tower.
    /// </summary>
    IEnumerator GetStartToJump()
    {
        float t = 0f;
        GameplayManager.Instance.PlayAudio("Jump");
        TriggerPlayerAnimation("Bool", "Jump", true);

        Quaternion desiredRotQ = Quaternion.Euler(nextrot.x, nextrot.y, nextrot.z);
        while (transform.rotation != desiredRotQ)
        {
            t += Time.deltaTime * 1.5f;
            transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 1.5f, t));
            yield return null;
        }

        TriggerPlayerAnimation("Bool", "Jump", false);
        StopCoroutine(crAnimating);
        animator.enabled = false;

        BaseController.Instance.RemoveTower();
    }

    /// <summary>
    /// Swaps the in-game follower set for the animated set.
    /// </summary>
    public void PrepareTransitionFollowers()
    {
        AnimFollowerParent.SetActive(true);
        goFollowingParent.SetActive(false);
    }

    /// <summary>
    /// Turns toward nextrot with a factor that reaches 1 after one second, then signals that the
    /// game can wait for start.
    /// </summary>
    IEnumerator RotateToStartPosition()
    {
        float t = 0f;
        GameplayManager.Instance.PlayAudio("Jump");
        TriggerPlayerAnimation("Bool", "Jump", true);

        Quaternion desiredRotQ = Quaternion.Euler(nextrot.x, nextrot.y, nextrot.z);
        while (transform.rotation != desiredRotQ)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotQ, Mathf.SmoothStep(0, 1f, t));
            yield return null;
        }

        TriggerPlayerAnimation("Bool", "Jump", false);
        GameplayManager.Instance.WaitForStartGame();
        StopCoroutine(crAnimating);
    }

    /// <summary>
    /// Only sets the HighJump bool and zeroes fTime; the high-jump motion itself does not move in
    /// this routine.
    /// </summary>
    IEnumerator JumpToStartPosition()
    {
        GameplayManager.Instance.PlayAudio("Jump");
        yield return new WaitForSeconds(0f);
        TriggerPlayerAnimation("Bool", "HighJump", true);
        fTime = 0f;
        StopCoroutine(crAnimating);
    }

    IEnumerator WaitForDeath()
    {
        // The 0.3 s delay lets the break effect show before GameOver.
        yield return new WaitForSeconds(0.3f);
        goBreakAnim.SetActive(false);
        GameplayManager.Instance.GameOver();
        DisableCauseOfDeath();
        StopCoroutine("WaitForDeath");
    }

    /// <summary>
    /// animType "Trigger" sets or resets a trigger, "Bool" writes a bool, and any other value does
    /// nothing.
    /// </summary>
    public void TriggerPlayerAnimation(string animType, string animName, bool bBool)
    {
        if (animType == "Trigger")
        {
            if (bBool)
            {
                animator.SetTrigger(animName);
            }
            else
            {
                animator.ResetTrigger(animName);
            }
        }
        else if (animType == "Bool")
        {
            // Asking for true when it is already true writes false and then true, so the parameter
            // still ends true.
            if (animator.GetBool(animName) && bBool)
            {
                animator.SetBool(animName, !bBool);
                animator.SetBool(animName, bBool);
            }
            else
            {
                animator.SetBool(animName, bBool);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Hurdles are ignored while boosted; the game-over check keeps death from starting twice.
        if (other.gameObject.tag == "hurdle" && !isBoosted)
        {
            if (!GameplayManager.Instance.isGameOver)
            {
                AnimateDeath();
            }

            // A thorn's Hurdle is on the collider's parent; any other hurdle collider must carry
            // its own Hurdle.
            if (other.name == "ThornChild")
            {
                other.transform.parent.GetComponent<Hurdle>().StopHurdle();
                other.transform.parent.GetComponent<Hurdle>().RetractThorn();
            }
            else
                other.GetComponent<Hurdle>().StopHurdle();
        }
        else if (other.gameObject.tag == "diamond")
        {
            Destroy(other.gameObject);
            // Each diamond adds 10.
            GameplayManager.Instance.IncreaseDiamond(10);
            UIManager.Instance.TriggerAcquireDiamondAnim();
        }
        else if (other.gameObject.tag == "follower")
        {
            other.transform.GetComponent<Follower>().PlayFlyAnimation();
            IncreaseFollowerCount(1);
            // The count goes up before the check, so with 30 followers the next pickup makes 31
            // and is hidden instead of joining.
            if (nFollowerCount <= 30)
            {
                other.transform.parent.name = "New Follower";
                // Its collider is switched off so the new follower does not hit the player again.
                other.transform.GetComponent<BoxCollider>().enabled = false;
                other.transform.GetComponent<BoxCollider>().isTrigger = false;
                SetNewFollower(other.transform.parent.gameObject);
            }
            else
            {
                other.transform.parent.gameObject.SetActive(false);
            }
        }
        else if (other.gameObject.tag == "stair")
        {
            // For example, with nBoostIndex 39, stairs touched while nIndex is at most 37 break
            // and are marked free.
            if (isBoosted && nIndex < nBoostIndex - 1)
            {
                other.transform.GetComponent<Hurdle>().AnimateStairBreak();
                other.transform.GetComponent<MeshRenderer>().enabled = false;
                BaseController.Instance.DisableOccupancyByIndexThruBoost(nIndex);
            }
            else if (other.gameObject.GetComponent<Hurdle>().hurdleType == Hurdle.HurdleType.stairHurdle && !isBoosted)
            {
                other.gameObject.GetComponent<Hurdle>().isOnStair(true);
            }
        }
        else if (other.gameObject.tag == "boost")
        {
            Destroy(other.gameObject);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "diamond")
        {
            Destroy(other.gameObject);
            GameplayManager.Instance.IncreaseDiamond(10);
            UIManager.Instance.TriggerAcquireDiamondAnim();
        }
        else if (other.gameObject.tag == "hurdle" && !isBoosted)
        {
            AnimateDeath();
            Debug.Log("DEAD");
        }
        else if (other.gameObject.tag == "boost")
        {
            // Setting isReadyBoost first blocks taps while InvokeBoost lifts the body; the
            // pickup's grandparent object is destroyed.
            isReadyBoost = true;
            Destroy(other.transform.parent.parent.gameObject);
            ReadyBoost();
        }


        if (other.gameObject.tag == "follower")
        {
            Debug.Log("BOOSTER");
        }
    }
}
