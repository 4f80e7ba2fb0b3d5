/*
 * Runs one play scene. Awake picks the level (the tutorial or the entry for session.levelNum) and
 * gives players unlocked allies. Start spawns each player ship and up to two allies, registering
 * them in per-player lists whose entry 0 is the ship. Each frame it refills special charges and,
 * once the boss has spawned and every living player has a pickup, raises levelNum and starts the
 * bonus handler's next-level coroutine. Level scripts call its Spawn methods, which create enemies
 * through the pool, attach death callbacks and count big units so canSpawnStrongEnemies can hold
 * back heavy enemies. It also keeps score and combo in the shared Session, drops coins or medals,
 * pauses, and animates formation swaps and pickup movement in coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MasterLevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last, so other scripts can reach the running manager
    /// statically.
    /// </summary>
    public static MasterLevelManager activeManager;

    public GameObject pauseWindow;
    public GameObject coinPrefab;
    public GameObject medalPrefab;
    public ComboNumber comboText;
    public GameObject basicFighterPrefab;
    public GameObject basicSinFighter;
    public GameObject shootingFighterPrefab;
    public GameObject gunPlatformPrefab;
    public GameObject guardShipPrefab;
    public GameObject tortoiseEnemyPrefab;
    public GameObject hunterEnemyPrefab;
    public GameObject carrierEnemyPrefab;
    public GameObject transportPrefab;
    public GameObject stoppingShootingFighter;
    public GameObject redMeteorPrefab;
    public GameObject blueMeteorPrefab;
    public GameObject spaceBaseMine;
    public GameObject shootingBarricadePrefab;
    public GameObject rhinoPrefab;
    public GameObject razorShipPrefab;
    public GameObject doubleBarrelGunPlatformPrefab;
    public GameObject targetingEnemyPrefab;
    public AnimatedTextIncrease scoreText;
    public GameObject minePrefab;
    public GameObject explosiveShipPrefab;
    public GameObject blockingShipPrefab;
    public GameObject rotatingTurretPrefab;
    public GameObject carrierMissilePrefab;
    public GameObject waypointFollowerNonShootingFighterPrefab;
    public GameObject waypointFollowerShootingFighterPrefab;
    public GameObject waypointFollowerRhino;

    /// <summary>
    /// Changed only by togglePause, which also sets Time.timeScale and the cursor to match.
    /// </summary>
    [HideInInspector]
    public bool paused;

    /// <summary>
    /// Waypoint paths for path followers and the moving double gun platform; callers choose by an
    /// index range, so the order of this array matters.
    /// </summary>
    public Path[] possiblePaths;

    [HideInInspector]
    public BonusHandler bonusHandler;

    [HideInInspector]
    public LevelEvents eventManager;

    public bool showingDialogs;

    /// <summary>
    /// Indexed directly by session.levelNum in Awake, so entry N must be the level object for level
    /// number N.
    /// </summary>
    public GameObject[] gameLevels;

    public GameObject tutorialLevel;

    /// <summary>
    /// Set in Awake from the tutorial or the current game level; Update reads its avoidAutoLoad and
    /// bossSpawned to decide when to leave the level.
    /// </summary>
    public GenericLevelManager activeLevel;

    /// <summary>
    /// Set in Awake when the tutorial plays; SpawnCoin reads it to block medal drops.
    /// </summary>
    bool isTutorial = false;

    [HideInInspector]
    public Session session;


    //CONTROLS
    float debugCycleTime = 0;

    /// <summary>
    /// Offsets added to the player ship's position, one per ally slot; each stage has exactly two
    /// entries, matching the cap of two allies per player in Start.
    /// </summary>
    public Dictionary<ShipControls.RepositionStage, Vector3[]> allyPositions = new Dictionary<ShipControls.RepositionStage, Vector3[]>
    {
        {
            ShipControls.RepositionStage.MIDDLE_POSITION, new[] {new Vector3(-20,25), new Vector3(-20,-25)}
        },
        {
            ShipControls.RepositionStage.ARRANGED_IN_HORIZONTAL_LINE, new[] {new Vector3(-40,000), new Vector3(-80,000)}
        },
        {
            ShipControls.RepositionStage.ARRANGED_IN_VERTICAL_LINE, new[] {new Vector3(0000,40), new Vector3(0000,-40)}
        }
    };

    /// <summary>
    /// Pairs a ship type with its prefab; InstantiatePlayerShip takes the first entry whose type
    /// matches the player's selection.
    /// </summary>
    [System.Serializable]
    public struct PlayerShipPrefabDescriptor
    {
        public ShipDescriptor.SHIP_TYPE shipType;
        public GameObject prefab;
    }

    /// <summary>
    /// Pairs an ally type with its prefab; InstantiateAlly takes the first matching entry and
    /// spawns nothing if none matches.
    /// </summary>
    [System.Serializable]
    public struct FollowerDescriptor
    {
        public AllyDescriptor.AType ally;
        public GameObject allyPrefab;
    }

    public PlayerShipPrefabDescriptor[] availableShips;
    public FollowerDescriptor[] availableFollowers;

    /// <summary>
    /// Sized to the player count in Start; entry i is the ship for player i.
    /// </summary>
    public GameObject[] playerShips;

    /// <summary>
    /// Stops game time and turns the bullet pool off before the load, so nothing keeps moving or
    /// firing during the change.
    /// </summary>
    internal void LoadScene(string sceneName)
    {
        Time.timeScale = 0;
        UbhSingletonMonoBehavior<UbhObjectPool>.instance.turnedOn = false;
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// One list per player, created lazily by RegisterFriendly. Index 0 is the player ship, because
    /// InstantiatePlayerShip registers it before any ally, and later entries are allies in spawn
    /// order; code that acts only on allies starts at index 1.
    /// </summary>
    public List<Damageable>[] allies = new List<Damageable>[2];
    /// <summary>
    /// Seconds of charge per player, counted up to MAX_CHARGE in Update, so a full refill takes 10
    /// seconds at the normal rate.
    /// </summary>
    public float[] specialCharges = new float[2];
    public const float MAX_CHARGE = 10;
    /// <summary>
    /// Per-player flags read by changedFormation, usedSpecial and collectedPickups; sized for two
    /// players whatever the session player count is.
    /// </summary>
    bool[] formationChanged = new bool[2];
    bool[] specialUsed = new bool[2];
    public bool[] pickupCollected = new bool[2];

    /// <summary>
    /// Length in seconds of the formation swap animation in RepositionPShip.
    /// </summary>
    const float SWAP_TIME = 0.15f;

    /// <summary>
    /// Allocates the player's list on first use, marks the Damageable as that player's and appends
    /// it. The append position matters: InstantiateAlly uses the current last entry as the next
    /// ally's follow target.
    /// </summary>
    public void RegisterFriendly(int player, Damageable ally)
    {
        if (allies[player] == null)
        {
            allies[player] = new List<Damageable>();
        }
        ally.isPlayer = true;
        ally.playerNum = player;
        allies[player].Add(ally);
    }

    public void UnregisterDeadAlly(int player, Damageable ally)
    {
        if (allies[player] == null) return;
        allies[player].Remove(ally);
    }

    /// <summary>
    /// Clears the used flags and fills every gauge, so usedSpecial stays false until each player
    /// uses a special again.
    /// </summary>
    public void resetSpecialIndicator()
    {
        for (int i = 0; i < specialCharges.Length; i++)
        {
            specialUsed[i] = false;
            specialCharges[i] = MAX_CHARGE;
        }
    }

    public void resetFormationIndicator()
    {
        for (int i = 0; i < 2; i++)
        {
            formationChanged[i] = false;
        }
    }

    /// <summary>
    /// Set once the next-level coroutine starts and not cleared anywhere here, so Update starts
    /// that transition at most once per manager.
    /// </summary>
    bool loadInProgress = false;

    public void resetPickupStatus()
    {
        for (int i = 0; i < 2; i++)
        {
            pickupCollected[i] = false;
        }
    }

    /// <summary>
    /// True only when every current player has changed formation since the last reset; with a
    /// player amount of zero the loop is skipped and it returns true.
    /// </summary>
    public bool changedFormation()
    {
        for (int i = 0;i<session.currentPlayerAmount;i++)
        {
            if (!formationChanged[i]) return false;
        }
        return true;
    }

    /// <summary>
    /// Same all-players check as changedFormation, over the flags that SpecialUsed sets.
    /// </summary>
    public bool usedSpecial()
    {
        for (int i = 0; i < session.currentPlayerAmount; i++)
        {
            if (!specialUsed[i]) return false;
        }
        return true;
    }

    /// <summary>
    /// Heals each active player ship and each active, enabled entry in that player's allies list by
    /// amount times the session heal bonus, skipping dead Damageables. Example: amount 20 with a
    /// heal bonus of 1.5 heals 30 per ship.
    /// </summary>
    public void HealAll(float amount)
    {
        for (int i=0;i<playerShips.Length;i++)
        {
            if (playerShips[i].activeInHierarchy)
            {
                Damageable d = playerShips[i].GetComponent<Damageable>();
                if (d != null && !d.isDead) d.Heal(amount*session.GetHealBonus());
            }
            // Needs allies[i] to exist, which holds once InstantiatePlayerShip has registered the
            // ship for player i.
            for (int k=0;k<allies[i].Count;k++)
            {
                if (allies[i][k].isActiveAndEnabled)
                {
                    Damageable d = allies[i][k].GetComponent<Damageable>();
                    if (d != null && !d.isDead) d.Heal(amount*session.GetHealBonus());
                }
            }
        }
    }

    /// <summary>
    /// Runs after Awake, so session and the chosen level are already set here.
    /// </summary>
    private void Start()
    {
        // Level numbers above 1 request the end-of-demo scene; SceneManager.LoadScene finishes in
        // a later frame, so the rest of Start still runs now.
        if (session.levelNum > 1) LoadScene("ThankYouForPlayingDemoScene");

        for (int i = 0; i < specialCharges.Length; i++)
        {
            specialCharges[i] = MAX_CHARGE;
        }

        eventManager = GetComponent<LevelEvents>();

        bonusHandler = GetComponent<BonusHandler>();

        // Ships must exist before allies, because InstantiateAlly reads playerShips[i] and the
        // last entry of allies[i].
        playerShips = new GameObject[session.currentPlayerAmount];

        // A single player starts at the vertical centre; with two players, player 0 sits at y -75
        // and player 1 at y 75.
        playerShips[0] = InstantiatePlayerShip(0,session.currentPlayerAmount == 1?new Vector3(-200,0): new Vector3(-200, -75));

        if (session.currentPlayerAmount == 2)
        {
            playerShips[1] = InstantiatePlayerShip(1, new Vector3(-200, 75));
        }

        for (int i=0;i<session.currentPlayerAmount;i++)
        {
            // At most two allies per player, matching the two offsets per stage in allyPositions;
            // ally j starts at MIDDLE_POSITION offset j.
            for (int j=0;j<Mathf.Min(2,session.players[i].currentAllies.Count);j++)
            {
                Debug.Log("i:" + i + "j:" + j);
                Debug.Log(session.players[i].currentAllies[j]);
                Debug.Log(playerShips[i]);
                InstantiateAlly(i, session.players[i].currentAllies[j], allyPositions[ShipControls.RepositionStage.MIDDLE_POSITION][j], playerShips[i].GetComponent<ShipControls>());
            }
        }

        // Clears pickup flags so collectedPickups is false for every living player until the boss
        // awards are taken.
        resetPickupStatus();

        // The display starts from the session's carried score, so points from earlier levels stay
        // shown.
        scoreText.SetPrefix(TranslationHandler.Translate("score"));
        scoreText.SetValue((int)session.currentScore);
    }

    /// <summary>
    /// A player counts as done when they picked up an award or are dead, so a dead player never
    /// blocks the level exit in Update.
    /// </summary>
    public bool collectedPickups()
    {
        for (int i=0;i<session.currentPlayerAmount;i++)
            if (!pickupCollected[i] && !eventManager.playerDied[i]) return false;
        return true;
    }

    /// <summary>
    /// Same removal as UnregisterDeadAlly; a missing list or entry is ignored.
    /// </summary>
    public void RemoveFriendly(int player, Damageable ally)
    {
        if (allies[player] == null) return;
        allies[player].Remove(ally);
    }
    
    /// <summary>
    /// Searches availableShips for the player's selected type and returns null when nothing
    /// matches. The ship is registered in allies before its weapon is equipped, and RepositionShips
    /// is handed to ShipControls.Init so the controls can start the formation coroutine.
    /// </summary>
    public GameObject InstantiatePlayerShip(int pNum,Vector3 position)
    {
        for(int i=0;i<availableShips.Length;i++)
        {
            Debug.Log(session.players[pNum].selectedShip+":"+ availableShips[i].shipType);
            if (session.players[pNum].selectedShip == availableShips[i].shipType)
            {
                // Spawned rotated -90 degrees about z.
                GameObject p = Instantiate(availableShips[i].prefab, position, Quaternion.Euler(0f, 0f, -90f));
                
                RegisterFriendly(pNum, p.GetComponent<Damageable>());
                Debug.Log("EQUIPED: " + session.players[pNum].selectedWeapon);
                bonusHandler.EquipWeapon(session.players[pNum].selectedWeapon,p.GetComponent<ShipControls>());
                p.GetComponent<ShipControls>().Init(pNum, RepositionShips);
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Drops either a medal or a coin, never both. Drop chance in percent is 1 + levelNum/2
    /// (integer division) + difficulty index times 4, then times 3/2 with integer rounding for each
    /// player holding MEDAL_FINDER. Example: level 3, difficulty index 1, one finder gives 1+1+4 =
    /// 6, then 9, about 9 percent.
    /// </summary>
    public void SpawnCoin(Vector3 position, ulong coinValue)
    {
        int dropChance = 1 + session.levelNum / 2 + ((byte)session.difficultyMode)*4;
        for (int i=0;i<session.currentPlayerAmount;i++)
            if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.MEDAL_FINDER)) dropChance = (dropChance * 3) / 2; 
        
        // Medals never drop in the tutorial or on level 1.
        if (Random.Range(0,100) < dropChance && !isTutorial && session.levelNum>1) //MEDAL DROP
        {
            // Integer Random.Range excludes its upper bound, so the tier runs from 0 to
            // levelNum-3, capped at 3: level 3 always gives tier 0, level 5 gives 0 to 2.
            int tier = Mathf.Min(3,Random.Range(0, Mathf.Max(0,session.levelNum-2)));
            GameObject obj = IxnenexPoolManager.Create(medalPrefab, position, Quaternion.identity);
            obj.GetComponent<MedalPickup>().Init(tier);
            return;
        }
        
        GameObject g = IxnenexPoolManager.Create(coinPrefab, position, Quaternion.identity);
        g.GetComponent<CoinPickup>().scoreValue = coinValue;
    }

    /// <summary>
    /// Toggles between play and pause. Pausing unlocks and shows the cursor, shows the window and
    /// stops time; resuming reverses all four.
    /// </summary>
    public void togglePause(int playerNum)
    {
        if (paused)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            pauseWindow.gameObject.SetActive(false);
            paused = false;
            Time.timeScale = 1;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            pauseWindow.gameObject.SetActive(true);
            paused = true;
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Adds points to the session score and fills the combo gauge. The base is scaled by difficulty
    /// (NORMAL times 1.5, INSANE times 2, others unchanged), then by 1.2 for each player with
    /// SCORE_JUNKIE, then by 1.2 once GENTLEMAN_SNAKE reaches KNOW_MORE; the combo multiplier comes
    /// last.
    /// </summary>
    public void IncreaseScore(ulong score)
    {
        if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL) score = (score * 3)/2;
        else if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) score = score * 2;
        
        
        for (int i=0;i<session.currentPlayerAmount;i++)
            if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SCORE_JUNKIE)) score  = (ulong)((float)score * 1.2f);
        if (session.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE]>=AllyDescriptor.AllyUnlockStatus.KNOW_MORE) score = (ulong)((float)score * 1.2f); 
        // Example: 100 on NORMAL gives 150, one SCORE_JUNKIE gives 180, combo 2 adds 360 to the
        // score. The gauge uses the pre-combo 180, adding 1.8, which raises the combo to 3 and
        // resets the fill to 0, discarding the extra 0.8.
        ulong actualScore = score * session.comboMeter;
        session.currentScore += actualScore;
        scoreText.AddValue((int)actualScore);
        session.comboFill += (float)score / 100;
        if (session.comboFill >= 1)
        {
            session.comboMeter++;
            // The combo popup appears only from a multiplier of 3 upward.
            if (session.comboMeter >= 3) comboText.Restart(session.comboMeter);
            session.comboFill = 0;
        }
    }

    /// <summary>
    /// Drains a tenth of a gauge per combo level, then drops levels one at a time, adding a full
    /// gauge each, until the fill is not negative; it never goes below level 1. Example: level 3
    /// with fill 0.2 loses 0.3 to reach -0.1, then becomes level 2 with fill 0.9.
    /// </summary>
    public void ReduceComboMeter()
    {
        session.comboFill -= session.comboMeter * 0.1f;
        while (session.comboFill < 0)
        {
            if (session.comboMeter > 1)
            {
                session.comboMeter--;
                session.comboFill++;
            }
            else
            {
                session.comboMeter = 1;
                session.comboFill = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Deactivates every ally but leaves the player ship at index 0 alone; the entries stay in the
    /// list.
    /// </summary>
    internal void RemoveAllAllies(int playerNum)
    {
        if (allies[playerNum] == null) return;
        for(int i=1;i<allies[playerNum].Count;i++)
        {
            allies[playerNum][i].gameObject.SetActive(false);
        }
    }

    //CONTROLS

    void RepositionShips(ShipControls.RepositionStage stage,ShipControls playerControls)
    {
        // Wraps the coroutine so it can be passed to ShipControls.Init as a plain callback.
        StartCoroutine(RepositionPShip(stage, playerControls));
    }

    /// <summary>
    /// Moves the player's allies into the formation for stage, holding repositionInProgress true
    /// throughout and returning at once when the list holds only the ship. Each frame it re-reads
    /// the ally count, since allies can die and leave the list mid-swap, and recomputes targets
    /// from the ship's current position so the formation tracks a moving ship. At the end it snaps
    /// allies into place, refreshes each FollowerShip and sets formationChanged.
    /// </summary>
    public IEnumerator RepositionPShip(ShipControls.RepositionStage stage, ShipControls playerControls)
    {
        playerControls.repositionInProgress = true;
        // Minus one because entry 0 is the player ship, not an ally.
        int allyCount = allies[playerControls.playerNum].Count - 1;

        if (allyCount == 0)
        {
            playerControls.repositionInProgress = false;
            yield break;
        }

        // Start positions are taken once; only the end positions follow the ship during the swap.
        Vector3[] allyInitialPositions = new Vector3[allyCount];
        Vector3[] allyFinalPositions = new Vector3[allyCount];
        for (int i = 0; i < allyCount; i++)
        {
            allyInitialPositions[i] = allies[playerControls.playerNum][i + 1].transform.position;
            allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];
        }
        float t = 0;
        while (t < SWAP_TIME)
        {
            t += Time.deltaTime;
            allyCount = allies[playerControls.playerNum].Count - 1;
            for (int i = 0; i < allyCount; i++)
            {
                allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];
                allies[playerControls.playerNum][i + 1].transform.position = Vector3.Lerp(allyInitialPositions[i], allyFinalPositions[i], Mathf.SmoothStep(0, 1, t / SWAP_TIME));
            }
            yield return null;
        }
        allyCount = allies[playerControls.playerNum].Count - 1;
        for (int i = 0; i < allyCount; i++)
        {
            allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];
            allies[playerControls.playerNum][i + 1].transform.position = allyFinalPositions[i];
            allies[playerControls.playerNum][i + 1].GetComponent<FollowerShip>().Refresh();
        }
        playerControls.repositionInProgress = false;
        formationChanged[playerControls.playerNum] = true;
    }

    /// <summary>
    /// Spawns an ally of type aType offset from mainPlayer. Its follow target is the last list
    /// entry before it is registered, so each ally follows the one spawned before it and the first
    /// follows the ship; RegisterFriendly must therefore come after RegisterTarget. Nothing spawns
    /// when no entry in availableFollowers matches.
    /// </summary>
    public void InstantiateAlly(int pNum, AllyDescriptor.AType aType,Vector3 allyPosition,ShipControls mainPlayer)
    {
        for (int i=0;i<availableFollowers.Length;i++)
        {
            if (availableFollowers[i].ally == aType)
            {
                GameObject ally = Instantiate(availableFollowers[i].allyPrefab, mainPlayer.transform.position + allyPosition, mainPlayer.transform.rotation);
                ally.GetComponent<FollowerShip>().RegisterTarget(allies[pNum][allies[pNum].Count - 1].gameObject.transform, playerShips[pNum].transform);
                ally.GetComponent<ShipVisuals>().sc = mainPlayer;
                ally.GetComponentInChildren<WeaponRegistrator>().Init(mainPlayer, ally.GetComponent<Damageable>(), aType); RegisterFriendly(pNum, ally.GetComponent<Damageable>());
                break;
            }
        }
    }

    private void Update()
    {
        debugCycleTime += Time.deltaTime;
        if (debugCycleTime > 1)
        {
            debugCycleTime = 0;
        }

        // Refills each gauge by the elapsed seconds, plus a quarter more with
        // SPECIAL_GAUGE_FILL_FASTER, so a full refill takes 10 seconds, or 8 with the pickup.
        for (int i=0;i<specialCharges.Length;i++)
        {
            if (specialCharges[i]<MAX_CHARGE)
            {
                specialCharges[i] += Time.deltaTime;

                if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER)) specialCharges[i] += Time.deltaTime*0.25f;

                // Fires on the frame the gauge reaches full, attaching the charged effect to the
                // ship unless that player died; later frames skip it because the charge is no
                // longer below MAX_CHARGE.
                if (specialCharges[i] >= MAX_CHARGE && !eventManager.playerDied[i])
                {
                    Debug.Log("CHARGE PARTICLE!");
                    GameObject sPart = IxnenexPoolManager.Create(EffectDirector.activeDirector.specialChargedEffect, playerShips[i].transform.position, Quaternion.identity);
                    sPart.transform.SetParent(playerShips[i].transform);
                }
            }
        }

        // A level can opt out with avoidAutoLoad; otherwise at least one player must be alive, the
        // boss must have spawned and all living players must hold a pickup. loadInProgress stops
        // later frames from starting the coroutine again, and levelNum is raised before it starts.
        if (!activeLevel.avoidAutoLoad && !loadInProgress && eventManager.livingPlayers > 0 && activeLevel.bossSpawned && collectedPickups())
        {
            loadInProgress = true;
            session.levelNum++;
            StartCoroutine(bonusHandler.GoToNextLevel());
        }
    }

    /// <summary>
    /// Hands the start point, target point and travelTime to InitPlatform; the platform counts as a
    /// big unit until OnBigUnitDeath runs for it.
    /// </summary>
    void SpawnGunPlatform(float fromx,float fromy,float x,float y,float travelTime = 2f)
    {
        GameObject G = IxnenexPoolManager.Create(gunPlatformPrefab,new Vector3(fromx,fromy,0),Quaternion.identity);
        PlatformBaseBehavior p = G.GetComponent<PlatformBaseBehavior>();
        p.InitPlatform(fromx, fromy, x, y, travelTime);
        p.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        p.platformHandler.deathCallbacks.Add(OnBigUnitDeath);
        InitSpawnedEnemy(G);
        bigUnits++;
    }

    /// <summary>
    /// Draws a path index from minPathIndex to maxPathIndex, clipped to the array: with 3 paths and
    /// a max of 5 the draw is 0 to 2. Spawns at x 400 at the height of the path's first waypoint
    /// and, unlike the fixed gun platform, is not counted in bigUnits.
    /// </summary>
    public void SpawnMovingDoubleGunPlatform(int minPathIndex, int maxPathIndex)
    {
        int index = Random.Range(minPathIndex, Mathf.Min(possiblePaths.Length, maxPathIndex + 1));
        Path path = possiblePaths[index];
        Debug.Log("DOuble gun platform index: " + index);
        GameObject G = IxnenexPoolManager.Create(doubleBarrelGunPlatformPrefab, new Vector3(400, path.pathWaypoints[0].transform.position.y), Quaternion.Euler(0f, 0f, 90));
        InitSpawnedEnemy(G);
        PlatformBaseBehavior p = G.GetComponent<PlatformBaseBehavior>();
        p.InitPlatform(path, 50);
        p.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        InitSpawnedEnemy(G);
    }

    /// <summary>
    /// Counted in bigUnits like gun platforms, with the same decrement on death.
    /// </summary>
    public void SpawnGuardShip(float fromx, float fromy, float x, float y)
    {
        GameObject G = IxnenexPoolManager.Create(guardShipPrefab, new Vector3(fromx, fromy, 0), Quaternion.Euler(0f, 0f, -90f));
        CannonShip p = G.GetComponent<CannonShip>();
        p.Init(fromx, fromy, x, y, null);
        p.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        p.platformHandler.deathCallbacks.Add(OnBigUnitDeath);
        InitSpawnedEnemy(G);
        bigUnits++;
    }

    /// <summary>
    /// Shared death callback that balances the bigUnits increment made when a gun platform, guard
    /// ship or rhino spawns.
    /// </summary>
    private void OnBigUnitDeath(GameObject deadObject)
    {
        bigUnits--;
    }

    /// <summary>
    /// Spawns one transport at x 382, y 0. On death it runs OnEnemyDeath and then deathCallback;
    /// reducedHp removes half of maxhp after setup.
    /// </summary>
    public void SpawnTransport(Damageable.OnDeath deathCallback, bool reducedHp = false)
    {
        float speed = 1f;
        float spawnX = 382;
        float spawnAngle = 90;
        float spawnY = 0;
        GameObject U = IxnenexPoolManager.Create(transportPrefab, new Vector3(spawnX, spawnY), Quaternion.Euler(0f, 0f, spawnAngle));
        StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
        sm.Init(0, speed, Random.Range(20,40), 0, true);
        sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        sm.unitHandler.deathCallbacks.Add(deathCallback);
        InitSpawnedEnemy(U);
        if (reducedHp) sm.unitHandler.AdjustHp(-sm.unitHandler.maxhp*0.5f);
        Debug.Log("Created transport!" + sm.unitHandler.getHp());
        Debug.Log(sm.transform.position);
    }

    /// <summary>
    /// Matches the Damageable.OnDeath shape so it can be passed to SpawnTransport, turning a
    /// destroyed transport into weapon pickups at its position.
    /// </summary>
    public void DefaultTransportDeathCallback(GameObject transport)
    {
        CreateWeaponPickups(transport.transform.position);
    }

    /// <summary>
    /// Picks one of three guard ship layouts with equal odds: cases 0 and 1 start two ships at y
    /// 234 and -234 with different targets, and the last starts three at x 414 with the middle
    /// target jittered by up to 15 units.
    /// </summary>
    public void SpawnGuardShips()
    {
        switch (Random.Range(0, 3)) //Guardship movement
        {
            case 0:
                SpawnGuardShip(0, 234, 0, 34);
                SpawnGuardShip(0, -234, 0, -34);
                break;
            case 1:
                SpawnGuardShip(0, 234, 175, 136);
                SpawnGuardShip(0, -234, 0, -136);
                break;
            default:
                SpawnGuardShip(500 - 86, 85, 175, 85);
                SpawnGuardShip(500 - 86, -85, 175, -85);
                SpawnGuardShip(500 - 86, 0, Random.Range(-15, 15) + 175, 0);
                break;
        }
    }

    /// <summary>
    /// Shared setup for straight movers: pool creation, warning arrow, Init with a fixed second
    /// argument of 1 and the given speed, and OnEnemyDeath on death.
    /// </summary>
    void SpawnStraightEnemyMovingShip(GameObject prefab,float x,float y,float angle, float speed)
    {
        GameObject S = null;
        S = IxnenexPoolManager.Create(prefab, new Vector2(x, y), Quaternion.Euler(0f, 0f, angle));
        InitSpawnedEnemy(S);
        StraightEnemyMovement sm = S.GetComponent<StraightEnemyMovement>();
        sm.Init(0, 1, speed, 0, true);
        sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so with the default 3 the draw is 1 or 2: one
    /// barricade in one of three lanes (y 0 or about plus or minus 113.3) or two in the outer lanes
    /// at a lower speed.
    /// </summary>
    public void SpawnShootingBarricades(int amount = 3)
    {
        switch (Random.Range(1, amount))
        {
            case 1:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 0, 90, 35);
                        break;
                    case 1:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 85f*4/3, 90, 35);
                        break;
                    case 2:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, -85f*4/3, 90, 35);
                        break;
                }
                break;
            case 2:
                SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 85f * 4 / 3, 90, 30);
                SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, -85f * 4 / 3, 90, 30);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same draw as SpawnShootingBarricades; EASY always gets one tortoise, which uses the middle
    /// lane and the higher speed given to single tortoises.
    /// </summary>
    public void SpawnTortoises(int amount = 3)
    {
        int amnt = Random.Range(1, amount);
        if (session.difficultyMode == Session.DIFFICULTY_MODE.EASY) amnt = 1;
        switch (amnt)
        {
            case 1:
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, 0, 90, 60);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, 85, 90, 30);
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, -85, 90, 30);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// One carrier from a random side or two from opposite sides; side 0 spawns at x -410, y
    /// -127.5, angle -90, and side 1 mirrors all three values.
    /// </summary>
    public void SpawnCarriers()
    {
        int amnt = Random.Range(1, 3);
        int side = Random.Range(0, 2);//0 is left
        switch (amnt)
        {
            case 1:
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, side == 0 ? -410 : 410, side == 0 ? -127.5f : 127.5f, side == 0 ? -90 : 90, 30);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, 410, 127.5f, 90, 30);
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, -410, -127.5f, -90, 30);
                break;
        }
    }

    /// <summary>
    /// Draws 1 to 3 hunters. One flies at y 0 and two at y 85 and -85, sharing one side; the
    /// default branch, reached only with 3, spaces them evenly and rerolls the side for each
    /// hunter.
    /// </summary>
    public void SpawnHunters()
    {
        int amnt = Random.Range(1, 4);
        int side = Random.Range(0, 2);//0 is left
        Debug.Log("Spawning " + amnt + " hunters");
        switch (amnt)
        {
            case 1:
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, 0, side == 0 ? -90 : 90, 30);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, 85, side == 0 ? -90 : 90, 30);
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, -85, side == 0 ? -90 : 90, 30);
                break;
            default:
                for (int i = 0; i < amnt; i++)
                {
                    // Integer arithmetic: (170 + 170) / (3 + 1) = 85, so three hunters sit at y
                    // -85, 0 and 85.
                    float unit = (170 + Mathf.Abs(-170)) / (amnt + 1);
                    side = Random.Range(0, 2);//0 is left
                    SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, -170 + unit * (i + 1), side == 0 ? -90 : 90, 30);
                }
                break;
        }
    }


    /// <summary>
    /// Three gun platform layouts with equal odds; each platform adds to bigUnits.
    /// </summary>
    public void SpawnGunPlatforms()
    {
            switch (Random.Range(0, 3))
            {
                case 0:
                    SpawnGunPlatform(-500+70, 250, -175f / 3, 170f / 3,2);
                    SpawnGunPlatform(-500+70, -250, -175f / 3, -170f / 3,2);
                    SpawnGunPlatform(500-70, 250, 175,  170f / 3,2);
                    SpawnGunPlatform(500-70, -250, 175, -170f / 3,2);
                    break;
                case 1:
                    SpawnGunPlatform(-500+70, 170f / 3, -175f / 3, 85,5f);
                    SpawnGunPlatform(-500+70, 0, 0, 0,4f);
                    SpawnGunPlatform(-500+70, -170f / 3, -175f / 3, -85,5f);
                    break;
                default:
                    SpawnGunPlatform(500-70, 85, 350f / 3, 85, 5f);
                    SpawnGunPlatform(500-70, 0, 0, 0, 4f);
                    SpawnGunPlatform(500-70, -85, 350f / 3, -85,5f);
                    break;
            }
        
    }

    

    /// <summary>
    /// Places amount basic fighters along a ray at angle degrees, each 25 units further out:
    /// fighter i spawns at x (550 + 25i) cos(angle) and y -(280 + 25i) sin(angle). Example: angle
    /// 90 puts them near x 0 at y -280, -305 and so on.
    /// </summary>
    public void SpawnFigherLine(float angle, float speed, int amount)
    {
        for (int i=0;i<amount;i++)
        {
            float spawnY = -(255 + 25 * (i + 1)) * Mathf.Sin(Mathf.PI * angle / 180);
            float spawnX = (525f + 25 * (i+1)) * Mathf.Cos(Mathf.PI * angle / 180);

            int shootingFighter = Random.Range(3,5);
            GameObject U = null;
            U = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(spawnX, spawnY), Quaternion.Euler(0f, 0f, angle));
            InitSpawnedEnemy(U);
            StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
            sm.Init(0, 1, speed, 0, true);
            sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        }
    }

    /// <summary>
    /// Two horizontal lines of 3 or 4 fighters sharing a random speed from 120 to 149, each line
    /// entering from its own random side.
    /// </summary>
    public void SpawnFighterLines()
    {
        float fighterSpeed = Random.Range(120, 150);
        float lastY = 100000;
        for (int i = 0; i < 2; i++)
        {
            float yLvl = 0;
            do
            {
                yLvl = Random.Range(-170f, 170f);
            } while (lastY + 100 > yLvl && yLvl > lastY - 100);
            // Random.Range(-1, 1) yields -1 or 0 and Mathf.Sign(0) is 1, so dir is -1 (spawn
            // right, x 430 and beyond) or 1 (spawn left), with equal odds.
            float dir = Mathf.Sign(Random.Range(-1, 1));
            int amnt = Random.Range(3, 5);
            for (int j = 0; j < amnt; j++)
            {
                float spawnX = 0, spawnAngle = 90;
                if (dir < 0)
                {
                    spawnX = 350 + j * 30 + 80;
                    spawnAngle = 90;
                }
                else
                {
                    spawnX = -350 - j * 30 - 80;
                    spawnAngle = -90;
                }

                GameObject U = null;
                // The third fighter in each line is the shooting variant.
                if (j == 2)
                {
                    U = IxnenexPoolManager.Create(shootingFighterPrefab, new Vector3(spawnX, yLvl), Quaternion.Euler(0f, 0f, spawnAngle));
                }
                else
                {
                    U = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(spawnX, yLvl), Quaternion.Euler(0f, 0f, spawnAngle));
                }
                InitSpawnedEnemy(U);
                StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
                sm.Init(0, Mathf.Abs(dir), fighterSpeed, 0, true);
                sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
            }
            lastY = yLvl;
        }
    }

    public void SpawnRotatingTurrets()
    {
        GameObject turret = IxnenexPoolManager.Create(rotatingTurretPrefab, new Vector3(500-70, 85), Quaternion.identity);
        InitSpawnedEnemy(turret);
        turret = IxnenexPoolManager.Create(rotatingTurretPrefab, new Vector3(500 - 70, -85), Quaternion.identity);
        InitSpawnedEnemy(turret);
    }

    /// <summary>
    /// Spawns amount followers on one random path, each a random prefab from followerPrefabs, lined
    /// up from x 500 in steps of 25 at the height of the path's first waypoint. The index draw is
    /// clipped to possiblePaths as in SpawnMovingDoubleGunPlatform.
    /// </summary>
    public void SpawnRandomPathFollower(GameObject[] followerPrefabs,int amount,float speed,int maxPathIndex, int minPathIndex = 0)
    {
        float spawnX = 340;
        int index = Random.Range(minPathIndex, Mathf.Min(possiblePaths.Length, maxPathIndex+1));
        Path path = possiblePaths[index];
        for (int i=0;i<amount;i++)
        {
            float dir = 1;
            float spawnX2 = 350 + i * 25 + 150;
            float spawnAngle = 90;
            GameObject U = IxnenexPoolManager.Create(followerPrefabs[Random.Range(0, followerPrefabs.Length)], new Vector3(spawnX2, path.pathWaypoints[0].transform.position.y), Quaternion.Euler(0f, 0f, spawnAngle));
            InitSpawnedEnemy(U);
            WaypointFollower sm = U.GetComponent<WaypointFollower>();
            sm.Init(path, speed,true);
            sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        }
    }

    /// <summary>
    /// Spawns rows of amnt sine fighters 30 units apart from x 430. With more than one row there is
    /// a one-in-two chance every row starts at y 0; otherwise row 0 starts at +sinAmplitude/2 and
    /// row 1, or every row when rowIndex is 1, at -sinAmplitude/2. Row 1 gets the positive
    /// amplitude, other rows the negative one, and the last Init argument grows by 0.1 per fighter.
    /// </summary>
    public void SpawnSinFighters(int rows, int amnt, float sinAmplitude, int rowIndex)
    {
        float fighterSpeed = Random.Range(120, 150);
        float lastY = 100000;
        bool everyOne = false;
        if (rows > 1 && Random.Range(0, 2) > 0) everyOne = true;
        for (int i = 0; i < rows; i++)
        {
            float yLvl = everyOne ? 0 : sinAmplitude/2;
            if (!everyOne)
            {
                if (i == 1 || rowIndex == 1) yLvl = -sinAmplitude / 2;
            }
            for (int j = 0; j < amnt; j++)
            {
                float spawnX = 0, spawnAngle = 90;
                spawnX = 350 + j * 30 + 80;
                spawnAngle = 90;

                GameObject U = null;
                U = IxnenexPoolManager.Create(basicSinFighter, new Vector3(spawnX, yLvl), Quaternion.Euler(0f, 0f, spawnAngle));
                InitSpawnedEnemy(U);
                Damageable d = U.GetComponent<Damageable>();
                d.Init();
                d.deathCallbacks.Add(eventManager.OnEnemyDeath);
                SinEnemyMovement sm = U.GetComponent<SinEnemyMovement>();
                sm.Init(-100f, i == 1 ? sinAmplitude : -sinAmplitude, -1150f, true, j * 0.1f);
            }
            lastY = yLvl;
        }
    }

    /// <summary>
    /// Spawns fighterAmount basic fighters in a column 20 units apart around y 0, with x stepping
    /// by 15 in a repeating pattern. fighterAmount must be at least 2, since the modulo divides by
    /// fighterAmount/2.
    /// </summary>
    public void SpawnFighterWave(int fighterAmount)
    {
        float fighterSpeed = Random.Range(100, 120);
        float spawnX = 340;

        for (int i=0;i<fighterAmount;i++)
        {
            float dir = 1;
            // Example for 6: fighterAmount/2 is 3, so x runs 455, 470, 440, 455, 470, 440 while y
            // runs from -60 to 40.
            float spawnX2 = 350 + (i+1) % (fighterAmount/2) * 15 + 90;
            float spawnAngle = 90;
            float spawnY = (i - fighterAmount/2) * 20;
            GameObject U = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(spawnX2, spawnY), Quaternion.Euler(0f, 0f, spawnAngle));
            InitSpawnedEnemy(U);
            Damageable d = U.GetComponent<Damageable>();
            d.Init();
            d.deathCallbacks.Add(eventManager.OnEnemyDeath);
            StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
            sm.Init(0, Mathf.Abs(dir), fighterSpeed, 0, true);
        }
    }

    /// <summary>
    /// One line of 3 or 4 fighters, the third one shooting. A _y below -900, as with the default,
    /// means a random height; allowFromTheBack false forces a spawn from the right.
    /// </summary>
    public void SpawnTurningFighters(bool allowFromTheBack,float _y = -1000)
    {
        float fighterSpeed = Random.Range(120, 150);
        float lastY = 100000;
        for (int i = 0; i < 1; i++)
        {
            float yLvl = 0;
            if (_y < -900)
            {
                do
                {
                    yLvl = Random.Range(-170f, 170f);
                } while (lastY + 100 > yLvl && yLvl > lastY - 100);
            }
            else yLvl = _y;
            
            float dir = Mathf.Sign(Random.Range(-1, 1));
            //FORCE DIRECTION TO THE RIGHT
            if (!allowFromTheBack) dir = -1;
            int amnt = Random.Range(3, 5);
            for (int j = 0; j < amnt; j++)
            {
                float spawnX = 0, spawnAngle = 90;
                if (dir < 0)
                {
                    spawnX = 350 + j * 30 + 80;
                    spawnAngle = 90;
                }
                else
                {
                    spawnX = -350 - j * 30 - 80;
                    spawnAngle = -90;
                }

                GameObject U = null;
                if (j == 2)
                {
                    U = IxnenexPoolManager.Create(shootingFighterPrefab, new Vector3(spawnX, yLvl), Quaternion.Euler(0f, 0f, spawnAngle));
                }
                else
                {
                    U = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(spawnX, yLvl), Quaternion.Euler(0f, 0f, spawnAngle));
                }
                InitSpawnedEnemy(U);
                Damageable d = U.GetComponent<Damageable>();
                d.Init();
                d.deathCallbacks.Add(eventManager.OnEnemyDeath);
                StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
                // The fourth Init argument is 10 with a sign set by direction and by whether the
                // line is above y 0: a line from the right above the centre gets +10, below it
                // -10.
                sm.Init(0, Mathf.Abs(dir), fighterSpeed, yLvl > 0 ? dir * -10 : dir*10, true);
            }
            lastY = yLvl;
        }
    }

    /// <summary>
    /// Resets pickup flags so the exit in Update waits for the new awards, then lays out
    /// SPAWNED_BONUS_AMOUNT awards in columns at x -160, 0, 160 and rows at y -75 and 125. The list
    /// is passed by ref, so each award creation can change what the next one draws from.
    /// </summary>
    public void BossDied()
    {
        List<PickupDescriptor.PICKUP_TYPE> possiblePickups = bonusHandler.CreatePossiblePickupList(SPAWNED_BONUS_AMOUNT);
        resetPickupStatus();
        for (int i=0;i<SPAWNED_BONUS_AMOUNT;i++)
        {
            bonusHandler.CreateLevelAwardPrefab(-160+BONUS_DISTANCE_H*(i%3),-75+200*(i/3), ref possiblePickups);
        }
        
    }

    /// <summary>
    /// Runs before any Start, so session, activeManager and activeLevel are ready for other
    /// scripts. Locks and hides the cursor and resets time scale, which LoadScene or pause may have
    /// left at 0.
    /// </summary>
    public void Awake()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        activeManager = this;
        MusicHandler.RefreshMusicSounds();
        Time.timeScale = 1f;

        session = Session.getInstance();
        
        // Fills allies from unlocked types in ascending order, skipping type 0 and any type
        // isAllyInUse reports: up to two for a single player, one each with two players.
        if (session.currentPlayerAmount==1)
        {
            for (int i=1;i<session.allyUnlockStatus.Length && session.players[0].currentAllies.Count<2;i++)
            {
                AllyDescriptor.AType allyType = (AllyDescriptor.AType)(i);
                if (session.isAllyUnlocked(allyType))
                {
                    if (!session.isAllyInUse(allyType))
                    {
                        session.players[0].currentAllies.Add(allyType);
                    }
                }
            }
        }
        else
        {
            for(int i=0;i<session.currentPlayerAmount;i++)
            {
                for (int j = 1; j < session.allyUnlockStatus.Length && session.players[i].currentAllies.Count<1; j++)
                {
                    AllyDescriptor.AType allyType = (AllyDescriptor.AType)(j);
                    if (session.isAllyUnlocked(allyType))
                    {
                        if (!session.isAllyInUse(allyType))
                        {
                            session.players[i].currentAllies.Add(allyType);
                        }
                    }
                }
            }
        }

        // The tutorial setting chooses the level; only the non-tutorial path marks the game as in
        // progress.
        if (Session.getInstance().settings.playTutorial)
        {
            tutorialLevel.SetActive(true);
            activeLevel = tutorialLevel.GetComponent<GenericLevelManager>();
            isTutorial = true;
        }
        else
        {
            session.gameInProgress = true;
            gameLevels[session.levelNum].SetActive(true);
            activeLevel = gameLevels[session.levelNum].GetComponent<GenericLevelManager>();
        }
    }
    
    /// <summary>
    /// True only while bigUnits is below 1, i.e. no counted gun platform, guard ship or rhino is
    /// alive.
    /// </summary>
    public bool canSpawnStrongEnemies()
    {
        return bigUnits < 1;
    }

    /// <summary>
    /// Like SpawnStraightEnemyMovingShip but takes a ready rotation and sets up the warning arrow
    /// last.
    /// </summary>
    public void SpawnStraightMovingShip(GameObject shipPrefab,float x, float y, float speed,Quaternion angle)
    {
        GameObject U = null;
        U = IxnenexPoolManager.Create(shipPrefab, new Vector2(x, y), angle);
        StraightEnemyMovement sm = U.GetComponent<StraightEnemyMovement>();
        sm.Init(0, 1, speed, 0, true);
        sm.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        InitSpawnedEnemy(U);
    }

    /// <summary>
    /// Spawns amnt/2 mines along y -245 and as many along y 245, each given a random player ship's
    /// transform; an odd amnt loses one mine. x = 700/(half+2)*(i+2) - 350, so for amnt 4 the step
    /// is 175 and mines sit at x 0 and 175.
    /// </summary>
    public void SpawnMines(int amnt)
    {
        int orientation = Random.Range(0, 2);
        for (int i = 0; i < (amnt / 2); i++)
        {
                GameObject U = IxnenexPoolManager.Create(minePrefab, new Vector3(350f * 2 / (amnt / 2+2) * (i + 2) + -350, -245), Quaternion.identity);
                U.GetComponent<Mine>().Init(playerShips[Random.Range(0, playerShips.Length)].transform, 40);
                InitSpawnedEnemy(U);
            
            
        }
        for (int i = 0; i < (amnt / 2); i++)
        {
            GameObject U = IxnenexPoolManager.Create(minePrefab, new Vector3(350f * 2 / (amnt / 2 + 2) * (i + 2) + -350, 245), Quaternion.identity);
            U.GetComponent<Mine>().Init(playerShips[Random.Range(0, playerShips.Length)].transform, 40);
            InitSpawnedEnemy(U);
        }
    }

    /// <summary>
    /// Static so any spawner can call it; enemies without EnemyArrowWarning are left alone.
    /// </summary>
    public static void InitSpawnedEnemy(GameObject enemy)
    {
        EnemyArrowWarning warningComp = enemy.GetComponent<EnemyArrowWarning>();
        if (warningComp != null) warningComp.Init();
    }

    /// <summary>
    /// Red or blue with equal odds; the last Init argument is a random int from -5 to 4.
    /// </summary>
    public void SpawnMeteor(float x, float y)
    {
        GameObject prefab = Random.Range(0, 2) > 0 ? redMeteorPrefab : blueMeteorPrefab;
        GameObject U = IxnenexPoolManager.Create(prefab, new Vector3(x,y), Quaternion.identity);
        StraightEnemyMovement m = U.GetComponent<StraightEnemyMovement>();
        m.Init(-1, 0, 125, Random.Range(-5, 5));
    }

    /// <summary>
    /// A grid of 3 to 5 columns by 3 to 5 rows, METEOR_GAP apart, starting past x 350 and running
    /// down from a random y between 0 and 170; each meteor is jittered by up to 45 units on both
    /// axes.
    /// </summary>
    public void SpawnMeteorField()
    {
        int amount = Random.Range(3, 6);
        int lines = Random.Range(3, 6);
        float startingY = Random.Range(0f, 170f);
        for (int i=0;i<amount;i++)
            for(int j=0;j<lines;j++)
            {
                SpawnMeteor(350 + (i+1)*METEOR_GAP + Random.Range(-45,45), startingY - (j+1) * METEOR_GAP - Random.Range(-45,45));
            }
    }

    /// <summary>
    /// Spreads amount rhinos evenly over y -170 to 170 at x 400, 340/(amount+1) apart, so 3 rhinos
    /// sit at -85, 0 and 85. Each adds to bigUnits.
    /// </summary>
    public void SpawnRhinos(int amount)
    {
        float startingY = -170;
        float baseAngle = 340f/(amount+1);
        for (int i=0;i<amount;i++)
        {
           GameObject U = IxnenexPoolManager.Create(rhinoPrefab, new Vector3((500 - 100),startingY+baseAngle*(i+1)), Quaternion.Euler(0f, 0f, 90));
            SinEnemyMovement sm = U.GetComponent<SinEnemyMovement>();
            sm.Init(-50, 60, 700f/3, false, 0);
            InitSpawnedEnemy(U);
            bigUnits++;
            U.GetComponent<Damageable>().deathCallbacks.Add(OnBigUnitDeath);
        }
    }

    /// <summary>
    /// Marks the special as used for usedSpecial. With ALLY_FIRE_RATE_ON_SPECIAL, each ally (index
    /// 0, the ship, is skipped) gets a 4-second SHOOTING_SPEED_CHANGE effect with value 0.5.
    /// </summary>
    public void SpecialUsed(int playerNum)
    {
        specialUsed[playerNum] = true;
        if (session.players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL))
        {
            for (int i = 1; i < allies[playerNum].Count; i++)
                allies[playerNum][i].activeEffects.Add(new BuffDebuff(BuffDebuff.TYPE.SHOOTING_SPEED_CHANGE, "", 4.0f, new Dictionary<BuffDebuff.VALUE_TYPE, object>() { { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, 0.5f } }));
        }
    }

    //**BONUSES
    public void CreateWeaponPickups(Vector3 position)
    {
        // One weapon pickup per living player, 60 units apart from position, then MoveBonuses
        // glides them toward the centre.
        GameObject[] createdWeapons = new GameObject[eventManager.livingPlayers];
        for (int i=0;i<eventManager.livingPlayers;i++)
        {
            createdWeapons[i] = bonusHandler.CreateRandomWeaponPickup(position.x+i*60, position.y);
        }
        StartCoroutine(MoveBonuses(createdWeapons));
    }

    /// <summary>
    /// Eases each object from its spawn point to (i*60, 0) over BONUS_MOVEMENT_TIME seconds;
    /// objects destroyed meanwhile compare equal to null in Unity and are skipped.
    /// </summary>
    public IEnumerator MoveBonuses(GameObject[] spawnedObjects)
    {
        Vector3[] initialPos = new Vector3[spawnedObjects.Length];
        Vector3[] finalPos = new Vector3[spawnedObjects.Length];
        for (int i=0;i<initialPos.Length;i++)
        {
            initialPos[i] = spawnedObjects[i].transform.position;
            finalPos[i] = new Vector3(i*60, 0);
        }

        float t = 0;
        while(t < BONUS_MOVEMENT_TIME)
        {
            t += Time.deltaTime;
            for (int i=0;i<initialPos.Length;i++)
            {
                if (spawnedObjects[i] != null)
                    spawnedObjects[i].transform.position = Vector3.Lerp(initialPos[i], finalPos[i], Mathf.SmoothStep(0, 1, t / BONUS_MOVEMENT_TIME));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Six awards fill two rows of three in BossDied.
    /// </summary>
    public const int SPAWNED_BONUS_AMOUNT = 6;
    
    const float GUARDSHIP_OFFSET = 256 * 0.25f;
    const float PLATFORM_OFFSET = 80;
    const float BONUS_DISTANCE_H = 160, BONUS_DISTANCE_V = 100;

    /// <summary>
    /// Raised when a gun platform, guard ship or rhino spawns and lowered by OnBigUnitDeath.
    /// </summary>
    [HideInInspector]
    public int bigUnits;

    [HideInInspector]
    public int smallUnits;

    const float METEOR_GAP = 80;
    const float BONUS_MOVEMENT_TIME = 3;
    const int MINE_SQUARES_Y = 4;

    /// <summary>
    /// Razor ships are not counted in bigUnits.
    /// </summary>
    private void SpawnRazorShip(float fromx, float fromy, float x, float y)
    {
        GameObject G = IxnenexPoolManager.Create(razorShipPrefab, new Vector3(fromx, fromy, 0), Quaternion.identity);
        RotatingRazor p = G.GetComponent<RotatingRazor>();
        p.Init(fromx, fromy, x, y, 2);
        InitSpawnedEnemy(G);
    }

    /// <summary>
    /// A count of 1 spawns one ship from x 390 and 2 spawns a pair from the right at y 250 and
    /// -250; any other count picks one of three larger layouts with equal odds, four ships from
    /// both sides or three from one side.
    /// </summary>
    public void SpawnRazorShips(int amnt)
    {
        switch (amnt)
        {
            case 1:
                SpawnRazorShip(390, 0, 700f / 3, 0);
                break;
            case 2:
                SpawnRazorShip(500 - 70, 250, 350f / 3, 170f / 3);
                SpawnRazorShip(500 - 70, -250, 350f / 3, -170f / 3);
                break;
            default:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        SpawnRazorShip(-500 + 70, 250, -350f / 3, 170f / 3);
                        SpawnRazorShip(-500 + 70, -250, -350f / 3, -170f / 3);
                        SpawnRazorShip(500 - 70, 250, 350f / 3, 170f / 3);
                        SpawnRazorShip(500 - 70, -250, 350f / 3, -170f / 3);
                        break;
                    case 1:
                        SpawnRazorShip(-500 + 70, 85, -350f / 3, 85);
                        SpawnRazorShip(-500 + 70, 0, -175, 0);
                        SpawnRazorShip(-500 + 70, -85, -350f / 3, -85);
                        break;
                    default:
                        SpawnRazorShip(500 - 70, 85, 175, 85);
                        SpawnRazorShip(500 - 70, 0, 175, 0);
                        SpawnRazorShip(500 - 70, -85, 175, -85);
                        break;
                }
                break;
        }
    }
    
    public bool canStartConversation()
    {
        return activeLevel.canStartConversation();
    }

    /// <summary>
    /// Stacks amount targeting enemies 24 units apart downward from startY. Side 0 spawns at x 430
    /// facing 90 degrees, side 1 at x -430 facing 270; without allowBackSpawn the side stays 0.
    /// Each one receives the player ship array.
    /// </summary>
    public void SpawnTargetingEnemy(int amount, float startY, bool allowBackSpawn)
    {
        Debug.Log("Spawning targeting enemy");
        int side = 0;
        if (allowBackSpawn) side = Random.Range(0, 2); //0 is left
        for (int i = 0; i < amount; i++)
        {
            GameObject U = null;
            U = IxnenexPoolManager.Create(targetingEnemyPrefab, new Vector3(side == 0 ? (500-70) : (-500+70), startY - i * 24, 0), Quaternion.Euler(0f, 0f, side == 0 ? 90 : 270));
            InitSpawnedEnemy(U);
            TargetingEnemy te = U.GetComponent<TargetingEnemy>();
            te.Init(side == 0 ? -1 : 1, side == 0 ? 700f/3 : -700f/3, 140, playerShips,true);
        }
    }

    /// <summary>
    /// Fills an amountX by amountY grid of cells, each spreadX by spreadY, from (baseX, baseY),
    /// placing one mine at a random point inside each cell with a random rotation. Example: base
    /// (470, -80), spread 30, 3 by 3 gives nine mines within x 470 to 560 and y -80 to 10.
    /// </summary>
    public void SpawnQuadrant(float baseX,float baseY,float spreadX, float spreadY, int amountX, int amountY)
    {
        for (int i = 0; i < amountX; i++) for (int j = 0; j < amountY; j++)
            {
                IxnenexPoolManager.Create(spaceBaseMine, new Vector3(baseX + i * spreadX + Random.Range(0, spreadX), baseY + j * spreadY + Random.Range(0, spreadY)),UIUtil.RandomAngle());
            }
    }

    /// <summary>
    /// With singleSquare, spawns one 3-by-3 block at y -80 or, half the time, a second one at y 10.
    /// Otherwise it covers 3 columns by MINE_SQUARES_Y rows of cells 100 wide and 90 tall from
    /// (370, -170), each filled by a 2-by-2 quadrant.
    /// </summary>
    public void SpawnMineField(bool singleSquare)
    {
        int squares = Random.Range(1, 3);

        if (singleSquare)
        {
            if (Random.Range(0, 2) == 0)
                SpawnQuadrant(470 + Random.Range(0, 2), -80, 30, 30, 3, 3);
            else
            {
                SpawnQuadrant(470 + Random.Range(0, 1), -80, 30, 30, 3, 3);
                SpawnQuadrant(470 + Random.Range(0, 3), 10, 30, 30, 3, 3);
            }
            return;
        }

        int unexploredTile = Random.Range(1, 3);
        int unexploredTile2 = Random.Range(1, 3);
        // The outer loop repeats the whole layout three times, each pass with fresh random
        // positions inside the same cells.
        for (int k=0;k<3;k++)
            for (int i=0;i<3;i++)
                for(int j=0;j<MINE_SQUARES_Y;j++)
                {
                    // Skips one random row (1 or 2) in column 0, one in column 2, and rows 1 and 2
                    // in column 1.
                    if (i==0 && j==unexploredTile || (i==2 && j==unexploredTile2) || (i==1 && j>0 && j< 3))continue;
                    SpawnQuadrant(370 + 100 * i, -170 + 90 * j, 45, 45, 2, 2);
                }
    }
}
