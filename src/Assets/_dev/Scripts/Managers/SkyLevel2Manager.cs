/*
 * Runs one sky level's enemy schedule frame by frame. Start opens a two-line conversation and
 * starts music, and Awake initializes the level and primes the minor spawn timer. Update does
 * nothing while dialogs are showing or a conversation is scheduled. While no big units are alive,
 * a major wave timer counts wavesLeft down, choosing a transport, a rescue transport, strong
 * enemies or, at zero, the boss. Until bossSpawned is set, a missile timer fires volleys and a
 * minor timer keeps small enemy formations coming, slowed while big units live.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkyLevel2Manager : GenericLevelManager
{
    /// <summary>
    /// Seconds between missile volleys. lastMissileSpawn counts down from this and starts at 0, so
    /// the first volley fires on the first unpaused Update.
    /// </summary>
    private const float MISSILE_TIME = 16f;
    private float lastMissileSpawn;


    /// <summary>
    /// Played once at the start of every volley in SpawnMissiles.
    /// </summary>
    public AudioClip rocketsInbound;


    public SkyLevel2Manager()
    {
    }

    private void Start()
    {
        base.Start();

        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
            {

                new ConversationManager.ConversationLine("robo_name", "robo_normal", "sky_level_2_objective", DialogBox.ActiveBgType.None),
                new ConversationManager.ConversationLine("oxelg_captain", "boss4", "sky_level_2_xelg_start", DialogBox.ActiveBgType.None)
            }, false
        ), false);

        MusicHolder.instance.PlayRandomSoundtrack(4f);

    }

    void Awake()
    {
        Init();
        // Setting the timer to the delay means the first minor formation comes almost at once when
        // Update starts running, provided getMinorSpawnDelay() does not return more than
        // minorSpawnDelay.
        lastMinorSpawn = minorSpawnDelay;
    }

    public void Update()
    {
        // Returning here freezes every timer below, so no waves, missiles or minor spawns advance
        // during dialogs.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled())
            return;
        
        // Using >= 0 gives one more major tick once wavesLeft reaches 0, which is where the boss
        // branch can run. The decrement below then takes it to -1 and closes this block.
        if (wavesLeft >= 0 && (masterLevelManager.bigUnits == 0))
        {
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0;
                // Each major wave also pushes the minor timer back by one unit, delaying the next
                // minor formation.
                lastMinorSpawn--;
                wavesLeft--;

                //so if waves left is almost the same as total waves left, but we got some upgrades, so we get a chance to use them to get rescue DPS advantage
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    // With levelWaveAmount 10, this fires on the second major tick (wavesLeft 8),
                    // but only if the brute is fully known and in the team.
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {

                    // The halfway tick uses integer division, so 10 waves gives wavesLeft 5 and 9
                    // waves gives 4.
                    if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.OXELG_SAMURAI))
                    {
                        // The callback gets the transport object and drops an ally pickup at its
                        // position. MoveBonuses then runs as a coroutine on that pickup.
                        masterLevelManager.SpawnTransport((GameObject transport) =>
                        {
                            StartCoroutine(masterLevelManager.MoveBonuses(new GameObject[]{ masterLevelManager.bonusHandler.CreateAllyPickup(3, transport.transform.position.x, transport.transform.position.y, (GameObject obj, ShipControls owner) =>
                            {
                                // Picking it up sets the samurai to UNLOCKED_BASIC and queues the
                                // rescue dialog. That dialog pauses Update through
                                // conversationScheduled().
                                Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                                    {
                                        new ConversationManager.ConversationLine("samurai_name", "samurai_joy", "samurai_rescued_1", DialogBox.ActiveBgType.None),
                                        new ConversationManager.ConversationLine("samurai_name", "samurai_normal", "samurai_rescued_2", DialogBox.ActiveBgType.None)
                                    }
                                ));

                                return true;
                            }) }));
                        }, false);
                    }
                    else
                    {
                        // Once the samurai is unlocked, the halfway tick brings a plain transport
                        // plus the next plot conversation.
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                        eventManager.SchedulePlotConversation(masterLevelManager);
                    }
                    

                }
                else if (canSpawnStrongEnemies())
                {
                    Debug.Log("Spawned strong ship, waves left: " + wavesLeft);
                    // Random.Range with ints excludes the upper bound, so this picks 0, 1 or 2
                    // evenly. Default shares case 0.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                        default:
                            masterLevelManager.SpawnGuardShips();
                            break;
                        case 1:
                            masterLevelManager.SpawnTortoises(3);
                            break;
                        case 2:
                            masterLevelManager.SpawnGunPlatforms();
                            break;
                    }

                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    // The branches are tested in order, so at wavesLeft 0 the boss comes only if
                    // no earlier branch matched. Setting bossSpawned first stops the missile and
                    // minor timers at once. Raising bigUnits keeps the major block closed while
                    // the boss is alive.
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }

            }

        }
        if (!bossSpawned)
        {
            lastMissileSpawn -= Time.deltaTime;
            if (lastMissileSpawn <= 0)
            {
                lastMissileSpawn = MISSILE_TIME;
                SpawnMissiles(6);
            }

            if (masterLevelManager.bigUnits > 0)
            {
                // While any big unit lives, the minor timer runs at a third of normal speed: one
                // unit of timer per about 3 seconds.
                lastMinorSpawn += Time.deltaTime * 0.33f;
            } else
            {
                lastMinorSpawn += Time.deltaTime;
            }

            // Either the timer runs out or the small unit count drops to the limit or below. In
            // the second case a new formation spawns on the very next frame.
            if(lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                lastMinorSpawn = 0;
            }

        }
    }

    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("sky_level_2_boss_approaching");
        // The real-time wait ignores Time.timeScale, so pausing does not stretch the warning.
        yield return new WaitForSecondsRealtime(5f);
        // The boss appears at x -600. Its Init is handed BossDied as its death callback.
        spawnedBossReference = UnityEngine.Object.Instantiate<GameObject>(this.bossPrefab, new Vector3(-600f, 0f), Quaternion.identity);
        spawnedBossReference.GetComponent<CarrierBoss>().Init(eventManager, masterLevelManager.BossDied);
    }


    private void SpawnAds()
    {
        const int fightersPerLine = 4;
        int type = UnityEngine.Random.Range(0, 3);
        // type 0, 1 or 2 shifts both lines together: 30/210, 45/225 or 60/240.
        masterLevelManager.SpawnFigherLine(30 + type * 15, 150, fightersPerLine);
        masterLevelManager.SpawnFigherLine(210 + type * 15, 150, fightersPerLine);
    }

    private void TriggerMinorSpawn()
    {
        // With no big units, two times in three this spawns three rows. Otherwise it spawns two
        // rows, with a further two-in-three chance of adding the fighter lines.
        if(masterLevelManager.bigUnits > 0)
        {
            SpawnMinibossAds();
        } else if(Random.Range(0, 3) > 0)
        {
            SpawnThreeRows();
        } else
        {
            SpawnTwoRows();
            if(Random.Range(0, 3) > 0)
            {
                this.SpawnAds();
            }
        }

    }

    public void SpawnMinibossAds()
    {
        Debug.Log("Spawning miniboss ads!");

        switch(Random.Range(0, 3))
        {
            case 0:
                // Between 1 and 3 fighters, plus 4 on insane difficulty.
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab }, UnityEngine.Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 3, 0);
                break;
            case 1:
                masterLevelManager.SpawnTargetingEnemy(4, 60, false);
                break;
            case 2:
                masterLevelManager.SpawnTurningFighters(false, -1000);
                break;
        }
    }

    private void SpawnGreaterRow(bool upper)
    {
        switch(UnityEngine.Random.Range(0, 1))
        {
            case 0:
                int ships = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                // The conditional binds before the addition only in the upper case, so lower rows
                // use -110 + ships*30. For example, 4 ships give 10 and 8 ships on insane give
                // 130.
                masterLevelManager.SpawnTargetingEnemy(ships, upper ? 110 : -110 + ships* 30, true);
                break;
            case 1:
                masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                break;
        }
    }

    private void SpawnMinorRowSides(bool upper)
    {
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                // The rhino spawns at x 400, either above or below center, rotated 90 degrees, and
                // is then registered through InitSpawnedEnemy.
                GameObject rhino = IxnenexPoolManager.Create(masterLevelManager.rhinoPrefab, new Vector3(400, upper ? 113.333333333f : -113.333333333f), Quaternion.Euler(0, 0, 90));
                rhino.GetComponent<SinEnemyMovement>().Init(-50, 60, -5000, true, 0);
                MasterLevelManager.InitSpawnedEnemy(rhino);
                break;
            case 1:
                // Between 3 and 6 fighters, plus 3 on insane. The upper row uses path indices 2
                // and the lower row 3.
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, UnityEngine.Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0), UnityEngine.Random.Range(120, 150), upper? 2: 3, upper ? 2 : 3);
                break;
            case 2:
                int ships = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
                // Same position rule as SpawnGreaterRow: 2 lower ships give -50, and 4 on insane
                // give 10.
                masterLevelManager.SpawnTargetingEnemy(ships, upper ? 110 : -110 + ships * 30, true);
                break;

        }
    }

    private void SpawnMinorRowCenter()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                // Between 3 and 4 sine fighters, plus 5 on insane.
                masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), UnityEngine.Random.Range(100, 175), 0);
                break;
            case 1:
                masterLevelManager.SpawnTurningFighters(true, -1000);
                break;

        }
    }

    private void SpawnThreeRows()
    {
        // The rows spawn in order from top to bottom: upper side, center, lower side.
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        // One time in three this spawns two path-follower groups. Otherwise it spawns an upper and
        // a lower greater row.
        if(UnityEngine.Random.Range(0, 3) == 0)
        {
            // Each group has 6 or 7 fighters, plus 4 on insane. The groups use path indices 4 and
            // 5.
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 4, 4);
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 5, 5);
        } else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }

    public void SpawnMissiles(int amount)
    {

        MusicHandler.currentHandler.PlayAudio(rocketsInbound, 1, 1, 1, true);

        const float NORMALIZED_WIDTH = 700;
        // This works out to 350 + 350 = 700. With amount 6, spawnDelta is 700/8 = 87.5, so x runs
        // from -262.5 to 175.
        float spawnedWidth = Mathf.Abs(-NORMALIZED_WIDTH / 2) + NORMALIZED_WIDTH / 2;
        float spawnDelta = spawnedWidth / (amount + 2);
        // The whole volley shares one side. Type 0 starts at y -470 unrotated, and type 1 starts
        // at y 470 rotated 180 degrees.
        int type = UnityEngine.Random.Range(0, 2);

        for (int i = 0; i < amount; i++)
        {
            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab, -NORMALIZED_WIDTH / 2 + spawnDelta * (i + 1), type == 0 ? -470 : 470, 150, type == 0 ? Quaternion.Euler(new Vector3(0, 0, 0)) : Quaternion.Euler(0, 0, 180));
        }
    }

}
