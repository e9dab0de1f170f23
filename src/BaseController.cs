/*
 * Builds one tower of stairs for the current level, places boosts, hurdles, diamonds, followers
 * and moving stairs on its even-numbered stairs, and then drops the stairs one at a time from the
 * bottom while the game runs. Awake instantiates the tower and gathers its stairs. Start then
 * picks how many of each item to place and launches AddTowerItems, which hands off to AddFollower
 * and then AddStairHurdle. Each placement draws a stair index from nUnoccupiedIndexes, records it
 * in nOccupiedIndexes and dictOccupants, and the pool is purged before the next kind of item.
 * Occupants more than 30 stairs up start hidden, and SetCurrentIndex reveals them as the player
 * climbs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseController : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; the getter fills it with a scene search the first time it is
    /// read while empty.
    /// </summary>
    private static BaseController instance;

    [SerializeField]
    private GameObject GamePlayParent;

    [SerializeField]
    private GameObject goTowerPrefab;

    [SerializeField]
    private GameObject goTower50Prefab;

    [SerializeField]
    private GameObject goTower70Prefab;

    [SerializeField]
    private GameObject goTower;

    [SerializeField]
    private GameObject goTower2;

    [SerializeField]
    private GameObject goTower1Parent;

    [SerializeField]
    private GameObject goTower2Parent;

    [SerializeField]
    private GameObject goHurdleParent;

    [SerializeField]
    private GameObject goDiamondPrefab;

    [SerializeField]
    private GameObject goDiamondParent;

    [SerializeField]
    private GameObject goFollowerPrefab;

    [SerializeField]
    private GameObject goFollowerParent;

    [SerializeField]
    private GameObject goBoostPrefab;

    [SerializeField]
    private GameObject goBoostParent;

    public GameObject goStairBreakPrefab;

    [SerializeField]
    private GameObject[] hurdles;

    [SerializeField]
    private List<GameObject> hurdleList = new List<GameObject>();

    [SerializeField]
    private List<GameObject> diamondList = new List<GameObject>();

    [SerializeField]
    private List<GameObject> followerList = new List<GameObject>();

    private List<GameObject> boostList = new List<GameObject>();

    [SerializeField]
    private Material matTower;

    [SerializeField]
    private Material matStairs;

    [SerializeField]
    private Material matBox;

    [SerializeField]
    private List<Color> towerColors = new List<Color>();

    [SerializeField]
    private List<Color> stairColors = new List<Color>();

    private int nLevel;

    /// <summary>
    /// Stair objects indexed from the bottom. SetStairListNumber replaces this list with 50, 70 or
    /// 100 null slots, depending on the level, before SetStairs fills them.
    /// </summary>
    public List<GameObject> stair = new List<GameObject>(100);

    /// <summary>
    /// Landing position and rotation per stair index; every stair index used for placement reads
    /// these lists, so they need an entry for each stair of the largest tower.
    /// </summary>
    [SerializeField]
    private List<Vector3> v3LandingPos = new List<Vector3>();

    [SerializeField]
    private List<Vector3> v3LandingRot = new List<Vector3>();

    [SerializeField]
    private List<Vector3> v3StairReferencePos = new List<Vector3>();

    /// <summary>
    /// Stair indexes claimed during one fill. The list keeps growing across item kinds, and each
    /// RemoveOccupiedIndexes call removes all of them from the pool again; removing a value that is
    /// already gone does nothing.
    /// </summary>
    [SerializeField]
    
    private List<int> nOccupiedIndexes = new List<int>();

    /// <summary>
    /// Stair indexes still free for items. It is seeded with even indexes only, so odd stairs are
    /// never chosen.
    /// </summary>
    [SerializeField]
    private List<int> nUnoccupiedIndexes = new List<int>();

    /// <summary>
    /// Maps a stair index to the object placed on it, so stepping, boosting and collapsing can
    /// hide, show or mute whatever stands on a given stair.
    /// </summary>
    [SerializeField]
    public Dictionary<int, GameObject> dictOccupants = new Dictionary<int, GameObject>();

    private Vector3 v3DestinationTowerPos;

    private Vector3 v3StartingTowerPos;

    private int nMin;
    private int nMax;

    [Header("Stair Falling Variables")]
    [SerializeField]
    private float stairInitSpeed;

    [SerializeField]
    private float stairFallingRate;

    private int nRange;
    private int nBoostCount;
    private int nDiamondRange;
    private int nFollowerRange;
    private int nFollowingCount;
    

    private int nMovingStairRange;
    private int nMovingStairCount;
    private int nDiamondCount;

    [SerializeField]
    //value that will serve as the camera transition
    private Vector3 v3WinPos;

    [SerializeField]
    private Vector3 v3WinRot;

    private Coroutine crRemoveStairs;
    private Coroutine crAddTowerItems;
    private Coroutine crAddNewTower;

    [SerializeField]
    private GameObject currentStair;

    [SerializeField]
    private int nCurrentStairIndex;

    [SerializeField]
    private int nCounter;

    [SerializeField]
    private int nHurdleCount;

    private int nStairHurdleCount;
    private int nThornHurdleCount;
    private int nBoxHurdleCount;
    private int nPercent;

    private int nUnusedCount;
    private int nUsedCount;
    private int nTempStairCount;
    private int nTempThornCount;
    private int nTempBoxCount;

    [SerializeField]
    private int nHurdleType;

    [SerializeField]
    private GameObject goHurdle;

    private GameObject goDiamond;

    private GameObject goFollower;

    private GameObject goBoost;

    private float t;

    public static BaseController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BaseController>();
            }

            return instance;
        }

        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// The stairs must be gathered here, before Start runs Initialize, because Initialize builds
    /// the index pool from stair.Count.
    /// </summary>
    private void Awake()
    {
        v3StartingTowerPos = Vector3.zero;
        SetTower();
    }

    public void RemoveTower()
    {
        goTower.transform.SetParent(goTower1Parent.transform);
        GamePlayParent.GetComponent<TowerMovementHandler>().StartPreparation();
    }

    /// <summary>
    /// A tower is only instantiated when goTower is null. Level 1 or lower gets the 50-stair
    /// prefab, level 2 the 70-stair prefab, and higher levels the 100-stair prefab. If a tower
    /// already exists, only the stairs are re-gathered and the colours re-rolled.
    /// </summary>
    public void SetTower()
    {
        if (goTower == null)
        {
            nLevel = GameplayManager.Instance.GetLevel();

            if (nLevel <= 1)
            {
                goTower = Instantiate(goTower50Prefab, v3StartingTowerPos, Quaternion.identity, GamePlayParent.transform);
                SetStairListNumber(50);
            }
            else if (nLevel == 2)
            {
                goTower = Instantiate(goTower70Prefab, v3StartingTowerPos, Quaternion.identity, GamePlayParent.transform);
                SetStairListNumber(70);
            }
            else
            {
                goTower = Instantiate(goTowerPrefab, v3StartingTowerPos, Quaternion.identity, GamePlayParent.transform);
                SetStairListNumber(100);
            }
        }
        SetStairs();
    }

    /// <summary>
    /// Fills the list with nNum null slots so SetStairs can assign stairs by index.
    /// </summary>
    private void SetStairListNumber(int nNum)
    {
        stair = new List<GameObject>();
        for (int a = 0; a < nNum; a++)
        {
            stair.Add(null);
        }
    }

    /// <summary>
    /// Looks up each child Stairs/Stair_n by name, so the prefab must contain one such child for
    /// every slot, each with a Hurdle component. The stair's hurdle type is reset to none and its
    /// current local position is stored as its original.
    /// </summary>
    public void SetStairs()
    {
        for (int nCount = 0; nCount < stair.Count; nCount++)
        {
            stair[nCount] = goTower.transform.Find("Stairs").Find("Stair_" + nCount).gameObject;
            stair[nCount].GetComponent<Hurdle>().hurdlePos = v3StairReferencePos[nCount];
            stair[nCount].GetComponent<Hurdle>().hurdleOrigPos = stair[nCount].transform.localPosition;
            stair[nCount].GetComponent<Hurdle>().hurdleType = Hurdle.HurdleType.none;
        }

        currentStair = stair[0];

        SetStageColor();
    }

    /// <summary>
    /// Clears every tracking list and the occupancy dictionary so the next fill starts from empty.
    /// Unity's Destroy takes effect at the end of the frame, so childCount does not shrink while
    /// these loops run.
    /// </summary>
    public void RemoveOccupants()
    {
        for (int a = 0; a < hurdleList.Count; a++)
        {
            Destroy(goHurdleParent.transform.GetChild(a).gameObject);
        }

        for (int a = 0; a < goDiamondParent.transform.childCount; a++)
        {
            Destroy(goDiamondParent.transform.GetChild(a).gameObject);
        }

        if(goFollowerParent.transform.childCount > 0)
        {
            for (int a = 0; a < goFollowerParent.transform.childCount; a++)
            {
                Destroy(goFollowerParent.transform.GetChild(a).gameObject);
            }
        }

        if(goBoostParent.transform.childCount > 0)
        {
            for(int a = 0; a < goBoostParent.transform.childCount; a++)
            {
                Destroy(goBoostParent.transform.GetChild(a).gameObject);
            }
        }

        hurdleList.Clear();
        diamondList.Clear();
        followerList.Clear();
        boostList.Clear();
        nOccupiedIndexes.Clear();
        nUnoccupiedIndexes.Clear();
        dictOccupants.Clear();
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Resets the per-fill counters and works out how many of each item to place before starting
    /// the placement coroutine.
    /// </summary>
    private void Initialize()
    {
        nLevel = GameplayManager.Instance.GetLevel();

        SetUnoccupiedIndexes();

        nHurdleCount = GetHurdleCountByLevel(nLevel);

        nTempBoxCount = 0;
        nTempStairCount = 0;
        nTempThornCount = 0;
        nUsedCount = 0;
        nUnusedCount = 0;
        nDiamondCount = 5;
        nBoostCount = 1;

        // Level 1 or lower places 5 moving stairs and no box or thorn hurdles. Level 2 places 3 to
        // 7 moving stairs, and thorns make up the rest of 9, because Random.Range with ints
        // excludes its upper bound.
        if (nLevel <= 1)
        {
            nStairHurdleCount = 5;
            nThornHurdleCount = 0;
            nBoxHurdleCount = 0;
        }
        else if (nLevel == 2)
        {
            nStairHurdleCount = UnityEngine.Random.Range(3, 8);
            nThornHurdleCount = 9 - nStairHurdleCount;
            nBoxHurdleCount = 0;
        }
        else
        {
            #region modified hurdle counting
            nBoostCount = UnityEngine.Random.Range(1, 3);
            
            // Example at level 5: nHurdleCount is 22 and nPercent is (int)2.2 + 1 = 3, so each
            // base count is 1 or 2.
            nPercent = (int)(nHurdleCount * 0.1f) + 1;
            nBoxHurdleCount = UnityEngine.Random.Range(1, nPercent);
            nThornHurdleCount = UnityEngine.Random.Range(1, nPercent);
            nStairHurdleCount = UnityEngine.Random.Range(1, nPercent);

            nUsedCount = nBoxHurdleCount + nThornHurdleCount + nStairHurdleCount;
            nUnusedCount = nHurdleCount - nUsedCount;

            // Continuing the example with base counts of 1 box, 2 thorn and 1 stair: 18 are
            // unused, nPercent becomes 12, and the extra stairs come out as 1 to 12, say 6, which
            // leaves 12.
            nPercent = (int)(nUnusedCount * 0.7f);
            nTempStairCount = UnityEngine.Random.Range(1, nPercent + 1);
            nUnusedCount -= nTempStairCount;
                    
            // Continuing: nPercent becomes 8, say 5 extra thorns, and the remaining 22 − 15 = 7
            // become extra boxes. That gives 8 box, 7 thorn and 7 stair, which adds up to 22. When
            // at most one hurdle is left over, it is not given out, so the total can be slightly
            // less than nHurdleCount.
            if (nUnusedCount > 1)
            {
                nPercent = (int)(nUnusedCount * 0.7f);
                nTempThornCount = UnityEngine.Random.Range(1, nPercent + 1);
                nPercent = nTempStairCount + nTempThornCount + nUsedCount;
                nUnusedCount = nHurdleCount - nPercent;
                
                if (nUnusedCount > 1)
                {
                    nTempBoxCount = nUnusedCount;
                }
            }

            nBoxHurdleCount += nTempBoxCount;
            nStairHurdleCount += nTempStairCount;
            nThornHurdleCount += nTempThornCount;
            #endregion
        }

        // Places 1 to 3 followers.
        nFollowingCount = UnityEngine.Random.Range(1, 4);

        crAddTowerItems = StartCoroutine(AddTowerItems());
    }

    /// <summary>
    /// Picks index 0 to 6, so both colour lists need at least seven entries. The shared materials
    /// are recoloured, so every renderer that uses them changes colour together.
    /// </summary>
    private void SetStageColor()
    {
        int nIndex = UnityEngine.Random.Range(0, 7);

        matTower.color = towerColors[nIndex];
        matStairs.color = stairColors[nIndex];
    }

    /// <summary>
    /// Appends the even indexes; a 50-stair tower gives 0, 2, …, 48, which is 25 entries.
    /// </summary>
    private void SetUnoccupiedIndexes()
    {
        for(int a = 0; a < stair.Count; a++)
        {
            if(a % 2 == 0)
            {
                nUnoccupiedIndexes.Add(a);
            }
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs one frame after SetTower has made the new tower, then moves it under goTower2Parent at
    /// that parent's origin.
    /// </summary>
    private IEnumerator CreateNewTower()
    {
        yield return null;

        goTower.transform.SetParent(goTower2Parent.transform);
        goTower.transform.localPosition = Vector3.zero;

        StopCoroutine(crAddNewTower);
    }

    /// <summary>
    /// Starts the camera transition. An interstitial is shown only when the no-ads preference is 0
    /// (its default when unset), an ad is ready and the highest level reached is at least 3.
    /// </summary>
    public void EndTowerInAnimation()
    {
        GameplayManager.Instance.cameraController.GetComponent<CameraController>().StartTransition();
        if (PlayerPrefs.GetInt("HoppingTower_NoAds", 0) == 0)
        {
            if (IronSource.Agent.isInterstitialReady())
            {
                if (GameplayManager.Instance.GetHighestLevel() >= 3)
                {
                    IronSource.Agent.showInterstitial();
                }
            }
        }
    }

    /// <summary>
    /// The tower is detached to GamePlayParent first so that moving the two parents does not carry
    /// it along. goTower2Parent returns to (15, 0, 15), and then the tower is reattached under
    /// goTower1Parent before the items are rebuilt.
    /// </summary>
    public void ResetPreviousState()
    {
        goTower.transform.SetParent(GamePlayParent.transform);
        goTower.transform.localPosition = Vector3.zero;
        goTower1Parent.transform.localPosition = Vector3.zero;
        goTower2Parent.transform.localPosition = new Vector3(15.0f, 0.0f, 15.0f);
        goTower.transform.SetParent(goTower1Parent.transform);
        Initialize();
    }

    private IEnumerator WaitForInterstitial()
    {
        yield return null;
    } 

    /// <summary>
    /// Destroying the tower and nulling goTower makes SetTower instantiate a fresh one at the new
    /// start position. That position is (30, 0, −20) only at level 3, and (15, 0, 15) otherwise.
    /// </summary>
    public void EndTowerOutAnimation()
    {
        Destroy(goTower.gameObject);
        goTower = null;

        if(GameplayManager.Instance.GetLevel() == 3)
        {
            v3StartingTowerPos = new Vector3(30.0f, 0.0f, -20.0f);
        }
        else
        {
            v3StartingTowerPos = new Vector3(15.0f, 0.0f, 15.0f);
        }
        SetTower();
        crAddNewTower = StartCoroutine(CreateNewTower());
    }

    //entry point for hurdle's x, z
    private int GetRandomRangeByNum(int nNum, int p_hurdleCount)
    {
        // Returns a position in nUnoccupiedIndexes, not a stair index. The pool is split into
        // p_hurdleCount bands and item nNum takes a position from its own band. Example: 48 free
        // and 8 hurdles give nDiv 6. Item 0 draws Range(4, 6), so 4 or 5, and item 2 draws
        // Range(12, 17), so 12 to 16; the last slot of each band is excluded.
        int nDiv = nUnoccupiedIndexes.Count / p_hurdleCount;

        if (nNum <= 0)
        {
            nRange = UnityEngine.Random.Range(Mathf.Min(4, nDiv - 1), nDiv);
        }
        else
        {
            nMin = nDiv * nNum;
            nMax = nMin + (nDiv - 1);
            nRange = UnityEngine.Random.Range(nMin, nMax);
        }

        return nRange;
    }

    //entry point for diamond's x, z
    private int GetRandomDiamondRange(int nNum)
    {
        // Uses the same banding as GetRandomRangeByNum, split across nDiamondCount diamonds,
        // except that the first diamond may start from position 2.
        int nDiv = nUnoccupiedIndexes.Count / nDiamondCount;

        if (nNum <= 0)
        {
            nDiamondRange = UnityEngine.Random.Range(Mathf.Min(2, nDiv - 1), nDiv);
        }
        else
        {
            nMin = nDiv * nNum;
            nMax = nMin + (nDiv - 1);
            nDiamondRange = UnityEngine.Random.Range(nMin, nMax);
        }

        return nDiamondRange;
    }

    //entry point for moving stairs
    private int GetMovingStairRange(int nNum)
    {
        // Float division keeps the band width from rounding down before it is multiplied. Example:
        // 30 free and 7 moving stairs give about 4.29. Item 0 draws int Range(1, 4), so 1 to 3.
        // Item 2 has fBeg 8 and fEnd 12; the float Range includes both ends, and the result is
        // then truncated.
        float fDiv = (float)nUnoccupiedIndexes.Count / nStairHurdleCount;
        if (nNum <= 0)
        {
            nMovingStairRange = UnityEngine.Random.Range(1, (int)fDiv);
        }
        else
        {
            float fBeg = (int)(fDiv * nNum);
            float fEnd = fBeg + (int)fDiv;
            float fVal = UnityEngine.Random.Range(fBeg, fEnd);
            nMovingStairRange = (int)fVal;
        }

        return nMovingStairRange;
    }

    // this one is for follower
    private int GetFollowerRange(int nNum)
    {
        // Splits the pool into halves or thirds according to the follower count, and the first
        // follower avoids the lowest five positions when the pool is large enough. Example: 30
        // free and 2 followers; the first draws 5 to 14 and the second 15 to 29.
        switch (nFollowingCount)
        {
            case 1:
                nFollowerRange = UnityEngine.Random.Range(5, nUnoccupiedIndexes.Count);
                break;
            case 2:
                if (nNum == 0)
                {
                    nFollowerRange = UnityEngine.Random.Range(Mathf.Min(5, nUnoccupiedIndexes.Count / 2 - 1), nUnoccupiedIndexes.Count / 2);
                }
                else
                {
                    nFollowerRange = UnityEngine.Random.Range(nUnoccupiedIndexes.Count / 2, nUnoccupiedIndexes.Count);
                }
                break;
            case 3:
                if (nNum == 0)
                {
                    nFollowerRange = UnityEngine.Random.Range(Mathf.Min(5, nUnoccupiedIndexes.Count / 3 - 1), nUnoccupiedIndexes.Count / 3);
                }
                else if (nNum == 1)
                {
                    nFollowerRange = UnityEngine.Random.Range(nUnoccupiedIndexes.Count / 3, 2 * nUnoccupiedIndexes.Count / 3);
                }
                else
                {
                    nFollowerRange = UnityEngine.Random.Range(2 * nUnoccupiedIndexes.Count / 3, nUnoccupiedIndexes.Count);
                }
                break;
        }

        return nFollowerRange;
    }

    /// <summary>
    /// Places items in this order: boosts, box hurdles, thorn hurdles, diamonds, then followers and
    /// moving stairs through AddFollower. The pool is purged after each kind, so later bands spread
    /// over the stairs that are still free.
    /// </summary>
    private IEnumerator AddTowerItems()
    {
        // Below level 2, nIndex stays 5, so the single boost lands at pool position 5, which is
        // stair 10.
        int nIndex = 5;

        // adding boost
        for (int a = 0; a < nBoostCount; a++)
        {
            goBoost = Instantiate(goBoostPrefab, Vector3.zero, Quaternion.identity);
            if(nLevel > 1)
            {
                if(a >= 1)
                {
                    // Later boosts go 16 to 24 positions above the previous one, because the lower
                    // bound is 16 to 19 and the exclusive upper bound is 21 to 25. Example: first
                    // at position 7 (stair 14), second at 7 + 20 = 27 (stair 54).
                    nIndex += UnityEngine.Random.Range(UnityEngine.Random.Range(16, 20), UnityEngine.Random.Range(21, 26));
                }
                else
                {
                    nIndex = UnityEngine.Random.Range(5, 10);
                }

            }
            int nValue = nUnoccupiedIndexes[nIndex];
            dictOccupants[nValue] = goBoost;
            nOccupiedIndexes.Add(nValue);

            goBoost.transform.parent = goBoostParent.transform;
            goBoost.transform.localScale = Vector3.one;
            goBoost.transform.localPosition = v3LandingPos[nValue];
            boostList.Add(goBoost);
        }
        // The pool is purged only after the boost loop, so every boost position refers to the full
        // pool.
        RemoveOccupiedIndexes();

        //adding HURDLE
        if (nBoxHurdleCount > 0)
        {
            for (int a = 0; a < nBoxHurdleCount; a++)
            {
                nHurdleType = 0;
                int nValue = nUnoccupiedIndexes[GetRandomRangeByNum(a, nBoxHurdleCount)];
                nOccupiedIndexes.Add(nValue);
                goHurdle = Instantiate(hurdles[nHurdleType]);
                goHurdle.transform.SetParent(goHurdleParent.transform);
                goHurdle.transform.localScale = goHurdle.transform.GetComponent<Hurdle>().hurdleScale;
                // Box hurdles are placed 3.5 units above the landing point. The position is stored
                // in Hurdle.hurdlePos, not in the transform.
                goHurdle.transform.GetComponent<Hurdle>().hurdlePos = new Vector3(v3LandingPos[nValue].x, v3LandingPos[nValue].y + 3.5f, v3LandingPos[nValue].z);
                dictOccupants[nValue] = goHurdle;
                // Hurdles on stairs 0 to 5 start with sound on. Others are switched on later
                // through SetCurrentIndex's window of 5 stairs ahead.
                if (nValue <= 5)
                {
                    goHurdle.GetComponent<Hurdle>().SetSoundEnabled(true);
                }
                // Box hurdles above stair 30 start hidden at every level. Thorns, diamonds and
                // followers are hidden only from level 3.
                if(nValue > 30)
                {
                    goHurdle.gameObject.SetActive(false);
                }
                hurdleList.Add(goHurdle);
            }

            RemoveOccupiedIndexes();
            // A short pause between hurdle kinds.
            yield return new WaitForSeconds(0.1f);
        }

        if (nThornHurdleCount > 0)
        {
            for (int a = 0; a < nThornHurdleCount; a++)
            {
                nHurdleType = 1;
                int nValue = nUnoccupiedIndexes[GetRandomRangeByNum(a, nThornHurdleCount)];
                nOccupiedIndexes.Add(nValue);
                goHurdle = Instantiate(hurdles[nHurdleType]);
                goHurdle.transform.SetParent(goHurdleParent.transform);
                goHurdle.transform.localScale = goHurdle.transform.GetComponent<Hurdle>().hurdleScale;
                goHurdle.transform.GetComponent<Hurdle>().hurdlePos = v3LandingPos[nValue];
                goHurdle.transform.localEulerAngles = v3LandingRot[nValue];
                dictOccupants[nValue] = goHurdle;
                if (nValue <= 5)
                {
                    goHurdle.GetComponent<Hurdle>().SetSoundEnabled(true);
                }
                if (nValue > 30 && nLevel >= 3)
                {
                    goHurdle.gameObject.SetActive(false);
                }
                hurdleList.Add(goHurdle);
            }
            RemoveOccupiedIndexes();
            yield return new WaitForSeconds(0.1f);
        }

        for (int a = 0; a < nDiamondCount; a++)
        {
            goDiamond = Instantiate(goDiamondPrefab, Vector3.zero, Quaternion.identity);
            int nValue = nUnoccupiedIndexes[GetRandomDiamondRange(a)];
            dictOccupants[nValue] = goDiamond;
            nOccupiedIndexes.Add(nValue);

            goDiamond.transform.parent = goDiamondParent.transform;
            goDiamond.transform.localScale = Vector3.one;
            goDiamond.transform.localPosition = v3LandingPos[nValue];
            if(nValue > 30 && nLevel >= 3)
            {
                goDiamond.gameObject.SetActive(false);
            }
            diamondList.Add(goDiamond);
        }

        RemoveOccupiedIndexes();
        // Followers and moving stairs are placed without further waits, in the same frame as the
        // diamonds.
        AddFollower();
    }

    /// <summary>
    /// Each value is removed once. Values already removed by an earlier call are skipped without
    /// error.
    /// </summary>
    private void RemoveOccupiedIndexes()
    {
        for (int a = 0; a < nOccupiedIndexes.Count; a++)
        {
            nUnoccupiedIndexes.Remove(nOccupiedIndexes[a]);
        }
    }

    /// <summary>
    /// Each follower faces the reverse of its stair's landing yaw (+180°), and the collider on its
    /// WhitePigeon child is switched on as a trigger.
    /// </summary>
    private void AddFollower()
    {
        for (int a = 0; a < nFollowingCount; a++)
        {
            goFollower = Instantiate(goFollowerPrefab, Vector3.zero, Quaternion.identity);
            goFollower.transform.parent = goFollowerParent.transform;
            int nValue = nUnoccupiedIndexes[GetFollowerRange(a)];
            dictOccupants[nValue] = goFollower;
            nOccupiedIndexes.Add(nValue);

            //Set Position
            goFollower.transform.localPosition = v3LandingPos[nValue];
            goFollower.transform.Find("WhitePigeon").GetComponent<BoxCollider>().enabled = true;
            goFollower.transform.Find("WhitePigeon").GetComponent<BoxCollider>().isTrigger = true;
            goFollower.transform.localEulerAngles = new Vector3(0.0f, v3LandingRot[nValue].y + 180.0f, 0.0f);
            followerList.Add(goFollower);
            if (nValue > 30 && nLevel >= 3)
            {
                goFollower.gameObject.SetActive(false);
            }
        }
        RemoveOccupiedIndexes();
        AddStairHurdle();
    }

    /// <summary>
    /// Moving stairs are existing stairs that are re-marked, not new objects, so they are not added
    /// to dictOccupants. Their collider becomes a trigger and they take the box material. This is
    /// the last step of the AddTowerItems chain, so the coroutine is stopped here.
    /// </summary>
    private void AddStairHurdle()
    {
        for (int a = 0; a < nStairHurdleCount; a++)
        {
            int nValue = nUnoccupiedIndexes[GetMovingStairRange(a)];

            nOccupiedIndexes.Add(nValue);
            stair[nValue].GetComponent<Hurdle>().hurdleType = Hurdle.HurdleType.stairHurdle;
            stair[nValue].GetComponent<Hurdle>().SetStairHurdle(true);

            stair[nValue].GetComponent<BoxCollider>().isTrigger = true;
            stair[nValue].GetComponent<MeshRenderer>().material = matBox;
        }
        RemoveOccupiedIndexes();

        if (crAddTowerItems != null)
        {
            StopCoroutine(crAddTowerItems);
        }
    }

    /// <summary>
    /// Level 1 gives 10, level 10 gives 37, and any level above 10 stays at 37.
    /// </summary>
    private int GetHurdleCountByLevel(int p_level)
    {
        nHurdleCount = 0;

        if (p_level <= 10)
        {
            nHurdleCount = (p_level * 3) + 7;
        }
        else
        {
            nHurdleCount = 37;
        }

        return nHurdleCount;
    }

    public Vector3 GetLandingPositionByIndex(int nIndex)
    {
        return v3LandingPos[nIndex];
    }

    public Vector3 GetLandingRotationByIndex(int nIndex)
    {
        return v3LandingRot[nIndex];
    }

    /// <summary>
    /// Winning heights are 12.5 for level 1, 17.5 for level 2 and 25 otherwise. A level of 0 or
    /// below therefore gets 25, unlike GetWinningRotation, which treats it as level 1.
    /// </summary>
    public Vector3 GetWinningPosition()
    {
        nLevel = GameplayManager.Instance.GetLevel();

        if (nLevel == 1)
        {
            v3WinPos = new Vector3(0.0f, 12.5f, 0.0f);
        }
        else if(nLevel == 2)
        {
            v3WinPos = new Vector3(0.0f, 17.5f, 0.0f);
        }
        else
        {
            v3WinPos = new Vector3(0.0f, 25.0f, 0.0f);
        }
        return v3WinPos;
    }

    public Vector3 GetWinningRotation()
    {
        nLevel = GameplayManager.Instance.GetLevel();

        if (nLevel <= 1)
        {
            v3WinRot = new Vector3(0.0f, -193.0f, 0.0f);
        }
        else if (nLevel <= 2)
        {
            v3WinRot = new Vector3(0.0f, -140.0f, 0.0f);
        }
        else
        {
            v3WinRot = new Vector3(0.0f, -240.0f, 0.0f);
        }
        return v3WinRot;
    }

    public GameObject GetStairByIndex(int nIndex)
    {
        return stair[nIndex];
    }

    public void SetCurrentStair(GameObject goStair)
    {
        currentStair = goStair;
    }

    public int GetCurrentIndex()
    {
        return nCurrentStairIndex;
    }

    /// <summary>
    /// Reveals the stair and occupant 30 ahead, which matches the over-30 hiding used at placement.
    /// Sound is switched on 5 stairs ahead and off 5 behind. Example: index 10 shows stair 40,
    /// enables sound at 15 and disables it at 5.
    /// </summary>
    public void SetCurrentIndex(int nIndex)
    {
        nCurrentStairIndex = nIndex;

        UIManager.Instance.IncreaseBar(nIndex);
        if (nIndex + 30 < stair.Count)
        {
            EnableStairByIndex(nIndex + 30);
            EnableOccupantByIndex(true, nIndex + 30);
        }
        if (nIndex + 5 < stair.Count)
            EnableOccupantSoundByIndex(true, nIndex + 5);
        if (nIndex - 5 >= 0)
            EnableOccupantSoundByIndex(false, nIndex - 5);
    }

    /// <summary>
    /// The matching keys are collected first and removed afterwards, because changing a Dictionary
    /// while enumerating it throws. Every key pointing at the object is removed.
    /// </summary>
    public void RemoveOccupantByValue(GameObject goObject)
    {
        if (dictOccupants.ContainsValue(goObject))
        {
            List<int> nKeys = new List<int>();
            foreach (KeyValuePair<int, GameObject> pair in dictOccupants)
            {
                if (pair.Value == goObject)
                {
                    nKeys.Add(pair.Key);
                }
            }

            for (int nCount = 0; nCount < nKeys.Count; nCount++)
            {
                dictOccupants.Remove(nKeys[nCount]);
            }
        }
    }

    /// <summary>
    /// Only occupants tagged "hurdle" have their sound toggled.
    /// </summary>
    public void EnableOccupantSoundByIndex(bool isEnable, int nIndex)
    {
        if (dictOccupants.ContainsKey(nIndex) && dictOccupants[nIndex].gameObject != null)
        {
            if (dictOccupants[nIndex].gameObject.transform.tag == "hurdle")
            {
                dictOccupants[nIndex].GetComponent<Hurdle>().SetSoundEnabled(isEnable);
            }
        }
    }

    /// <summary>
    /// Objects named "New Follower" are never shown or hidden here.
    /// </summary>
    public void EnableOccupantByIndex(bool isEnable, int nIndex)
    {
        if (dictOccupants.ContainsKey(nIndex) && dictOccupants[nIndex].gameObject != null)
        {
            GameObject goOccupant = dictOccupants[nIndex].gameObject;
            if (goOccupant.name != "New Follower")
            {
                goOccupant.SetActive(isEnable);
            }
        }
    }

    /// <summary>
    /// When boosting past a stair, its occupant is hidden unless it is tagged follower or diamond.
    /// </summary>
    public void DisableOccupancyByIndexThruBoost(int nIndex)
    {
        if (dictOccupants.ContainsKey(nIndex) && dictOccupants[nIndex].gameObject != null)
        {
            GameObject goOccupant = dictOccupants[nIndex].gameObject;
            if (goOccupant.gameObject.tag != "follower" && goOccupant.gameObject.tag != "diamond")
            {
                goOccupant.SetActive(false);
            }
        }
    }

    private void EnableStairByIndex(int nIndex)
    {
        GetStairByIndex(nIndex).gameObject.SetActive(true);
    }

    public int GetStairCount()
    {
        return stair.Count;
    }

    /// <summary>
    /// Starts the collapse from the bottom stair. ContinueRemovingStairs keeps nCounter, so the
    /// collapse resumes at the next stair.
    /// </summary>
    public void StartRemovingStairs()
    {
        nCounter = 0;
        stairInitSpeed = 4.0f;
        stairFallingRate = 1.0f;
        crRemoveStairs = StartCoroutine(removeStairs());
    }

    public void ContinueRemovingStairs()
    {
        stairInitSpeed = 4.0f;
        stairFallingRate = 1.0f;

        crRemoveStairs = StartCoroutine(removeStairs());
    }

    public void StopRemoveStairs()
    {
        StopCoroutine(crRemoveStairs);
    }

    /// <summary>
    /// After a 4-second grace period, each stair in turn becomes non-kinematic so it falls. Its
    /// occupant and first child are hidden, and one second later the stair is deactivated. The loop
    /// stops once every stair is gone or the game is no longer started.
    /// </summary>
    public IEnumerator removeStairs()
    {
        yield return new WaitForSeconds(stairInitSpeed);
        while (stair.Count > nCounter && GameplayManager.Instance.isGameStarted)
        {
            stair[nCounter].GetComponent<Rigidbody>().isKinematic = false;
            EnableOccupantByIndex(false, nCounter);

           
            if(stair[nCounter].transform.childCount > 0)
            {
                stair[nCounter].transform.GetChild(0).gameObject.SetActive(false);
            }

            // if player is there, the game is lost.
            if(PlayerController.Instance.currentStair == stair[nCounter].gameObject)
            {
                // player handler
                PlayerController.Instance.rb.useGravity = true;
                PlayerController.Instance.rb.isKinematic = false;

                StopCoroutine(crRemoveStairs);

                GameplayManager.Instance.GameOver();
            }
            
            yield return new WaitForSeconds(stairFallingRate);
            stair[nCounter].gameObject.SetActive(false);
            nCounter++;
        }
        if (nCounter >= stair.Count || GameplayManager.Instance.isGameEnd)
        {
            StopCoroutine(crRemoveStairs);
        }
    }
}
