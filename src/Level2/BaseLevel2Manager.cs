/*
 * Runs the final level. After an opening conversation it counts the wave budget down through major
 * spawns (transports, shooting barricades, then the boss), and on separate timers drops
 * minefields, missile salvos and minor formations until the boss is triggered. The boss death
 * callback places one or two ending pickups; the first one taken removes player control, changes
 * the music and plays a conversation whose end callback starts RamRoutine or MoveRoutine. Both
 * routines script the player ships' movement, slow time and finally freeze it to show the
 * completion menu. All spawning is delegated to masterLevelManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseLevel2Manager: GenericLevelManager {

    /// <summary>
    /// Seconds between minefields; lastMineSpawn and lastMissileSpawn count down from these, while
    /// the inherited minor and major timers count up.
    /// </summary>
    private const float MINEFIELD_TIME = 16f;
    private const float MISSILE_TIME = 12f;
    public AudioClip rocketsInbound, badEndingTune, rammingCharge;
    public GameCompleteMenu gameCompleteMenu;
    /// <summary>
    /// Set by the first ending pickup taken, so later pickups are refused and only one ending
    /// sequence ever starts.
    /// </summary>
    private bool resultPicked;
    /// <summary>
    /// Length of the ending charge; each routine spends RAM_TIME/2 lining up, RAM_TIME/2 waiting
    /// and RAM_TIME charging, all in scaled time.
    /// </summary>
    public float RAM_TIME = 2f;
    private float lastMineSpawn, lastMissileSpawn;

    /// <summary>
    /// Hides GenericLevelManager.Start; calling base.Start keeps the background colour and parallax
    /// setup.
    /// </summary>
    new void Start() {
        base.Start();

        this.eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "base_level_2_objective", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("oxelg_king", "boss8", "base_level_2_boss_approaching", DialogBox.ActiveBgType.None)
        }, false, null, true), false);
        MusicHolder.instance.PlayMusic(MusicHolder.instance.finalBattleTheme, 4f);
    }

    void Awake() {
        Init();
        // Starting the minor timer at minorSpawnDelay brings the first minor formation earlier
        // than a full getMinorSpawnDelay interval whenever that delay is scaled up.
        this.lastMinorSpawn = minorSpawnDelay;
    }

    public void Update() {
        // Every timer below pauses while dialogs are showing or a conversation is pending.
        if (this.masterLevelManager.showingDialogs || this.eventManager.conversationScheduled()) return;

        // Major spawns only advance while no big unit is alive; the boss branch raises bigUnits,
        // which keeps this block idle while it stays raised.
        if (this.wavesLeft >= 0 && this.masterLevelManager.bigUnits == 0) {


            this.lastMajorSpawn += Time.deltaTime;
            // Each major tick also pulls the minor timer back by one second.
            if (this.lastMajorSpawn > this.majorSpawnDelay) {
                this.lastMajorSpawn = 0f;
                this.lastMinorSpawn--;

                // Wave steps are checked in order; e.g. with levelWaveAmount 10, a transport comes
                // at wavesLeft 8 (only with OWL_BRUTE) and at 5 (with a plot conversation), and
                // other ticks spawn barricades while canSpawnStrongEnemies holds. Transport ticks
                // use up a wave without checking canSpawnStrongEnemies.
                if (wavesLeft == levelWaveAmount - 2 && Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.KNOW_ALL
                &&
                  Session.getInstance().isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE)) {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);

                    this.wavesLeft--;
                } else if (wavesLeft == levelWaveAmount / 2) {
                    masterLevelManager.SpawnTransport(masterLevelManager.DefaultTransportDeathCallback);
                    eventManager.SchedulePlotConversation(masterLevelManager);
                    this.wavesLeft--;
                } else {

                    if (canSpawnStrongEnemies()) {
                        Debug.Log("Spawned strong ship, waves left: " + this.wavesLeft);
                        this.wavesLeft--;
                        masterLevelManager.SpawnShootingBarricades(3);
                    } else if (wavesLeft == 0 && !bossSpawned && masterLevelManager.canSpawnStrongEnemies()) {
                        this.bossSpawned = true;
                        masterLevelManager.bigUnits++;
                        StartCoroutine(InitBossSpawn());
                    }


                }

            }
        }
        // lastMineSpawn starts at 0, so the first minefield comes on the first unpaused frame
        // while more than one wave remains, then every 16 seconds; missiles follow the same
        // pattern every 12 seconds while any wave remains.
        if (!bossSpawned) {
            this.lastMineSpawn -= Time.deltaTime;
            if (this.lastMineSpawn <= 0f && wavesLeft > 1) {
                this.lastMineSpawn = MINEFIELD_TIME;
                masterLevelManager.SpawnMineField(true);
            }
            this.lastMissileSpawn -= Time.deltaTime;
            if (this.lastMissileSpawn <= 0f && wavesLeft > 0) {
                this.lastMissileSpawn = MISSILE_TIME;
                SpawnMissiles(6);
            }



            if (masterLevelManager.bigUnits > 0) {
                // While a big unit is alive the minor timer runs at a third of its speed.
                this.lastMinorSpawn += Time.deltaTime * 0.33f;
            } else {
                this.lastMinorSpawn += Time.deltaTime;
            }
            // Either condition triggers a formation: the timer passing getMinorSpawnDelay, or the
            // small-unit count being at or under the difficulty limit (8 INSANE, 4 NORMAL, 1
            // otherwise), which spawns regardless of the timer.
            if (this.lastMinorSpawn > getMinorSpawnDelay() || masterLevelManager.smallUnits <= getSmallUnitAmountLimit()) {
                TriggerMinorSpawn();
                this.lastMinorSpawn = 0f;
            }
        }


    }

    void SpawnAds() {

    }

    /// <summary>
    /// With a big unit alive only escorts spawn; otherwise Random.Range(0, 3) gives 0, 1 or 2, so
    /// three rows come two times in three and two rows one time in three.
    /// </summary>
    void TriggerMinorSpawn() {
        if (masterLevelManager.bigUnits > 0) {
            SpawnMinibossAds();
        } else {

            if (UnityEngine.Random.Range(0, 3) > 0) {
                SpawnThreeRows();
            } else {
                SpawnTwoRows();
                if (UnityEngine.Random.Range(0, 3) > 0) {
                    this.SpawnAds();
                }
            }

        }
    }

    /// <summary>
    /// Picks one of three escort patterns with equal chance; the path-follower second argument is 1
    /// to 3, plus 4 on INSANE.
    /// </summary>
    public void SpawnMinibossAds() {
        Debug.Log("Spawning miniboss ads!");
        switch (UnityEngine.Random.Range(0, 3)) {
            case 0:
                masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerNonShootingFighterPrefab },
                UnityEngine.Random.Range(1, 4) + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 3, 0);
                break;
            case 1:
                masterLevelManager.SpawnTargetingEnemy(4, 60f, false);
                break;
            case 2:
                masterLevelManager.SpawnTurningFighters(false);
                break;
            default:
                break;
        }
    }

    void SpawnGreaterRow(bool upper) {
        switch (UnityEngine.Random.Range(0, 1)) {
            case 0:
                // amount is 4, or 8 on INSANE.
                int amount = 4 + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0);
                masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110f : -110f + amount * 30, true);
                break;
            case 1:
                masterLevelManager.SpawnMovingDoubleGunPlatform(upper ? 2 : 3, upper ? 2 : 3);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// One time in three spawns two staggered columns of stopping fighters; otherwise a targeting
    /// group whose amount is 2, or 4 on INSANE.
    /// </summary>
    void SpawnMinorRowSides(bool upper) {
        int indicator = UnityEngine.Random.Range(0, 3);
        if (indicator == 0) {

            // Columns step 20 toward the centre from the top or bottom edge; the second sits 30
            // further along x and starts 10 inward, e.g. upper gives y 113.3, 93.3, 73.3, 53.3 at
            // x 400 and 103.3, 83.3, 63.3 at x 430, filling the gaps.
            for (int i = 0; i < 4; i++) {
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter,
                400, upper ? 113.333333f - i * 20 : -113.333333f + i * 20

                , 80f, Quaternion.Euler(0, 0, 90));
            }
            for (int i = 0; i < 3; i++) {
                masterLevelManager.SpawnStraightMovingShip(masterLevelManager.stoppingShootingFighter,
                430, upper ? 103.333333f - i * 20 : -103.333333f + i * 20

                , 80f, Quaternion.Euler(0, 0, 90));
            }
        } else {
            int amount = 2 + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 2 : 0);
            masterLevelManager.SpawnTargetingEnemy(amount, upper ? 110f : -110f + amount * 30, true);
        }

    }

    void SpawnMinorRowCenter() {
        // Random.Range(0, 2) gives 0 or 1, so sine and turning fighters are equally likely; the
        // sine second argument is 3 or 4, plus 5 on INSANE.
        switch (UnityEngine.Random.Range(0, 2)) {
            case 0:
                masterLevelManager.SpawnSinFighters(2, UnityEngine.Random.Range(3, 5) + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 5 : 0), UnityEngine.Random.Range(100, 175), 0);
                break;
            case 1:
                masterLevelManager.SpawnTurningFighters(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Upper side, centre and lower side formations are spawned together.
    /// </summary>
    void SpawnThreeRows() {
        this.SpawnMinorRowSides(true);
        this.SpawnMinorRowCenter();
        this.SpawnMinorRowSides(false);
    }

    void SpawnTwoRows() {
        // One time in three, two path-follower groups mixing shooting and non-shooting fighters (6
        // or 7 each, plus 4 on INSANE); otherwise an upper and a lower greater row.
        if (UnityEngine.Random.Range(0, 3) == 0) {
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
            UnityEngine.Random.Range(6, 8) + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 4, 4);
            masterLevelManager.SpawnRandomPathFollower(new GameObject[] { masterLevelManager.waypointFollowerShootingFighterPrefab, masterLevelManager.waypointFollowerNonShootingFighterPrefab },
            UnityEngine.Random.Range(6, 8) + (this.session.difficultyMode == Session.DIFFICULTY_MODE.INSANE ? 4 : 0), UnityEngine.Random.Range(120, 150), 5, 5);
        } else {
            SpawnGreaterRow(true);
            SpawnGreaterRow(false);
        }
    }

    /// <summary>
    /// Started once from Update; WaitForSecondsRealtime keeps the five-second warning independent
    /// of timeScale before the boss is created and handed FinalBossDied as its death callback.
    /// </summary>
    public IEnumerator InitBossSpawn() {
        this.eventManager.WarnAboutBoss("base_level_2_boss_warn");
        yield return new UnityEngine.WaitForSecondsRealtime(5f);
        spawnedBossReference = Instantiate(this.bossPrefab, new Vector3(-200, -200), Quaternion.identity);
        spawnedBossReference.GetComponent<FinalBoss>().Init(this.eventManager, this.FinalBossDied);
    }

    public void FinalBossDied() {
        Debug.Log("Final Boss Died...");
        // Counts allies whose status is exactly KNOW_ALL; more than three unlocks the choice
        // between two endings.
        int actualCount = 0;
        for (int i = 0; i < Session.getInstance().allyUnlockStatus.Length; i++) {
            if (Session.getInstance().allyUnlockStatus[i] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL) {
                actualCount++;
            }
        }
        this.masterLevelManager.resetPickupStatus();
        // With four or more, survival sits 85 above centre and destruction 85 below; otherwise
        // destruction alone is placed at centre.
        if (actualCount > 3) {
            this.masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_survival", 0f, 85f, PickedSurvival);
            this.masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_destruction", 0f, -85f, PickedCharge);
        } else {
            this.masterLevelManager.bonusHandler.CreateGameEndingPrefab("game_ending_destruction", 0f, 0f, PickedCharge);
        }
    }

    /// <summary>
    /// Destruction ending: fades out, starts badEndingTune, fades in, then plays the conversation
    /// whose end callback is RamEnemy.
    /// </summary>
    IEnumerator PlayerDeathCoroutine() {
        yield return StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f));
        Debug.Log("Starting music");
        MusicHandler.currentHandler.PlayMusic(this.badEndingTune, 1f, false);
        yield return StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 1f));
        Debug.Log("Faded in");
        this.masterLevelManager.eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "ending_destruction_1", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("robo_name", "robo_sad", "ending_destruction_2", DialogBox.ActiveBgType.None)
        }, false, this.RamEnemy, false), false);
    }

    IEnumerator RamRoutine() {
        // Ships that are null or dead keep the zero default position and are skipped in every
        // loop.
        Vector3[] initialPos = new Vector3[this.masterLevelManager.session.currentPlayerAmount];
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                initialPos[i] = this.masterLevelManager.playerShips[i].transform.position;
            }
        }
        float t = 0f;
        // Phase one eases each living ship to x -175 at its own height; actualT = (2t/RAM_TIME)^2
        // is a quadratic ease-in, e.g. RAM_TIME 2 at t 0.5 gives 0.25. Vector3.Lerp clamps the
        // value above 1 from the last frame.
        while (t < RAM_TIME / 2f) {
            t += Time.deltaTime;
            for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
                float actualT = t * 2 / RAM_TIME;
                actualT *= actualT;
                if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                    this.masterLevelManager.playerShips[i].transform.position = Vector3.Lerp(initialPos[i],

                    new Vector3(-175, initialPos[i].y), actualT);
                }
            }
            yield return null;
        }
        // Positions are read again so the charge starts from where phase one ended.
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                initialPos[i] = this.masterLevelManager.playerShips[i].transform.position;
            }
        }
        MusicHandler.currentHandler.PlayAudio(this.rammingCharge, 1f, 1f, 1f, true);
        yield return new WaitForSeconds(RAM_TIME / 2f);
        t = 0f;
        // Charge toward the boss with quadratic ease over RAM_TIME while SmoothStep lowers
        // timeScale from 1 to 0.1; the shrinking deltaTime makes this phase last longer in real
        // time than RAM_TIME.
        while (t < RAM_TIME) {
            t += Time.deltaTime;
            for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
                float actualT = t / RAM_TIME;
                actualT *= actualT;
                if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                    this.masterLevelManager.playerShips[i].transform.position = Vector3.Lerp(initialPos[i],

                    this.masterLevelManager.activeLevel.spawnedBossReference.transform.position, actualT);
                }
            }
            Time.timeScale = Mathf.SmoothStep(1f, .1f, t / RAM_TIME);
            yield return null;
        }

        // Ten explosions at random integer offsets from -75 to 74 around the boss, each scaled 1.5
        // to 3.
        for (int i = 0; i < 10; i++) {
            GameObject tempPart = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, new Vector2(this.masterLevelManager.activeLevel.spawnedBossReference.transform.position.x + UnityEngine.Random.Range(-75, 75), this.masterLevelManager.activeLevel.spawnedBossReference.transform.position.y + UnityEngine.Random.Range(-75, 75)), Quaternion.identity);
            tempPart.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.5f, 3f);
        }

        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                // Scaling to zero hides the ships without destroying them.
                this.masterLevelManager.playerShips[i].transform.localScale = Vector3.zero;
            }
        }


        Destroy(this.masterLevelManager.activeLevel.spawnedBossReference);



        // SmoothStep has clamped timeScale to 0.1, so this scaled 0.25 seconds is about 2.5 real
        // seconds before time is frozen and the menu shown.
        yield return new WaitForSeconds(0.25f);

        Time.timeScale = 0f;
        this.gameCompleteMenu.Show(TranslationHandler.Translate("mission_complete_destruction"));

    }

    /// <summary>
    /// Passed as the destruction conversation's end callback.
    /// </summary>
    void RamEnemy() {
        StartCoroutine(RamRoutine());
    }

    void MovePastEnemy() {
        StartCoroutine(MoveRoutine());
    }

    /// <summary>
    /// Makes every ally invulnerable and removes controls from living players; with
    /// disableFollowers, allies after index 0 stop following, which the destruction ending uses.
    /// </summary>
    void StartIntro(bool disableFollowers) {
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            for (int j = 0; j < this.masterLevelManager.allies[i].Count; j++) {
                this.masterLevelManager.allies[i][j].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, String.Empty, -1f, null));
                if (disableFollowers && j > 0) this.masterLevelManager.allies[i][j].GetComponent<FollowerShip>().enabled = false;
            }
        }
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                this.masterLevelManager.playerShips[i].GetComponent<ShipControls>().DisableControls();
            }
        }
    }

    /// <summary>
    /// Same timing and easing as RamRoutine, but the charge runs to (700, 0) past the enemy, with
    /// no explosions or hiding, and shows the survival completion text.
    /// </summary>
    IEnumerator MoveRoutine() {
        Vector3[] initialPos = new Vector3[this.masterLevelManager.session.currentPlayerAmount];
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                initialPos[i] = this.masterLevelManager.playerShips[i].transform.position;
            }
        }
        float t = 0f;
        while (t < RAM_TIME / 2f) {
            t += Time.deltaTime;
            for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
                float actualT = t * 2 / RAM_TIME;
                actualT *= actualT;
                if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                    this.masterLevelManager.playerShips[i].transform.position = Vector3.Lerp(initialPos[i],

                    new Vector3(-175, initialPos[i].y), actualT);
                }
            }
            yield return null;
        }
        for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
            if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                initialPos[i] = this.masterLevelManager.playerShips[i].transform.position;
            }
        }
        MusicHandler.currentHandler.PlayAudio(this.rammingCharge, 1f, 1f, 1f, true);
        yield return new WaitForSeconds(RAM_TIME / 2f);
        t = 0f;
        while (t < RAM_TIME) {
            t += Time.deltaTime;
            for (int i = 0; i < this.masterLevelManager.session.currentPlayerAmount; i++) {
                float actualT = t / RAM_TIME;
                actualT *= actualT;
                if (this.masterLevelManager.playerShips[i] != null && !this.masterLevelManager.playerShips[i].GetComponent<Damageable>().isDead) {
                    this.masterLevelManager.playerShips[i].transform.position = Vector3.Lerp(initialPos[i], new Vector3(700, 0), actualT);
                }
            }
            Time.timeScale = Mathf.SmoothStep(1f, .1f, t / RAM_TIME);
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);

        Time.timeScale = 0f;
        this.gameCompleteMenu.Show(TranslationHandler.Translate("mission_complete_survival"));
    }

    /// <summary>
    /// Ending pickup callbacks: the first call completes the achievement, starts the sequence and
    /// returns true; any later call returns false and does nothing.
    /// </summary>
    public bool PickedCharge(GameObject pickupPrefab, ShipControls pickingPlayerControls) {
        if (!resultPicked) {

            AchievementWrapper.Complete(AchievementWrapper.AType.DEATH_ENDING);

            resultPicked = true;
            this.StartIntro(true);
            StartCoroutine(PlayerDeathCoroutine());
            return true;
        }
        return false;
    }

    public bool PickedSurvival(GameObject pickupPrefab, ShipControls pickingPlayerControls) {
        if (!resultPicked) {

            AchievementWrapper.Complete(AchievementWrapper.AType.HAPPY_ENDING);

            resultPicked = true;
            StartIntro(false);
            StartCoroutine(PlayerLifeCoroutine());
            return true;
        }
        return false;
    }


    /// <summary>
    /// Survival ending: switches to the main menu theme and ends its conversation with
    /// MovePastEnemy.
    /// </summary>
    IEnumerator PlayerLifeCoroutine() {
        yield return StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f));
        Debug.Log("Starting music");
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainMenuTheme, 1f, false);
        yield return StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 1f));
        Debug.Log("Faded in");
        this.masterLevelManager.eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "ending_destruction_1", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("robo_name", "robo_sad", "ending_survival_1", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("robo_name", "robo_joy", "ending_survival_2", DialogBox.ActiveBgType.None)
        }, false, this.MovePastEnemy, false), false);
    }

    public void SpawnMissiles(int amount) {
        MusicHandler.currentHandler.PlayAudio(this.rocketsInbound, 1f, 1f, 1f, true);

        // dist is 700, the span from -350 to 350, split into amount + 2 steps; for 6 missiles the
        // step is 87.5 and x runs from -262.5 to 175. One random draw per salvo puts every missile
        // at y -470 unrotated or at y 470 rotated 180 degrees.
        float dist = Mathf.Abs(-350) + 350;
        float increaseAmt = dist / (amount + 2);
        int random = UnityEngine.Random.Range(0, 2);
        for (int i = 0; i < amount; i++) {
            masterLevelManager.SpawnStraightMovingShip(masterLevelManager.carrierMissilePrefab,
            -350 + increaseAmt * (i + 1), random == 0 ? -470 : 470

            , 150f, random == 0 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180));
        }
    }
}
