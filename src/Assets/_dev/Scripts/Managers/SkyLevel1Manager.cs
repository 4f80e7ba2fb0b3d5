/*
 * Runs the sky stage with the same two-timer spawn loop as the ground stages, but without parallax
 * clouds or a timed hazard. Awake calls Init, Start opens the conversation and music, and Update
 * advances major waves while no big unit is alive and minor waves until the boss is triggered.
 * Major waves lead to ally transports, strong groups of guard ships, tortoises or gun platforms,
 * and finally a WeaponPlatformBoss. Minor layouts add rhinos, path followers, mines and razor
 * ships, scaled up on INSANE. The inherited counters and masterLevelManager's bigUnits and
 * smallUnits are the shared state.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class SkyLevel1Manager : GenericLevelManager
{
    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        // Update does nothing while conversationScheduled() is true, so no wave timer advances
        // until this exchange is out of the way.
        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] { new ConversationManager.ConversationLine("robo_name", "robo_normal", "sky_level_objective"), new ConversationManager.ConversationLine("oxelg_captain", "boss3", "sky_level_xelg_start") }),false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);

    }
    private void Awake()
    {
        Init();

        // Runs in Awake, before Start, and starts the minor timer at minorSpawnDelay so the first
        // minor wave comes early.
        lastMinorSpawn = minorSpawnDelay;
    }

    // Update is called once per frame
    public void Update()
    {
        // Both timers freeze here, and the skipped deltaTime is lost.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled()) return;

        // A raised bigUnits count, including the boss counted below, keeps major waves from
        // advancing.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0f;

                // Each major wave uses one wave and delays the next minor wave by about a second.
                lastMinorSpawn--;
                wavesLeft--;

                // spawn owl late
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    // With levelWaveAmount 10, this fires at wavesLeft 8 if the owl is unlocked
                    // and in the team; the midpoint branch fires at 5.
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {
                    // Until HUMAN_VETERAN is unlocked, the midpoint transport drops pickup 2.
                    // After that, it is a plain transport followed by the plot conversation.
                    if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.HUMAN_VETERAN))
                    {
                        // this method is invoked when ship has died
                        masterLevelManager.SpawnTransport(delegate (GameObject transport)
                        {
                            GameObject[] pickups = new GameObject[1];
                            // The pickup appears at the transport's x and y; its callback unlocks
                            // HUMAN_VETERAN at UNLOCKED_BASIC and schedules two rescue lines.
                            pickups[0] = masterLevelManager.bonusHandler.CreateAllyPickup(2, transport.transform.position.x, transport.transform.position.y, delegate (GameObject obj, ShipControls owner)
                            {
                                Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                eventManager.ScheduleConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] { new ConversationManager.ConversationLine("veteran_name", "veteran_normal", "veteran_rescued_1"), new ConversationManager.ConversationLine("veteran_name", "veteran_normal", "veteran_rescued_2") }, true));
                                return true;
                            });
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

                    // One in three each for guard ships, tortoises and gun platforms.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            masterLevelManager.SpawnGuardShips();
                            break;
                        case 1:
                            masterLevelManager.SpawnTortoises(3);
                            break;
                        case 2:
                        default:
                            masterLevelManager.SpawnGunPlatforms();
                            break;
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    // Tested only when the tick takes wavesLeft to 0 and canSpawnStrongEnemies()
                    // has returned false. bossSpawned ends minor waves, and bigUnits++ halts major
                    // waves during the warning.
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }
        }
        // non-mode specific code here
        if (!bossSpawned)
        {
            // slow down the timer when mini is there
            if (masterLevelManager.bigUnits > 0) lastMinorSpawn += Time.deltaTime * 0.33f;
            else lastMinorSpawn += Time.deltaTime;

            // spawn minor wave
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                // Fires when the timer passes getMinorSpawnDelay() or small units fall to the
                // limit or below; the timer runs at 0.33 speed while a big unit is alive.
                TriggerMinorSpawn();
                lastMinorSpawn = 0f;
            }
        }
    }

    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("sky_level_1_boss_approaching");
        
        // Five real seconds regardless of Time.timeScale.
        yield return new WaitForSecondsRealtime(5f);

        spawnedBossReference = Instantiate(bossPrefab, new Vector3(-600f, 0f), Quaternion.identity);
        // The boss starts at x -600 and receives masterLevelManager.BossDied as its callback.
        spawnedBossReference.GetComponent<WeaponPlatformBoss>().Init(eventManager, masterLevelManager.BossDied);
    }

    private void SpawnAds()
    {
        // Half the time 8 mines spawn. Otherwise INSANE gives 1 or 2 razor ships, and other modes
        // give the fighter line pairs 30/210, 45/225 or 60/240.
        switch (Random.Range(0, 2))
        {
            case 0: // mine fields
                masterLevelManager.SpawnMines(8);
                break;
            case 1: // figher lines || razors
                if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                {
                    masterLevelManager.SpawnRazorShips(Random.Range(1,3));
                }
                else
                {
                    int centerMov = Random.Range(0, 3);

                    masterLevelManager.SpawnFigherLine(30 + centerMov * 15, 150f, 4);
                    masterLevelManager.SpawnFigherLine(210 + centerMov * 15, 150f, 4);
                }
                break;
        }
    }

    private void TriggerMinorSpawn()
    {
        // With a big unit alive, only miniboss ads spawn. Otherwise three rows come two times in
        // three, and the rest is two rows plus ads one time in two.
        if (masterLevelManager.bigUnits > 0) SpawnMinibossAds();
        else if (Random.Range(0, 3) > 0) SpawnThreeRows();
        else
        {
            SpawnTwoRows();
            if (Random.Range(0, 2) > 0) SpawnAds();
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
        switch (UnityEngine.Random.Range(0, 1))
        {
            case 0:
                // 4 ships, or 8 on INSANE. The conditional binds looser than +, so the lower row
                // gets -110 + rowAmount * 30, which is 10 or 130, and the upper row gets 110.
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
        // Three equally likely layouts: a single rhino, a path-follower group, or a targeting row.
        switch(Random.Range(0, 3))
        {
            case 0:
                // The rhino is taken from the pool at x 400 and y 113.33 or -113.33, its sine
                // movement is set up, and it is then passed to
                // MasterLevelManager.InitSpawnedEnemy.
                GameObject go = IxnenexPoolManager.Create(masterLevelManager.rhinoPrefab, new Vector3(400f, upper ? 113.333336f : -113.333336f), Quaternion.Euler(0f, 0f, 90f));
                go.GetComponent<SinEnemyMovement>().Init(-50f, 60f, -5000f, true, 0f);
                MasterLevelManager.InitSpawnedEnemy(go);
                break;
            case 1:
                // 3 to 6 followers, or 6 to 9 on INSANE; the last two arguments are 2 for the
                // upper side and 3 for the lower side.
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0),
                    Random.Range(120, 150), upper ? 2 : 3, upper ? 2 : 3);
                break;
            case 2:
                // 2 ships, or 4 on INSANE; the lower row gets -110 + rowAmount * 30, which is -50
                // or 10.
                int rowAmount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
                masterLevelManager.SpawnTargetingEnemy(rowAmount, upper ? 110 : -110 + rowAmount * 30, true);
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
        // Upper side, centre, lower side, each drawing its own random layout.
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    private void SpawnTwoRows()
    {
        if (Random.Range(0, 3) == 0)
        {
            // One time in three, a single larger sin-fighter wave of 6 or 7 (10 or 11 on INSANE);
            // otherwise a greater row on each side.
            masterLevelManager.SpawnSinFighters(2, Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(100, 175), 0);
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }
}
