/*
 * Runs the second ground stage with the same spawn loop as the first. Awake calls Init and places
 * a cloud, Start opens the conversation and music, and Update drives a major-wave timer and a
 * minor-wave timer that share the inherited counters with masterLevelManager's bigUnits and
 * smallUnits. Major waves lead to an ally transport, strong groups of rotating turrets, tortoises
 * or hunters, and finally the boss. Minor waves draw random layouts from the helpers below, which
 * can include a box, sometimes with an escort fighter. Everything stops advancing while dialogs
 * show or a conversation is scheduled.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class GroundLevel2Manager : GenericLevelManager
{
    /// <summary>
    /// Pooled through IxnenexPoolManager in SpawnBox, so it must be assigned for the side layouts
    /// to work.
    /// </summary>
    public GameObject boxPrefab;
    private const float MISSILE_TIME = 16f;
    /// <summary>
    /// Counts down from MISSILE_TIME and starts at the default 0.
    /// </summary>
    private float lastMissileSpawn;

    /// <summary>
    /// Must be assigned before Awake, which spawns a cloud from it at once.
    /// </summary>
    public LargeLevelParallaxHolder parallaxHolder;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        // While conversationScheduled() is true, Update returns before touching any timer.
        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] { new ConversationManager.ConversationLine("robo_name", "robo_normal", "ground_level_2_objective"), new ConversationManager.ConversationLine("oxelg_captain", "boss6", "ground_level_2_xelg_start") }),false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);
    }
    private void Awake()
    {
        // Awake runs before Start, so Init has already run when base.Start() is called.
        Init();

        // Starting at minorSpawnDelay instead of zero brings the first minor wave forward.
        lastMinorSpawn = minorSpawnDelay;

        GameObject newCloud = parallaxHolder.SpawnCloud(true);
        // spawn a cloud immediately
        newCloud.transform.position = Vector3.zero;
    }

    // Update is called once per frame
    public void Update()
    {
        // Returning early freezes both timers; the deltaTime of these frames is dropped, not
        // carried over.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled()) return;

        // Major waves stop once wavesLeft is negative or any big unit is alive, including the boss
        // counted below.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0f;

                // Each major wave costs one wave and pushes the next minor wave back by about a
                // second.
                lastMinorSpawn--;
                wavesLeft--;

                // spawn owl if should
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    // This late-ally branch still tests the owl's unlock state and team
                    // membership. With levelWaveAmount 10, it fires when wavesLeft reaches 8, and
                    // the midpoint branch fires at 5.
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {
                    // At the midpoint, the transport carries the ally pickup with index 5 until
                    // UNKILLABLE_GIRL is unlocked. After that, a plain transport spawns and the
                    // plot conversation is scheduled.
                    if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.UNKILLABLE_GIRL))
                    {
                        masterLevelManager.SpawnTransport(delegate (GameObject transport)
                        {
                            // The callback takes the transport and drops one pickup at its
                            // position. The pickup's callback sets UNKILLABLE_GIRL to
                            // UNLOCKED_BASIC and schedules the two rescue lines.
                            GameObject[] pickups = new GameObject[1];
                            pickups[0] = masterLevelManager.bonusHandler.CreateAllyPickup(5, transport.transform.position.x, transport.transform.position.y, delegate (GameObject obj, ShipControls owner)
                            {
                                Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] { new ConversationManager.ConversationLine("girl_name", "girl_joy", "girl_rescued_1"), new ConversationManager.ConversationLine("girl_name", "girl_normal", "girl_rescued_2") }, true));
                                return true;
                            });
                            // MoveBonuses expects an array, which is why the single pickup is
                            // wrapped; the coroutine runs on this component.
                            StartCoroutine(masterLevelManager.MoveBonuses(pickups));
                        }
                        );
                    }
                    // spawn miniboss
                    else
                    {
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                        eventManager.SchedulePlotConversation(masterLevelManager);
                    }
                }
                // spawn the group of ships
                else if (canSpawnStrongEnemies())
                {
                    Debug.Log("Spawned strong ship, waves left: " + wavesLeft);

                    // Only reached when no ally branch matched; each of the three groups has a
                    // one-in-three chance.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            masterLevelManager.SpawnRotatingTurrets();
                            break;
                        case 1:
                            masterLevelManager.SpawnTortoises(3);
                            break;
                        case 2:
                        default:
                            masterLevelManager.SpawnHunters();
                            break;
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    // Tested only on the tick that takes wavesLeft to 0, after
                    // canSpawnStrongEnemies() has returned false. bossSpawned ends the minor and
                    // missile timers, and raising bigUnits halts major waves during the warning.
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }
        }

        // non-mode specific non-boss code here
        if (!bossSpawned)
        {
            lastMissileSpawn -= Time.deltaTime;

            // When the countdown reaches zero, it is set back to MISSILE_TIME.
            if (lastMissileSpawn <= 0f)
            {
                lastMissileSpawn = MISSILE_TIME;
            }

            // slow down the timer when mini is there
            if (masterLevelManager.bigUnits > 0) lastMinorSpawn += Time.deltaTime * 0.33f;
            else lastMinorSpawn += Time.deltaTime;

            // spawn minor wave
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                // Fires when the timer passes getMinorSpawnDelay() or when small units drop to the
                // limit or below; the timer runs at 0.33 speed while a big unit is alive.
                TriggerMinorSpawn();
                lastMinorSpawn = 0f;
            }
        }
    }

    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("ground_level_2_boss_approaching");

        // Five real seconds, unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(5f);

        spawnedBossReference = Instantiate(bossPrefab, new Vector3(-600f, 0f), Quaternion.identity);
        // GetComponentInChildren also finds ShieldedBoss on a child of the instantiated prefab,
        // not only on its root.
        spawnedBossReference.GetComponentInChildren<ShieldedBoss>().Init(eventManager, masterLevelManager.BossDied);
    }

    private void SpawnAds()
    {
        // Offsets of 0, 15 or 30 give the line pairs 30/210, 45/225 or 60/240.
        int centerMov = Random.Range(0, 3);

        masterLevelManager.SpawnFigherLine(30 + centerMov * 15, 150f, 4);
        masterLevelManager.SpawnFigherLine(210 + centerMov * 15, 150f, 4);
    }

    private void TriggerMinorSpawn()
    {
        // With a big unit alive, only miniboss ads spawn. Otherwise three rows come two times in
        // three, and the rest is two rows plus the fighter lines two times in three.
        if (masterLevelManager.bigUnits > 0) SpawnMinibossAds();
        else if (Random.Range(0, 3) > 0) SpawnThreeRows();
        else
        {
            SpawnTwoRows();
            if (Random.Range(0, 3) > 0) SpawnAds();
        }
    }

    public void SpawnMinibossAds()
    {
        Debug.Log("Spawning miniboss ads!");
        // Three equally likely options; the path followers number 1 to 3, or 5 to 7 on INSANE.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab }, UnityEngine.Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
                    UnityEngine.Random.Range(120, 150), 3, 0);
                break;
            case 1:
                masterLevelManager.SpawnTargetingEnemy(4, 60, false);
                break;
            case 2:
                masterLevelManager.SpawnTurningFighters(false, -1000f);
                break;
        }
    }

    private void SpawnGreaterRow(bool upper)
    {
        switch (UnityEngine.Random.Range(0, 2))
        {

            case 0:
                // 4 ships, or 8 on INSANE. Since the conditional binds looser than +, the lower
                // row gets -110 + rowAmount * 30, which is 10 or 130, while the upper row stays at
                // 110.
                int rowAmount = 4 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                masterLevelManager.SpawnTargetingEnemy(rowAmount, upper ? 110 : -110 + rowAmount * 30, true);
                break;
            case 1:
                masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                break;
        }
    }

    private void SpawnMinorRowSides(bool upper)
    {
        // Two options, each with a one-in-two chance: a box, or two staggered fighter columns.
        int choice = Random.Range(0, 2);
        switch (choice)
        {
            case 0:
                SpawnBox(upper);
                break;
            case 1:
                // spawn rows
                for (int i = 0; i < 4; i++)
                {
                    // Upper columns run 113.33 down to 53.33 at x 400 and 103.33 down to 63.33 at
                    // x 430 in steps of 20, filling each other's gaps; the lower side mirrors this
                    // upward.
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 400f, upper ? 113.333333f - i * 20 : -113.333333f + i * 20, 80f, Quaternion.Euler(0f, 0f, 90f));
                }
                for (int i = 0; i < 3; i++)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter, 430f, upper ? 103.333333f - i * 20 : -103.333333f + i * 20, 80f, Quaternion.Euler(0f, 0f, 90f));
                }
                break;
        }
    }

    private void SpawnMinorRowCenter()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                // 3 or 4 sin fighters, or 8 or 9 on INSANE.
                masterLevelManager.SpawnSinFighters(2, Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), Random.Range(100, 175), 0);
                break;
            case 1:
                masterLevelManager.SpawnTurningFighters(true, -1000f);
                break;
        }
    }

    private void SpawnThreeRows()
    {
        // Upper side, centre, lower side; each side draws its own choice.
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        // One time in three, two path-follower groups of 6 or 7 (10 or 11 on INSANE); otherwise a
        // greater row on each side.
        if (Random.Range(0, 3) == 0)
        {
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
                Random.Range(120, 150), 4, 4);
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0),
               Random.Range(120, 150), 5, 5);
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }

    public void SpawnBox(bool upper)
    {
        // The box goes to x 390 at y 85 for the upper side or -85 for the lower side.
        IxnenexPoolManager.Create(boxPrefab, upper ? new Vector3(390f, 85f) : new Vector3(390f, -85f), Quaternion.identity);
        // Random.Range(0, 4) returns 0 to 3, so values below 2 give an escort one time in two.
        if (Random.Range(0, 4) < 2)
        {
            // The fighter starts at x -390, opposite the box, at the same height and speed 120,
            // rotated -90 degrees instead of the 90 used for the other straight-moving ships.
            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.basicFighterPrefab, -390, upper ? 85f : -85f, 120f, Quaternion.Euler(0f, 0f, -90f));
        }
    }
}
