/*
 * Runs the first base level: an opening two-line conversation, then a spawn loop driven by timers.
 * Major waves come only when no big units are alive, and each one counts wavesLeft down through
 * fixed events. These are a transport near the start when the owl ally is available, a transport
 * plus a plot conversation at the halfway wave, and strong enemy groups, ending in a warned boss
 * spawn at zero. Minefields and minor enemy rows spawn on their own timers until the boss appears.
 * All spawning pauses while dialogs show or a conversation is queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseLevel1Manager : GenericLevelManager
{
    /// <summary>
    /// Seconds between minefields.
    /// </summary>
    const float MISSILE_TIME = 16;
    float lastMissileSpawn;

    void Start()
    {
        base.Start();
        // Played directly rather than queued, so fromScheduled is false and nothing is removed
        // from the queue when it ends.
        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
        new ConversationManager.ConversationLine("robo_name", "robo_normal", "base_level_1_objective"),
        new ConversationManager.ConversationLine("oxelg_captain", "boss5", "base_level_1_xelg_start")},false,null,true),false);
        MusicHolder.instance.PlayRandomSoundtrack(4f);
    }

    public BaseLevel1Manager()
    {

    }

    void Awake()
    {
        Init();
        // Primes the minor timer with minorSpawnDelay instead of zero.
        lastMinorSpawn = minorSpawnDelay;
    }

    public void Update()
    {
        // The early return also stops every timer below, so no spawn time builds up during a
        // conversation.
        if (masterLevelManager.showingDialogs || eventManager.conversationScheduled()) return;

        // Major waves wait until every big unit is gone.
        if (wavesLeft >= 0 && masterLevelManager.bigUnits == 0)
        {
            lastMajorSpawn += Time.deltaTime;
            if (lastMajorSpawn > majorSpawnDelay)
            {
                lastMajorSpawn = 0;
                // Each major wave pushes the minor timer back by one second.
                lastMinorSpawn--;
                // With levelWaveAmount 10 this fires at wavesLeft 8, and the transport takes the
                // place of a strong wave.
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                    wavesLeft--;
                }
                else if (wavesLeft == (levelWaveAmount / 2))
                {
                    // Halfway wave, by integer division: wavesLeft 5 for 10 waves, 4 for 9. The
                    // conversation it schedules pauses spawning until it has played.
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                    eventManager.SchedulePlotConversation(masterLevelManager);
                    wavesLeft--;
                }
                else if (canSpawnStrongEnemies())
                {
                    Debug.Log("Spawned strong ship, waves left: " + wavesLeft);
                    wavesLeft--;
                    // Random.Range(0, 3) gives 0, 1 or 2, each with a one-third chance.
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            masterLevelManager.SpawnTortoises(2);
                            break;
                        case 1:
                            masterLevelManager.SpawnCarriers();
                            break;
                        default:
                            masterLevelManager.SpawnHunters();
                            break;
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    // Boss at zero waves. Counting it in bigUnits stops further major waves and
                    // slows minor spawns to a third while it lives.
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }
        }
        if (!bossSpawned)
        {

            lastMissileSpawn -= Time.deltaTime;
            // A minefield every 16 seconds, but none once wavesLeft is 1 or less. The timer starts
            // at zero, so the first one comes at once.
            if (lastMissileSpawn <= 0 && wavesLeft > 1)
            {
                lastMissileSpawn = MISSILE_TIME;

                masterLevelManager.SpawnMineField(false);
            }

            if (masterLevelManager.bigUnits > 0)
            {
                lastMinorSpawn += Time.deltaTime * 0.33f; //Slow down while having big units fucking around
            }
            else
            {
                lastMinorSpawn += Time.deltaTime;
            }
            // Fires when the timer runs out, or at any moment the small unit count has fallen to
            // its limit.
            if(lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                lastMinorSpawn = 0;
            }
        }
    }

    private void SpawnAds()
    {

    }

    private void TriggerMinorSpawn()
    {
        if (masterLevelManager.bigUnits > 0)
        {
            SpawnMinibossAds();
        }
        else 
        {
            // Two chances in three for three rows, otherwise two rows.
            if(Random.Range(0,3) > 0) SpawnThreeRows();
            else
            {
                SpawnTwoRows();
                if (Random.Range(0, 3) > 0) SpawnAds();
            }
        }
    }

    /// <summary>
    /// Spawns one of three kinds of reinforcements with equal chance while a big unit is alive. The
    /// path followers number 1 to 3, plus 4 on insane.
    /// </summary>
    public void SpawnMinibossAds()
    {
        Debug.Log("Spawning miniboss ads!");
        switch (Random.Range(0, 3))
        {
            case 0:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(1, 4) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 3, 0);
                break;
            case 1:
                masterLevelManager.SpawnTargetingEnemy(4 , 60, false);
                break;
            case 2:
                masterLevelManager.SpawnTurningFighters(false, -1000);
                break;
        }
    }

    void SpawnGreaterRow(bool upper)
    {
        switch (Random.Range(0, 1))
        {
            case 0:
                int rowAmount = 4+ (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                masterLevelManager.SpawnTargetingEnemy(rowAmount, upper ? 110 : -110 + rowAmount * 30,true);
                break;
            case 1:
                masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                break;
        }
    }

    void SpawnMinorRowSides(bool upper)
    {
        // 0 gives the two fighter columns (a one-third chance); 1 and 2 fall to the targeting row.
        int sidesSelection = Random.Range(0, 3);
        switch (sidesSelection)
        {
            case 0:
                // Four ships with the third argument at 113.33, 93.33, 73.33 and 53.33. Then three
                // more are placed in the gaps between them, at 103.33, 83.33 and 63.33. The lower
                // row negates these values.
                for (int i = 0; i < 4; i++)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter,
                    400f, upper ? 113.333336f - i * 20 : -113.333336f + i * 20, 80f, Quaternion.Euler(0f, 0f, 90f));
                }
                for (int i = 0; i < 3; i++)
                {
                    masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter,
                        430f, upper ? 103.333336f - i * 20 : -103.333336f + i * 20, 80f, Quaternion.Euler(0f, 0f, 90f));
                }
                break;
            default:
                int rowAmount = 2 + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
                masterLevelManager.SpawnTargetingEnemy(rowAmount, upper ? 110 : -110 + rowAmount*30,true);
                break;
        }
    }

    void SpawnMinorRowCenter()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                // Sine fighters: 3 or 4, plus 5 on insane.
                masterLevelManager.SpawnSinFighters(2, Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), Random.Range(100, 175), 0);
                break;
            case 1:
                masterLevelManager.SpawnTurningFighters(true, -1000);
                break;
        }
    }

    void SpawnThreeRows()
    {
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    void SpawnTwoRows()
    {
        // One time in three: two path-follower groups of 6 or 7 ships each (10 or 11 on insane),
        // mixing shooting and non-shooting fighters.
        if (Random.Range(0, 3) == 0)
        {
            
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] {
                    masterLevelManager.waypointFollowerShootingFighterPrefab,
                    masterLevelManager.waypointFollowerNonShootingFighterPrefab},
                    Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 4, 4);

            

            masterLevelManager.SpawnRandomPathFollower(new GameObject[] {
                    masterLevelManager.waypointFollowerShootingFighterPrefab,
                    masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                    Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(120, 150), 5, 5);

        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }


    /// <summary>
    /// Warns, then waits 5 unscaled seconds and creates the boss at (-200, -200). The boss is given
    /// the event manager and the level manager's BossDied callback, so bossPrefab must carry a
    /// SpiderBoss.
    /// </summary>
    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("base_level_1_boss_approaching");
        yield return new WaitForSecondsRealtime(5);
        spawnedBossReference = GameObject.Instantiate(bossPrefab, new Vector3(-200, -200), Quaternion.identity);
        spawnedBossReference.GetComponent<SpiderBoss>().Init(eventManager, masterLevelManager.BossDied);
    }
}
