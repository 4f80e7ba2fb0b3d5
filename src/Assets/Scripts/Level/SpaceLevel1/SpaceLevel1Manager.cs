/*
 * Runs the first space level: an optional intro cutscene, then the enemy wave schedule and the
 * boss. Awake and Start set up the camera, the player ships and the allies, and may start the
 * ZoomMoveForward coroutine. That coroutine, or the Update skip input, ends in DoneIntro, which
 * snaps everything to its post-intro state and hands control to the players. After that, Update
 * scrolls the background as waves run out and pulls down two timers: major spawns (transports, the
 * ally rescue, barricades, meteor fields, then the boss) and minor rows of small enemies. Spawning
 * pauses while dialogs, the intro or a scheduled conversation are active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceLevel1Manager : GenericLevelManager
{
    private Rewired.Player p1Controls;

    public LargeLevelParallaxHolder parallaxHolder;
    public Transform targetBossPos;
    /// <summary>
    /// Background x position the intro ends at; Update then scrolls it toward fullyAdvancedPos as
    /// waves are used up.
    /// </summary>
    Vector3 bgPosAfterIntro;
    Vector3 fullyAdvancedPos;

    bool musicScheduled;

    /// <summary>
    /// Seconds between meteor rolls. Each roll that passes the midpoint check has a 2 in 3 chance
    /// to spawn a meteor.
    /// </summary>
    const float METEOR_DELAY = 1.5f;
    float lastMeteorSpawn;

    /// <summary>
    /// Horizontal gap between successive barricade columns in SpawnBarricades.
    /// </summary>
    const int BASE_BARRICADE_DISTANCE = 256;
    const int BASE_BARRICADE_DISTANCE_H = 256;

    /// <summary>
    /// Speed passed to each barricade's straight movement; the intro also reuses the horizontal
    /// constant to accelerate the space station.
    /// </summary>
    const float BASE_BARRICADE_SPEED_V = 280f;
    const float BASE_BARRICADE_SPEED_H = 100f;

    const float FINAL_OFFSET = 1280f;

    const float ACTION_CAMERA_SIZE = 30;

    float normalCameraSize;

    /// <summary>
    /// Per-player-ship start and end positions for the intro glide, sized in PrepareCamera and
    /// filled in ArrangePlayerUnits.
    /// </summary>
    Vector3[] initialPositions, finalPositions;
    Vector3 initialPScale, finalPScale;
    public GameObject speedLines;

    public GameObject[] decorativeGuardships;

    public Transform spaceStation;

    public GameObject mainSpaceBackground, secondarySpaceBackground;

    /// <summary>
    /// Camera anchors: initial is the gameplay position, middle is centred on the space station,
    /// fleet is centred on targetBossPos.
    /// </summary>
    Vector3 fleetCameraPos, initialCameraPos, middleCameraPos;

    bool showingIntro;
    /// <summary>
    /// Handle of the intro coroutine, kept so DoneIntro can stop it when the player skips.
    /// </summary>
    Coroutine activeCoroutine;

    public GameObject barricadePrefab;

    public AudioClip shake1, shake2, shake3, enginesStart;

    const float INTRO_TIME = 4f;

    private void Awake()
    {
        // A cloud is placed at the origin before anything else, so the first frame already has
        // scenery.
        var s = parallaxHolder.SpawnCloud(true);
        s.transform.position = new Vector3(0, 0);

        p1Controls = Rewired.ReInput.players.GetPlayer(0);

        // Init is called here so that Start, which runs later, can use the managers it sets up.
        Init();
    }

    protected void Start()
    {
        activeParallax.gameObject.SetActive(true);

        // PrepareCamera must come first because it allocates the position arrays that
        // ArrangePlayerUnits fills.
        PrepareCamera();
        ArrangePlayerUnits();

        MusicHandler.currentHandler.musicSource.Stop();

        speedLines.SetActive(false);


        // The coroutine runs synchronously up to its first wait, so bgPosAfterIntro is assigned
        // below well before the coroutine reads it.
        if (Session.getInstance().showIntro)
        {
            activeCoroutine = StartCoroutine(ZoomMoveForward());
        }

        bgPosAfterIntro = new Vector3(-340, 0);
        fullyAdvancedPos = new Vector3(-640, 0);

        // Starts the major timer half a second short of its delay, so the first major spawn comes
        // about 0.5 s after play begins.
        lastMajorSpawn = getMajorSpawnDelay() - 1 / 2f;

        // With no intro, the post-intro state is applied at once. This must follow the
        // bgPosAfterIntro assignment, which DoneIntro uses.
        if (!Session.getInstance().showIntro)
            DoneIntro();
    }

    public void Update()
    {
        if (showingIntro)
        {
            // Pause or player one's fire button skips the cutscene. DoneIntro clears showingIntro,
            // so this can fire only once.
            if (Input.GetButtonDown("Pause") || p1Controls.GetButtonDown(PlayerInputAxes.GetFireButtonName(0)))
            {
                DoneIntro();
            }
        }

        if (!showingIntro)
        {
            // Target x moves from bgPosAfterIntro toward fullyAdvancedPos as waves are used. With
            // levelWaveAmount 9 and wavesLeft 9, the factor is 1 - 9/10 = 0.1 and the target is
            // -340 + (-300 * 0.1) = -370. At wavesLeft 0 the target is -640. The background drifts
            // left 2 units per second until it passes the target.
            if (mainSpaceBackground.transform.position.x > (bgPosAfterIntro.x + ((fullyAdvancedPos.x - bgPosAfterIntro.x) * (1 - (wavesLeft / (levelWaveAmount + 1f))))))
            {
                mainSpaceBackground.transform.Translate(-Time.deltaTime * 2, 0, 0);
                secondarySpaceBackground.transform.Translate(-Time.deltaTime * 2, 0, 0);
            }
        }

        // Everything below is spawning, so dialogs and the intro freeze both timers.
        if (masterLevelManager.showingDialogs || showingIntro || eventManager.conversationScheduled()) return;

        // Major and meteor timers keep running until the waves are exhausted and the boss has
        // appeared.
        if (wavesLeft > 0 || !bossSpawned)
        {
            lastMeteorSpawn += Time.deltaTime;
            lastMajorSpawn += Time.deltaTime;

            if (lastMajorSpawn > getMajorSpawnDelay())
            {
                lastMajorSpawn = 0;
                // Subtracting a second from the minor timer delays the next minor row, so it is
                // less likely to land on top of a major spawn.
                lastMinorSpawn--;
                if (wavesLeft > 0)
                    wavesLeft--;

                // Two waves in, a transport appears, but only if OWL_BRUTE is unlocked at least at
                // the basic level and is in the team.
                if (wavesLeft == levelWaveAmount - 2 && session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC && session.isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
                {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                }
                else if (wavesLeft == levelWaveAmount / 2)
                {
                    parallaxHolder.largePrefabsEnabled = false;
                    parallaxHolder.cloudsEnabled = false;

                    if (!Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.ALLIGATOR_PRIEST))
                    {
                        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]
                        {
                            new ConversationManager.ConversationLine("robo_name", "robo_joy", "ally_detected"),
                        }, true), false);

                        // The custom death callback drops an ally pickup where the transport died
                        // and sends it to the player through MoveBonuses.
                        masterLevelManager.SpawnTransport(delegate(GameObject transport)
                        {
                            GameObject[] pickups = new GameObject[]
                            {
                               masterLevelManager.bonusHandler.CreateAllyPickup(0, transport.transform.position.x, transport.transform.position.y, delegate
                               {
                                   // Picking it up unlocks the priest at the basic level. The
                                   // rescue dialogue is queued unless plot conversations are
                                   // skipped in settings.
                                   Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                                   if (!Session.getInstance().settings.skipPlotConversations)
                                       eventManager.ScheduleConversation(new ConversationManager.Converastion(
    new ConversationManager.ConversationLine[]
    {
                                           new ConversationManager.ConversationLine("priest_name", "priest_normal", "simon_rescued_1"),
                                           new ConversationManager.ConversationLine("priest_name", "priest_joy", "simon_rescued_2"),
    }, true
                                       ));
                                   return true;
                               })
                            };
                            StartCoroutine(masterLevelManager.MoveBonuses(pickups));
                        }, true);
                    }
                    else
                    {
                        masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback, false);
                        eventManager.SchedulePlotConversation(masterLevelManager);
                    }
                }
                else if (canSpawnStrongEnemies())
                {
                    // A meteor field can only replace barricades after the midpoint, and then with
                    // a 50% chance.
                    if (wavesLeft < levelWaveAmount / 2 && Random.Range(0, 2) > 0)
                    {
                        masterLevelManager.SpawnMeteorField();
                    }
                    else
                    {
                        SpawnBarricades();
                    }
                }
                else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies())
                {
                    bossSpawned = true;
                    masterLevelManager.bigUnits++;
                    StartCoroutine(InitBossSpawn());
                }
            }

            if (lastMeteorSpawn > METEOR_DELAY)
            {
                // No meteors on the two waves around the midpoint. For example, with
                // levelWaveAmount 10 the skipped values are wavesLeft 4 and 5. The timer is not
                // reset while skipped, so a roll happens on the first frame after the window.
                if (wavesLeft < levelWaveAmount / 2 - 1 || wavesLeft >= levelWaveAmount / 2 + 1)
                {
                    lastMeteorSpawn = 0;
                    if (Random.Range(0, 3) != 0)
                    {
                        // Meteors enter at x 382 at a random height between -170 and 170.
                        masterLevelManager.SpawnMeteor(382f, Random.Range(-170f, 170f));
                    }
                }
            }
        }

        if (!bossSpawned)
        {
            lastMinorSpawn += Time.deltaTime;
            // A minor spawn fires when its timer runs out, or at once when small units have fallen
            // to the limit or below. This keeps the screen populated until the boss appears.
            if (lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit())
            {
                TriggerMinorSpawn();
                lastMinorSpawn = 0;
            }
        }
    }

    void SpawnGreaterRow(bool upper)
    {
        switch (Random.Range(0, 1))
        {
            case 0:
                // Sin fighters in lane 0 (upper) or 1 (lower). Integer Random.Range excludes its
                // maximum, so the count is 4 or 5, with 4 more on INSANE.
                masterLevelManager.SpawnSinFighters(1, Random.Range(4, 6) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), Random.Range(100, 175), upper ? 0 : 1);
                break;
            case 1:
                break;
        }
    }

    void SpawnMinorRowSides(bool upper)
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                // Options for the upper or lower edge: a moving gun platform, turning fighters at
                // height ±113.33, or 3 to 6 path followers (3 more on INSANE) mixing shooting and
                // non-shooting fighters.
                masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 0 : 1, upper ? 0 : 1);
                break;
            case 1:
                masterLevelManager.SpawnTurningFighters(false, upper ? 113 + 1 / 3f : -113 - 1 / 3f);
                break;
            case 2:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab }, Random.Range(3, 7) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 3 : 0), Random.Range(120, 150), upper ? 0 : 1, upper ? 0 : 1);
                break;
        }
    }

    void SpawnMinorRowCenter()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                // The centre row is either 3 to 4 sin fighters (+5 on INSANE) or a fighter wave of
                // 5 to 9, doubled on INSANE.
                masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), UnityEngine.Random.Range(100, 175), 0);
                break;
            case 1:
                masterLevelManager.SpawnFighterWave(Random.Range(5, 10) * (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 1));
                break;
        }
    }

    void SpawnThreeRows()
    {
        // The upper, centre and lower rows spawn together as one minor wave.
        SpawnMinorRowSides(true);
        SpawnMinorRowCenter();
        SpawnMinorRowSides(false);
    }

    void SpawnTwoRows()
    {
        // One time in three, a single dense centre sin-fighter group of 6 to 7 (+4 on INSANE)
        // replaces the two outer rows.
        if (Random.Range(0, 3) == 0)
        {
            masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(6, 8) + (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(100, 175), 0);
        }
        else
        {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }

    }

    void SpawnAds()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                // Extra hazard added to a minor wave: four mines, razor ships or two fighter
                // lines, or a column of blocking ships.
                masterLevelManager.SpawnMines(4);
                break;
            case 1:
                if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
                {
                    masterLevelManager.SpawnRazorShips(Random.Range(1, 3));
                }
                else
                {
                    // mul of 0 to 2 shifts both fighter lines by 15 each. This gives 30/210,
                    // 45/225 or 60/240, always 180 apart.
                    var mul = Random.Range(0, 3);
                    masterLevelManager.SpawnFigherLine(30 + (mul * 15), 150, 4);
                    masterLevelManager.SpawnFigherLine(210 + (mul * 15), 150, 4);
                }
                break;
            case 2:
                {
                    // Three blocking ships. The first coordinate steps -175, 0, 175, and the
                    // second steps away from ±230 by 40 each: 230, 270, 310 or -230, -270, -310.
                    // Ships on the positive side are rotated 180 degrees.
                    var mul = Random.Range(0, 2) == 0 ? 230 : -230;
                    var mul2 = mul < 0 ? -40 : 40;
                    for (int i = 0; i < 3; i++)
                    {
                        masterLevelManager.SpawnStraightMovingShip(
                            masterLevelManager.blockingShipPrefab,
                            -175 + 175 * i,
                            mul + (mul2 * i),
                            80f,
                            mul < 0 ? Quaternion.Euler(0f, 0f, 0f) : Quaternion.Euler(0f, 0f, 180f));
                    }
                }
                break;
        }
    }

    void TriggerMinorSpawn()
    {
        // Two thirds of minor spawns are three rows and one third are two rows. Half of them also
        // get an extra hazard from SpawnAds.
        if (Random.Range(0, 3) > 0)
        {
            SpawnThreeRows();
        }
        else
        {
            SpawnTwoRows();
        }

        if (Random.Range(0, 2) > 0)
        {
            SpawnAds();
        }
    }

    void SpawnBarricades()
    {
        // Spawns 3 to 5 columns, starting at x 606 and spaced 256 apart. Each column holds three
        // barricades moving left at 280.
        var amt = Random.Range(3, 6);
        for (int i = 0; i < amt; i++)
        {
            // Column heights: the top is at pos, the next is dist + 128 lower, and the third
            // another dist + 128 lower. With pos 200 and dist 100, the barricades sit at 200, -28
            // and -256, leaving two gaps of dist.
            float pos = Random.Range(42.5f, 297.5f);
            var dist = Random.Range(40, 180);
            var obj = IxnenexPoolManager.Create(barricadePrefab, new Vector3(606f + BASE_BARRICADE_DISTANCE * i, pos), Quaternion.identity);
            obj.GetComponent<StraightEnemyMovement>().Init(-1, 0, BASE_BARRICADE_SPEED_V, 0);
            MasterLevelManager.InitSpawnedEnemy(obj);
            obj = IxnenexPoolManager.Create(barricadePrefab, new Vector3(606f + BASE_BARRICADE_DISTANCE * i, pos - dist - 128), Quaternion.identity);
            obj.GetComponent<StraightEnemyMovement>().Init(-1, 0, BASE_BARRICADE_SPEED_V, 0);
            MasterLevelManager.InitSpawnedEnemy(obj);
            obj = IxnenexPoolManager.Create(barricadePrefab, new Vector3(606f + BASE_BARRICADE_DISTANCE * i, pos - dist * 2 - 256), Quaternion.identity);
            obj.GetComponent<StraightEnemyMovement>().Init(-1, 0, BASE_BARRICADE_SPEED_V, 0);
            // Only the third barricade in each column has its Damageable initialised here.
            obj.GetComponent<Damageable>().Init();
            MasterLevelManager.InitSpawnedEnemy(obj);
        }
    }

    public IEnumerator InitBossSpawn()
    {
        eventManager.WarnAboutBoss("space_level1_boss_approaching");
        // Realtime wait, so the 5-second warning is not stretched or shortened by the time scale.
        yield return new WaitForSecondsRealtime(5);
        spawnedBossReference = Instantiate(bossPrefab, new Vector3(-200, -300, 0), Quaternion.identity);
        // The boss reports its death through masterLevelManager.BossDied, which ends the level
        // flow.
        spawnedBossReference.GetComponent<TortoiseBoss>().Init(eventManager, masterLevelManager.BossDied);
    }

    void PrepareCamera()
    {
        // The starting camera position is saved first, because DoneIntro and the intro's last pan
        // return to it.
        initialCameraPos = EffectDirector.activeDirector.camera.transform.position;
        fleetCameraPos = new Vector3(targetBossPos.position.x, targetBossPos.position.y, EffectDirector.activeDirector.camera.transform.position.z);
        normalCameraSize = eventManager.gameCamera.orthographicSize;

        initialPositions = new Vector3[masterLevelManager.playerShips.Length];
        finalPositions = new Vector3[masterLevelManager.playerShips.Length];

        // The camera origin moves to the space station, and its resulting position becomes the
        // middle anchor for later pans.
        EffectDirector.activeDirector.camera.ChangeOriginalPosition(new Vector3(spaceStation.transform.position.x, spaceStation.transform.position.y, EffectDirector.activeDirector.camera.transform.position.z));
        middleCameraPos = EffectDirector.activeDirector.camera.transform.position;

        EffectDirector.activeDirector.camera.GetComponent<Camera>().backgroundColor = bgColor;
    }

    void ArrangePlayerUnits()
    {
        // Ships and allies begin at one eighth of the station's scale, to look distant, and grow
        // to full size during the intro.
        initialPScale = spaceStation.transform.localScale / 8f;
        finalPScale = Vector3.one;
        for (int i = 0; i < masterLevelManager.playerShips.Length; i++)
        {
            // Control is disabled until DoneIntro calls EnableControl.
            masterLevelManager.playerShips[i].GetComponent<ShipControls>().canControl = false;
        }

        for (int i = 0; i < masterLevelManager.playerShips.Length; i++)
        {
            // The ships' current positions are stored as the intro's destinations before any
            // repositioning.
            finalPositions[i] = masterLevelManager.playerShips[i].transform.position;
        }
        for (int k = 0; k < masterLevelManager.allies.Length; k++)
        {
            // Ally slots are read until the first null one; later slots are ignored.
            if (masterLevelManager.allies[k] == null)
                break;
            for (var i = 0; i < masterLevelManager.allies[k].Count; i++)
            {
                // Allies are lined up at the station's x, keeping their own height.
                masterLevelManager.allies[k][i].transform.position = new Vector3(spaceStation.transform.position.x, masterLevelManager.allies[k][i].transform.position.y, 0);
                masterLevelManager.allies[k][i].transform.localScale = initialPScale;
            }
        }
        for (int i = 0; i < masterLevelManager.playerShips.Length; i++)
        {
            initialPositions[i] = masterLevelManager.playerShips[i].transform.position;
            masterLevelManager.playerShips[i].transform.localScale = initialPScale;
        }

        for (int i = 0; i < decorativeGuardships.Length; i++)
        {
            foreach (var guardship in decorativeGuardships)
            {
                // Guardship shot controllers are stopped so they don't fire until the intro
                // re-enables them.
                foreach (var shot in guardship.GetComponentsInChildren<UbhShotCtrl>())
                {
                    shot.StopAllCoroutines();
                    shot.enabled = false;
                }
            }
        }
    }

    public IEnumerator ZoomMoveForward()
    {
        showingIntro = true;

        float t = 0;
        MusicHandler.currentHandler.PlayAudio(shake1);

        // Timeline: shake, 1.2 s wait, then a one-second zoom and pan to the fleet.
        EffectDirector.activeDirector.camera.Shake(8f, 1);

        yield return new WaitForSeconds(1.2f);

        MusicHandler.currentHandler.PlayAudio(shake2);

        EffectDirector.activeDirector.camera.Shake(12f, 1);

        while (t < 1f)
        {
            t += Time.deltaTime;

            // Lerp clamps its factor, so the final frame lands exactly on ACTION_CAMERA_SIZE even
            // if t passes 1.
            eventManager.gameCamera.orthographicSize = Mathf.Lerp(normalCameraSize, ACTION_CAMERA_SIZE, t / 1f);
            EffectDirector.activeDirector.camera.ChangeOriginalPosition(Vector3.Lerp(middleCameraPos, fleetCameraPos, Mathf.SmoothStep(0, 1f, t / 1f)));

            yield return null;
        }

        t = 0;

        while (t < 0.5f)
        {
            t += Time.deltaTime;

            yield return null;
        }

        // Enemy captain lines play between shakes, each followed by a fixed pause of 1.5 s and
        // then 1.3 + 0.5 s.
        eventManager.StartConversation(new ConversationManager.Converastion(
            new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_oxelg_what"),
               }, false
           ), false);
        EffectDirector.activeDirector.camera.Shake(8f, 1.5f);
        MusicHandler.currentHandler.PlayAudio(shake3);

        yield return new WaitForSeconds(1.5f);

        eventManager.StartConversation(new ConversationManager.Converastion(
               new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_oxelg_start")
               }, false
           ), false);

        yield return new WaitForSeconds(1.3f);

        t = 0;

        while (t < 0.5f)
        {
            t += Time.deltaTime;

            yield return null;
        }

        MusicHandler.currentHandler.PlayAudio(shake1);
        EffectDirector.activeDirector.camera.Shake(8f, 1.5f);

        yield return new WaitForSeconds(1.8f);

        MusicHandler.currentHandler.PlayAudio(enginesStart);

        eventManager.PlayAlarm();
        // Marks that the intro already started a soundtrack, so DoneIntro does not start another
        // one.
        musicScheduled = true;
        MusicHolder.instance.PlayRandomSoundtrack(8);

        eventManager.StartConversation(new ConversationManager.Converastion(
            new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("oxelg_captain", "boss1", "space_level_oxelg_openfire"),
               }, false
           ), false);

        for (int i = 0; i < decorativeGuardships.Length; i++)
        {
            foreach (var guardship in decorativeGuardships)
            {
                foreach (var shot in guardship.GetComponentsInChildren<UbhShotCtrl>())
                {
                    shot.enabled = true;
                }
            }
        }

        // Background scale and position are captured here as start values for the departure lerps
        // below.
        Vector3 initialBgScale = mainSpaceBackground.transform.localScale, initialBgPos = mainSpaceBackground.transform.position;

        t = 0;

        // Half-second pan back from the fleet to the station view.
        while (t < 0.5f)
        {
            t += Time.deltaTime;
            EffectDirector.activeDirector.camera.ChangeOriginalPosition(Vector3.Lerp(fleetCameraPos, middleCameraPos, Mathf.SmoothStep(0, 1f, t / 0.5f)));

            yield return null;
        }

        t = 0;
        // Four-second departure. easedProgress is 2p - p², an ease-out: at p 0.5 it is already
        // 0.75.
        while (t < 4f)
        {
            t += Time.deltaTime;

            float progress = t / 4f;
            float easedProgress = ((-progress) * (progress - 2));
            // Station speed grows with t (100 * t per second), so it accelerates away, covering
            // about 100 * 4² / 2 = 800 units over the four seconds.
            spaceStation.position -= new Vector3(BASE_BARRICADE_SPEED_H * t * Time.deltaTime, 0);

            for (int i = 0; i < masterLevelManager.playerShips.Length; i++)
            {
                masterLevelManager.playerShips[i].transform.position = Vector3.Lerp(initialPositions[i], finalPositions[i], easedProgress);
                mainSpaceBackground.transform.localScale = Vector3.Lerp(initialBgScale, Vector3.one, t / 4f);
                mainSpaceBackground.transform.position = Vector3.Lerp(initialBgPos, bgPosAfterIntro, t / 4f);
                eventManager.gameCamera.orthographicSize = Mathf.SmoothStep(ACTION_CAMERA_SIZE, normalCameraSize, t / 4f);
            }

            for (int k = 0; k < masterLevelManager.allies.Length; k++)
            {
                if (masterLevelManager.allies[k] == null)
                    break;
                for (var i = 0; i < masterLevelManager.allies[k].Count; i++)
                {
                    masterLevelManager.allies[k][i].transform.localScale = Vector3.Lerp(initialPScale, finalPScale, easedProgress);
                }
            }
            EffectDirector.activeDirector.camera.ChangeOriginalPosition(Vector3.Lerp(middleCameraPos, initialCameraPos, Mathf.SmoothStep(0, 1f, t / 4f)));

            // Speed lines switch on halfway through the departure.
            if (!speedLines.activeInHierarchy && t > 2)
            {
                speedLines.SetActive(true);
            }

            yield return null;
        }

        DoneIntro();
    }

    void DoneIntro()
    {
        // Starts a soundtrack unless the intro already scheduled one that is still playing.
        if (!MusicHandler.currentHandler.musicSource.isPlaying || !musicScheduled)
            MusicHolder.instance.PlayRandomSoundtrack(4);

        showingIntro = false;
        Session.getInstance().showIntro = false;
        // When skipped mid-intro, the coroutine is stopped and its open dialogs hidden before the
        // final values are applied.
        if (activeCoroutine != null)
        {
            eventManager.hideDialogs();
            StopCoroutine(activeCoroutine);
        }
        // Each intro-driven value is set to its end state, so skipping and finishing leave the
        // same result.
        EffectDirector.activeDirector.camera.ChangeOriginalPosition(initialCameraPos);
        speedLines.SetActive(true);
        eventManager.gameCamera.orthographicSize = normalCameraSize;
        mainSpaceBackground.transform.localScale = Vector3.one;
        mainSpaceBackground.transform.position = bgPosAfterIntro;

        for (int i = 0; i < masterLevelManager.playerShips.Length; i++)
        {
            masterLevelManager.playerShips[i].transform.position = finalPositions[i];
            masterLevelManager.playerShips[i].GetComponent<ShipControls>().EnableControl();
        }

        for(int k = 0; k < masterLevelManager.allies.Length; k++)
        {
            if (masterLevelManager.allies[k] == null)
                break;
            for (var i = 0; i < masterLevelManager.allies[k].Count; i++)
            {
                masterLevelManager.allies[k][i].transform.localScale = Vector3.one;
                // The first member of each ally group keeps its place. The others are offset from
                // it by the MIDDLE_POSITION offsets, with entry i - 1 for member i.
                if (i > 0)
                    masterLevelManager.allies[k][i].transform.position = masterLevelManager.allies[k][0].transform.position + masterLevelManager.allyPositions[ShipControls.RepositionStage.MIDDLE_POSITION][i - 1];
            }
        }

        for (int i = 0; i < decorativeGuardships.Length; i++)
        {
            // The guardships only exist for the cutscene, so they are removed once it ends.
            Destroy(decorativeGuardships[i].gameObject);
        }

        // The objective line depends on whether any ally is unlocked: a normal objective if so, a
        // sad rescue prompt if not.
        if (!Session.getInstance().settings.skipPlotConversations)
            eventManager.StartConversation(new ConversationManager.Converastion(
               new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", session.getUnlockedAllyAmount() > 0 ? "robo_normal" : "robo_sad", session.getUnlockedAllyAmount() > 0 ? "space_level_1_objective" : "objective_rescue_someone")
               }, false
           ), false);
    }
}
