/*
 * Runs a space level with laser hazards, enemy waves and a boss. Each frame it scrolls the
 * background in step with wave progress. It periodically fires a pair of aiming rays followed by
 * real laser rays at the same heights. It counts down major waves, with special events at fixed
 * wave numbers, keeps minor enemy groups coming, and finally spawns a boss behind growing cover
 * boxes. Update decides everything from state shared with the base class (wavesLeft,
 * lastMajorSpawn, lastMinorSpawn, bossSpawned) and the master manager's unit counts, and starts
 * FireLasers, CoverboxesAppear and InitBossSpawn as coroutines.
 */
using System.Collections;
using UnityEngine;

public class SpaceLevel2Manager : GenericLevelManager
{
    /// <summary>
    /// Real rays; entry i is moved to the height of aimingLaserRays[i], and FireLasers uses the
    /// first two entries of both arrays.
    /// </summary>
    public LaserRay[] possibleLaserRays;
    public LaserRay[] aimingLaserRays;
    /// <summary>
    /// Activated at zero scale and grown when the boss spawns, and hidden again in OnBossDeath.
    /// </summary>
    public GameObject[] coverBoxes;
    public GameObject bg;
    /// <summary>
    /// Seconds since the last volley; starting at 6 against a first-half delay of 10, the first
    /// volley comes after about 4 seconds of unpaused play.
    /// </summary>
    private float lastLaserRayFired = 6;
    /// <summary>
    /// First-half volleys (more than half the waves left) wait 10 s, aim 1.5 s without tracking and
    /// fire 4 s; second-half volleys wait 6 s, track for 2.5 s and fire 2 s.
    /// </summary>
    public float rayDelayFirstHalf = 10;
    public float rayDelaySecondHalf = 6;
    public float rayFiringTimeFirstHalf = 4;
    public float rayFiringTimeSecondHalf = 2;
    public float rayAimFirstHalf = 1.5f;
    public float rayAimSecondHalf = 2.5f;
    /// <summary>
    /// Background x reached when no waves are left; the scroll target moves from BG_POS_AFTER_INTRO
    /// toward this value as waves are used up.
    /// </summary>
    private float finalBgPos = -640;

    private const float BG_POS_AFTER_INTRO = -340.0f;
    private const float AD_SPAWN_INTERVAL = 12.0f;
    /// <summary>
    /// Vertical units per second an aiming ray moves while tracking; at 60 fps that is about 1.67
    /// units per frame.
    /// </summary>
    private const float LASER_AIM_SPEED = 100.0f;
    /// <summary>
    /// Final part of the aiming time in which tracking rays hold still; with an aim time of 2.5
    /// they track for 2.15 s, then pause 0.35 s before firing.
    /// </summary>
    private const float RAY_IDLE_TIME = 0.35f;
    /// <summary>
    /// Seconds the cover boxes take to grow from zero to full scale.
    /// </summary>
    private const float COVERBOX_APPEAR_TIME = 3.0f;

    /// <summary>
    /// Caps meteor fields from the strong-enemy branch; once it reaches 0, a roll of 0 gives the
    /// explosive ship barrage instead.
    /// </summary>
    public int maxMeteorFields = 2;

    private void Awake()
    {
        // Init runs in Awake, so it is done before Start calls base.Start.
        Init();
    }

    protected new void Start()
    {
        // Hides the base Start with new, so the base setup must be called here first.
        base.Start();

        // The intro conversation plays only when plot conversations are not skipped.
        if (! Session.getInstance().settings.skipPlotConversations)
        {
            eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                {
                    new ConversationManager.ConversationLine("robo_name", "robo_normal", "space_level_2_objective", DialogBox.ActiveBgType.None),
                    new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_response", DialogBox.ActiveBgType.None),
                    new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_hunter", DialogBox.ActiveBgType.None)
                }), false);
        }

        // The first wave comes quickly because lastMajorSpawn is set just half a second short of
        // the major spawn delay.
        activeParallax.gameObject.SetActive(true);

        //Spawn first wave instantly
        lastMajorSpawn = getMajorSpawnDelay() - 0.5f;

        MusicHolder.instance.PlayRandomSoundtrack();
    }

    public void Update()
    {
        ///////////////////MOVE BACKGROUND////////////////////
        if (bg.transform.position.x > BG_POS_AFTER_INTRO + (finalBgPos - BG_POS_AFTER_INTRO) * (1 - wavesLeft / ((float)levelWaveAmount + 1.0f)))
        {
            // Target x = -340 + (-300) × (1 - wavesLeft / (levelWaveAmount + 1)); with 9 waves and
            // 9 left that is -370, and with none left it is -640. The background slides left at 2
            // units/s until it passes the target and never moves back. The float cast keeps the
            // fraction from truncating.
            bg.transform.Translate(-Time.deltaTime * 2.0f, 0, 0);
        }

        // Lasers and spawning pause while dialogs show or a conversation is scheduled; the
        // background scroll above keeps running.
        if (!(masterLevelManager.showingDialogs || eventManager.conversationScheduled()))
        {
            ///////////////////RAY CONTROL////////////////////
            if (wavesLeft >= 0 && masterLevelManager.bigUnits < 1)
            {
                // The ray timer advances only while no big unit is alive, so the boss (counted in
                // bigUnits from the moment it is scheduled) stops new volleys.
                lastLaserRayFired += Time.deltaTime;

                // More than half the waves left selects the slower first-half settings without
                // tracking; otherwise the faster tracking volleys are used.
                if (wavesLeft > levelWaveAmount / 2)
                {
                    if (lastLaserRayFired > rayDelayFirstHalf)
                    {
                        // The coroutine runs on its own, and the timer restarts immediately rather
                        // than when the volley ends.
                        StartCoroutine(FireLasers(rayAimFirstHalf, rayFiringTimeFirstHalf, false));
                        lastLaserRayFired = 0.0f;
                    }
                }
                else
                {
                    if (lastLaserRayFired > rayDelaySecondHalf)
                    {
                        StartCoroutine(FireLasers(rayAimSecondHalf, rayFiringTimeSecondHalf, true));
                        lastLaserRayFired = 0.0f;
                    }
                }
            }

            /////////////////WAVE/AD SPAWNING/////////////////
            if (wavesLeft > 0 && masterLevelManager.bigUnits == 0)
            {
                // The major timer accumulates only while waves remain and no big unit is present,
                // so waves wait for a miniboss or transport to be cleared.
                lastMajorSpawn += Time.deltaTime;

                if (lastMajorSpawn > getMajorSpawnDelay())
                {
                    lastMajorSpawn = 0.0f;

                    // Pulls the minor timer back one second, delaying the next timed minor spawn
                    // after a wave.
                    lastMinorSpawn--;

                    // Checks below see the decremented count; with levelWaveAmount 10, the owl
                    // transport comes on the second wave (wavesLeft 8).
                    wavesLeft--;

                    // The branches form one else-if chain, so a wave that spawns the owl transport
                    // gets no strong enemies and no midpoint event.
                    if (wavesLeft == levelWaveAmount - 2 && Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE
                        && Session.getInstance().isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE)) 
                    {
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                    }
                    else if (wavesLeft == levelWaveAmount / 2)
                    {
                        // Midpoint event: the captain's line plus a transport, whose handling
                        // depends on whether the snake ally is unlocked.
                        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
                            new ConversationManager.ConversationLine("oxelg_captain", "boss2", "space_level_2_oxelg_openfire_intense", DialogBox.ActiveBgType.None)}), false);

                        //Fallback for if there's no gentleman in the game.
                        if (! Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.GENTLEMAN_SNAKE))
                        {
                            // When the transport dies, an ally pickup is created at its position;
                            // collecting it unlocks the snake ally at basic level and schedules
                            // his two-line conversation.
                            masterLevelManager.SpawnTransport((GameObject transport) => {
                                //Move the bonuses
                                StartCoroutine(masterLevelManager.MoveBonuses(new GameObject[]{
                                    masterLevelManager.bonusHandler.CreateAllyPickup(1, transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) => {
                                        //unlock gentleman snake
                                        Session.getInstance().allyUnlockStatus[(short)AllyDescriptor.AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                        //create his robot conversation
                                        eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
                                                new ConversationManager.ConversationLine("snake_name", "snake_normal", "snake_rescued_1", DialogBox.ActiveBgType.None),
                                                new ConversationManager.ConversationLine("snake_name", "snake_joy", "snake_rescued_2", DialogBox.ActiveBgType.None)
                                                }, true));

                                        return true;
                                    })

                                }));
                            });
                        }
                        else 
                        {
                            // If the snake is already unlocked, the transport uses the default
                            // death handling and the next plot conversation is scheduled instead.
                            masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                            eventManager.SchedulePlotConversation(masterLevelManager);
                        }
                    }
                    //Difficulty can enhance more complex waves. It also needs a threshold, to allow wave starts.
                    else if (canSpawnStrongEnemies())
                    {
                        // r is 0 to 2: 0 gives a meteor field while any are left, otherwise the
                        // explosive barrage; 1 and 2 give rhinos, so rhinos come two times in
                        // three.
                        int r = Random.Range(0, 3);

                        if (r == 0 && maxMeteorFields > 0)
                        {
                            masterLevelManager.SpawnMeteorField();
                            maxMeteorFields--;
                        }
                        else if (r == 0)
                        {
                            // Three explosive ships enter from x 410 at y 127.5, 0 and -127.5, all
                            // rotated 90 degrees.
                            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410, 127.5f, 120, Quaternion.Euler(0, 0, 90));
                            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410, 0, 120, Quaternion.Euler(0, 0, 90));
                            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, 410, -127.5f, 120, Quaternion.Euler(0, 0, 90));

                            // Ships coming from the other side are blocking ships, or explosive
                            // ships on insane.
                            GameObject ship = masterLevelManager.blockingShipPrefab;
                            if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                            {
                                ship = masterLevelManager.explosiveShipPrefab;
                            }

                            //Now there is a safe lane, that will work throughout all upgrade stages (Spot where the lane decreases would kill too fast)
                            if (session.difficultyMode != Session.DIFFICULTY_MODE.EASY)
                            {
                                // These enter from x -410 at ±63.75, halfway between the three
                                // right-hand lanes; easy mode skips them.
                                masterLevelManager.SpawnStraightMovingShip(ship, -410, 63.75f, 120, Quaternion.Euler(0, 0, 270));
                                masterLevelManager.SpawnStraightMovingShip(ship, -410, -63.75f, 120, Quaternion.Euler(0, 0, 270));
                            }
                        }
                        else
                        {
                            // Integer Random.Range excludes the upper bound, so 1 or 2 rhinos
                            // spawn.
                            masterLevelManager.SpawnRhinos(Random.Range(1, 3));
                        }
                    }
                    //Check for boss spawns
                    else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                    {
                        // Reached only on the wave that leaves 0 when the strong-enemy branch
                        // above was false. bigUnits is raised at once, so major spawning and
                        // lasers stop during the boss warning delay.
                        Debug.Log("Spawning the boss");
                        StartCoroutine(CoverboxesAppear());
                        bossSpawned = true;
                        masterLevelManager.bigUnits++;
                        StartCoroutine(InitBossSpawn());
                    }
                }
            }

            ///////////////////AD SPAWNING////////////////////
            if (!bossSpawned)
            {
                // While a big unit is alive, the minor timer runs at a third of its speed.
                if (masterLevelManager.bigUnits > 0)
                {
                    lastMinorSpawn += Time.deltaTime * 0.33f;
                }
                else
                {
                    lastMinorSpawn += Time.deltaTime;
                }

                // A minor spawn also fires at once whenever small units are at or below the limit,
                // and each trigger restarts the timer.
                if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
                {
                    TriggerMinorSpawn();
                    lastMinorSpawn = 0;
                }
            }
        }
    }

    /* <ADS> */

    //Do not start simultanously with major spawns
    public void SpawnMinibossAds()
    {
        Debug.Log("Spawning miniboss ads!");
        // Five equally likely miniboss ad patterns, chosen by r from 0 to 4.
        int r = Random.Range(0, 5);

        if (r == 0)
        {
            masterLevelManager.SpawnRazorShips(Random.Range(2, 4));
        }
        else if (r == 1)
        {
            // bp and off share a sign, so the three blocking ships sit at x -175, 0, 175 and y
            // 230, 270, 310 (rotated 180), or at y -230, -270, -310 (rotated 0).
            float bp = (Random.Range(0, 2) == 0 ? 230 : -230);
            float off = (bp < 0 ? -40 : 40);

            for (int i = 0; i < 3; ++i)
            {
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.blockingShipPrefab,
                    -175 + 175 * i, bp + off * i + 0, 80, (bp < 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180)));
            }
        }
        else if (r == 2)
        {
            // Easy mode sends one explosive ship on a random side lane at ±85; other modes send
            // both.
            if (session.difficultyMode == Session.DIFFICULTY_MODE.EASY)
            {
                if (Random.Range(0, 2) == 0)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410, 85, 150, Quaternion.Euler(0, 0, 270));
                }
                else
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410, -85, 150, Quaternion.Euler(0, 0, 270));
                }
            }
            else
            {
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410, 85, 150, Quaternion.Euler(0, 0, 270));
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.explosiveShipPrefab, -410, -85, 150, Quaternion.Euler(0, 0, 270));
            }
        }
        else if (r == 3)
        {
            // rr shifts both fighter lines by 0, 15 or 30; for example, rr 2 gives 60 and 240.
            int rr = Random.Range(0, 3);

            masterLevelManager.SpawnFigherLine(30 + rr*15, 150, session.difficultyMode == Session.DIFFICULTY_MODE.EASY ? 4 : 6);
            masterLevelManager.SpawnFigherLine(210 + rr*15, 150, session.difficultyMode == Session.DIFFICULTY_MODE.EASY ? 4 : 6);
        }
        else if (r == 4)
        {
            int rr = Random.Range(0, 3);

            masterLevelManager.SpawnFigherLine(120 + rr*15, 150, 4);
            masterLevelManager.SpawnFigherLine(280 + rr*15, 150, 4);
        }
    }

    /// <summary>
    /// upper selects row index 0, otherwise 1, for both the sine formation and the path followers.
    /// </summary>
    private void SpawnGreaterRow(bool upper)
    {
        int r = Random.Range(0, 2);

        //Decide between sine formation or fleemon
        if (r == 0)
        {
            // 4 or 5 sine fighters, or 8 or 9 on insane, with spacing from 100 to 174.
            masterLevelManager.SpawnSinFighters(
                1, //From left and right
                //Amount. Possible difficulty multiplikator.
                Random.Range(4, 6) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
                //Different spacing
                Random.Range(100, 175),
                upper ? 0 : 1
            );
        }
        else if (r == 1)
        {
            // One rhino path follower, or two on insane, with spacing 60.
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerRhino },
                1 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 1 : 0),
                60.0f,
                upper ? 0 : 1,
                upper ? 0 : 1
            );
        }
    }

    /// <summary>
    /// Uses rows 2 and 3 for the fighter lines, unlike SpawnGreaterRow, which uses 0 and 1.
    /// </summary>
    private void SpawnMinorRowSides(bool upper)
    {
        int r = Random.Range(0, 2);

        //Small fleemon amount or a bigger line of strike ships
        if (r == 0)
        {
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerRhino },
                1 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 1 : 0),
                60.0f,
                upper ? 0 : 1,
                upper ? 0 : 1
                );
        }
        else if (r == 1)
        {
            // 3 to 6 mixed shooting and non-shooting fighters, 6 to 9 on insane, with spacing from
            // 120 to 149.
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, 
                                                                          masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                //Amount of ships
                Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0),
                //Spacing
                Random.Range(120, 150),
                //Top row
                upper ? 2 : 3,
                upper ? 2 : 3
                );
        }
    }

    /// <summary>
    /// Either 3 or 4 sine fighters (8 or 9 on insane) or a fighter wave, each with even odds.
    /// </summary>
    private void SpawnMinorRowCenter()
    {
        int r = Random.Range(0, 2);

        if (r == 0)
        {
            masterLevelManager.SpawnSinFighters(
                2, //From left and right
                //Amount. Possible difficulty multiplikator.
                Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0),
                //Different spacing
                Random.Range(100, 175),
                0
            );
        }
        else if (r == 1)
        {
            // 8 to 13 fighters, doubled on insane to 16 to 26.
            masterLevelManager.SpawnFighterWave(Random.Range(8, 14) * (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 1));
        }
    }

    /// <summary>
    /// Fills upper, center and lower rows in that order.
    /// </summary>
    private void SpawnThreeRows()
    {
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        //Possibly a sinus formation
        if (Random.Range(0, 3) == 0)
        {
            masterLevelManager.SpawnSinFighters(
                2, //From left and right
                //Amount. Possible difficulty multiplikator.
                Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
                //Different spacing
                Random.Range(100, 175),
                0
            );
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }

    private void SpawnAds()
    {
        int r = Random.Range(0, 3);

        //Mines
        if (r == 0)
        {
            // Mines are one of three equally likely extra ad patterns.
            masterLevelManager.SpawnMines(6);
        }
        //Spawn attacking ship line
        else if (r == 1)
        {
            // On insane the ship line becomes 1 or 2 razor ships; otherwise two fighter lines of
            // 4, offset by 0, 15 or 30.
            if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
            {
                masterLevelManager.SpawnRazorShips(Random.Range(1, 3));
            }
            else
            {
                int rr = Random.Range(0, 3);

                masterLevelManager.SpawnFigherLine(30 + rr*15, 150, 4);
                masterLevelManager.SpawnFigherLine(210 + rr*15, 150, 4);
            }
        }
        else if (r == 2)
        {
            // Same blocking-ship diagonal as in SpawnMinibossAds: x -175, 0, 175 with y stepping
            // 40 away from ±230.
            float bp = (Random.Range(0, 2) == 0 ? 230 : -230);
            float off = (bp < 0 ? -40 : 40);

            for (int i = 0; i < 3; ++i)
            {
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.blockingShipPrefab,
                    -175 + 175 * i, bp + off * i + 0, 80, (bp < 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180)));
            }
        }
    }

    private void TriggerMinorSpawn()
    {
        // While a big unit is alive, only miniboss ads spawn; otherwise rows are spawned, possibly
        // with extra ads.
        if (masterLevelManager.bigUnits > 0)
        {
            SpawnMinibossAds();
        }
        else
        {
            // Random.Range(0, 3) > 0 holds for 1 and 2, so three rows come two times in three and
            // two rows one time in three.
            if (Random.Range(0, 3) > 0)
            {
                SpawnThreeRows();
            }
            else
            {
                SpawnTwoRows();
            }

            //Sometimes spawn other ads two
            if (Random.Range(0, 2) > 0)
            {
                // Extra ads are added on half of the minor spawns without a big unit.
                SpawnAds();
            }
        }
    }

    /* </ADS> */

    public IEnumerator InitBossSpawn()
    {
        // The warning is followed by a 5 s realtime wait, which time scale does not slow.
        eventManager.WarnAboutBoss("space_level_2_boss_approaching");

        yield return new WaitForSecondsRealtime(5.0f);

        // The boss is created at the origin and initialised with the master manager's death
        // handler. OnBossDeath is added to its death callbacks so the cover boxes are hidden when
        // it dies.
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(0, 0), Quaternion.identity);
        spawnedBossReference.GetComponent<HunterBoss>().Init(eventManager, masterLevelManager.BossDied);
        spawnedBossReference.GetComponent<Damageable>().deathCallbacks.Add(this.OnBossDeath);
    }

    public void OnBossDeath(GameObject boss)
    {
        // Deactivates every cover box activated by CoverboxesAppear.
        for (int i = 0; i < coverBoxes.Length; ++i)
            coverBoxes[i].gameObject.SetActive(false);
    }

    public IEnumerator FireLasers(float aimingTime, float firingTime, bool autoAim)
    {
        // Two rays are used here, so aimingLaserRays and possibleLaserRays each need at least two
        // entries.
        int laserAmount = Random.Range(1, aimingLaserRays.Length + 1);

        //Make the lasers visible
        laserAmount = 2;
        // columnWidth = 510 / 4 = 127.5, so ray 0 starts at a random y in [-127.5, 0] and ray 1 in
        // [0, 127.5], one in each half of the play band.
        float columnWidth = 510f / (2 * (laserAmount));
        for (int i = 0; i < laserAmount; ++i)
        {
            aimingLaserRays[i].TurnOn();
            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, Random.Range(-127.5f + columnWidth * i, -127.5f + columnWidth * (i+1)));
        }

        Debug.Log("Starting Laser position:" + aimingLaserRays[0].transform.position.y);

        if (!autoAim)
        {
            // Without tracking, the rays stay at their random heights for the whole aiming time.
            yield return new WaitForSeconds(aimingTime);
        }
        else
        {
            Transform target = null;

            //Unused.
            if (laserAmount < 2)
            {
                target = masterLevelManager.allies[Random.Range(0, Session.getInstance().currentPlayerAmount)][0].transform;
            }

            // Tracking runs for aimingTime minus RAY_IDLE_TIME, using the frame time, so it slows
            // with time scale, unlike the boss warning.
            float t = 0;
            while (t < aimingTime - RAY_IDLE_TIME)
            {
                t += Time.deltaTime;

                //Aim laser(s)
                for (int i = 0; i < laserAmount; ++i)
                {
                    // TurnOn is repeated every frame while the rays move.
                    aimingLaserRays[i].TurnOn();

                    if (laserAmount < 2)
                    {
                        if (target.transform.position.y < aimingLaserRays[i].transform.position.y)
                        {
                            float pos = aimingLaserRays[i].transform.position.y - (LASER_AIM_SPEED * Time.deltaTime);
                            // The single-ray path clamps to the target's y, so the ray stops on
                            // the target instead of stepping past it.
                            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, Mathf.Max(pos, target.transform.position.y));
                        }
                        else if (target.transform.position.y > aimingLaserRays[i].transform.position.y)
                        {
                            float pos = aimingLaserRays[i].transform.position.y + (LASER_AIM_SPEED * Time.deltaTime);
                            aimingLaserRays[i].transform.position = new Vector3(aimingLaserRays[i].transform.position.x, Mathf.Min(pos, target.transform.position.y));
                        }

                        Debug.Log("Laser position:" + aimingLaserRays[i].transform.position.y);
                    }
                    else
                    {
                        //Try and aim at different players

                        Transform foundPlayer = masterLevelManager.allies[Session.getInstance().currentPlayerAmount > 1 ? i : 0][0].transform;

                        // With more than one player, ray i follows player i's first ally;
                        // otherwise both rays follow player 0. Each step is the full 100 ×
                        // deltaTime with no clamp.
                        if (foundPlayer.position.y < aimingLaserRays[i].transform.position.y)
                        {
                            aimingLaserRays[i].transform.position -= new Vector3(0, LASER_AIM_SPEED * Time.deltaTime);
                        }
                        else if (foundPlayer.position.y > aimingLaserRays[i].transform.position.y)
                        {
                            aimingLaserRays[i].transform.position += new Vector3(0, LASER_AIM_SPEED * Time.deltaTime);
                        }
                    }
                }

                yield return null;
            }

            // The rays hold still for the idle time so the final position is visible before
            // firing.
            yield return new WaitForSeconds(RAY_IDLE_TIME);
        }

        Debug.Log("Final Laser position:" + aimingLaserRays[0].transform.position.y);

        //Set position of real lasers
        for (int i = 0; i < laserAmount; ++i)
        {
            // Real rays are turned on at the heights the aiming rays ended on.
            possibleLaserRays[i].TurnOn();
            possibleLaserRays[i].transform.position = new Vector3(possibleLaserRays[i].transform.position.x, 
                                                                          aimingLaserRays[i].transform.position.y);
        }

        yield return new WaitForSeconds(firingTime);

        // After firingTime, both the aiming ray and the real ray of each pair are turned off.
        for (int i = 0; i < laserAmount; ++i)
        {
            aimingLaserRays[i].TurnOff(false);
            possibleLaserRays[i].TurnOff(false);
        }
    }

    public IEnumerator CoverboxesAppear()
    {
        // Boxes are activated at zero scale so they are not visible at full size before growing.
        for(int i = 0; i < coverBoxes.Length; ++i)
        {
            coverBoxes[i].gameObject.SetActive(true);
            coverBoxes[i].transform.localScale = Vector3.zero;
        }

        float t = 0;
        while (t < COVERBOX_APPEAR_TIME)
        {
            // Uses frame time, so the growth pauses with time scale.
            t += Time.deltaTime;

            for (int i = 0; i < coverBoxes.Length; ++i)
            {
                // Lerp clamps its fraction, so t = 1.5 gives half scale and the final frame, where
                // t passes 3, gives exactly full scale.
                coverBoxes[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / COVERBOX_APPEAR_TIME);
            }

            yield return null;
        }
    }
}
