/*
 * Runs a tutorial level as a step machine that Update advances at most once per frame, and only
 * while no dialog is showing. Each teaching step spawns content or starts a conversation. Its
 * matching WAIT step then polls the session score or a master level manager flag until the player
 * has done the task, shows a completion line, clears the hint text and moves on. Hints are set in
 * conversation end callbacks and formatted with the button icon name for the current players. From
 * the shooting step on, simulated enemies spawn on a timer, and END clears the tutorial setting
 * and starts the level transition.
 */
using UnityEngine;

public class TutorialLevelmanager : GenericLevelManager {

    /// <summary>
    /// Starts at MOVEMENT, the enum's default value, so no explicit initialisation is needed. Its
    /// declaration order also drives the spawn check at the end of Update.
    /// </summary>
    private TUTORIAL_STEP currentTutorialStep;

    public GameObject coinPrefab;
    public GameObject simulationEnemyPrefab;
    public GameObject levelEndPrefab;

    /// <summary>
    /// On-screen hint for the current task; each WAIT step empties it once its task is done.
    /// </summary>
    public TMPro.TextMeshProUGUI userText;

    private void Start() {
        // Base setup runs first, before the opening conversation starts.
        base.Start();

        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_start_1", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_start_2", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_start_3", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_start_4", DialogBox.ActiveBgType.None)
            }, false, null, false), false);
    }

    private void Awake()
    {
        // Runs in Awake, so Init has finished before Start and the first Update.
        Init();

        EffectDirector.activeDirector.amplifyEffect.enabled = true;
    }

    public void Update() {

        // Returning here also skips the enemy spawn timer, so no time accumulates toward a spawn
        // while a dialog is up.
        if (masterLevelManager.showingDialogs) { return; }

        switch (currentTutorialStep) {
            case TUTORIAL_STEP.MOVEMENT:
                // The step changes right away so the coins are created only once, not every frame.
                instantiateTutorialCoins();
                currentTutorialStep = TUTORIAL_STEP.MOVEMENT_WAIT;
                break;
            case TUTORIAL_STEP.MOVEMENT_WAIT:
                // Requires a score strictly above 8, so a score of exactly 8 does not pass. The
                // step changes only in the conversation's end callback, not here.
                if (session.currentScore > 8) {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                        new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_movement_done", DialogBox.ActiveBgType.None),
                        new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_shooting_start", DialogBox.ActiveBgType.None)
                        }, false, (() => {
                            currentTutorialStep = TUTORIAL_STEP.SHOOTING;
                        }), false), false);

                    userText.text = string.Empty;
                }
                break;
            case TUTORIAL_STEP.SHOOTING:
                // The hint is only shown while the score is below the shooting target, but the
                // step advances to SHOOTING_WAIT either way.
                if (session.currentScore < 24) {
                    userText.text = string.Format(TranslationHandler.Translate("tutorial_explanation_shooting"), GetKeyName(PlayerInputAxes.GetFireButtonName(0)));
                }
                currentTutorialStep = TUTORIAL_STEP.SHOOTING_WAIT;
                // Setting the timer above the delay makes an enemy spawn in this same frame.
                // SHOOTING_WAIT already passes the check after the switch, the timer grows by
                // deltaTime and exceeds minorSpawnDelay, so it resets to 0 and spawns.
                lastMinorSpawn = minorSpawnDelay + 0.1f;
                break;
            case TUTORIAL_STEP.SHOOTING_WAIT:
                // Uses >= 24, unlike the strict > 8 of the movement check.
                if (session.currentScore >= 24) {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                        new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_shooting_done", DialogBox.ActiveBgType.None) }, false, null, false), false);
                    userText.text = string.Empty;
                    currentTutorialStep = TUTORIAL_STEP.FORMATION;
                }
                break;
            case TUTORIAL_STEP.FORMATION:
                // Runs before the conversation, so the callback and FORMATION_WAIT both query
                // changedFormation after the reset.
                masterLevelManager.resetFormationIndicator();

                eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                    new ConversationManager.ConversationLine("ai_name", "simulation_ai", "formation_start_1", DialogBox.ActiveBgType.None),
                    new ConversationManager.ConversationLine("ai_name", "simulation_ai", "formation_start_2", DialogBox.ActiveBgType.None),
                    new ConversationManager.ConversationLine("ai_name", "simulation_ai", "formation_start_3", DialogBox.ActiveBgType.None) },
                    false, (() => {
                        // If the player already changed formation while the dialog was open, no
                        // hint is shown.
                        if (!masterLevelManager.changedFormation()) { userText.text = string.Format(TranslationHandler.Translate("tutorial_explanation_formation_change"), GetKeyName(PlayerInputAxes.GetFormationChangeButton(0))); }
                    }), false), false);

                // Each player with no allies gets one TUTORIAL ally at the first middle-position
                // slot. Players who already have an ally get none.
                for (int i = 0; i < session.currentPlayerAmount; i++) {
                    if (session.players[i].currentAllies.Count < 1) {
                        masterLevelManager.InstantiateAlly(i, AllyDescriptor.AType.TUTORIAL,
                            masterLevelManager.allyPositions[ShipControls.RepositionStage.MIDDLE_POSITION][0],
                            masterLevelManager.playerShips[i].GetComponent<ShipControls>());
                    }
                }
                currentTutorialStep = TUTORIAL_STEP.FORMATION_WAIT;
                break;
            case TUTORIAL_STEP.FORMATION_WAIT:
                // Polled every frame until it reports true, then the special-ability step follows.
                if (masterLevelManager.changedFormation()) {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                        new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_formation_done", DialogBox.ActiveBgType.None)
                        }, false, null, false), false);
                    userText.text = string.Empty;
                    currentTutorialStep = TUTORIAL_STEP.SPECIAL;
                }
                break;
            case TUTORIAL_STEP.SPECIAL:
                // Same pattern as the formation step: reset first, then the conversation whose
                // callback checks usedSpecial.
                masterLevelManager.resetSpecialIndicator();

                eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                    new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_special", DialogBox.ActiveBgType.None) },
                    false, (() => {
                        if (!masterLevelManager.usedSpecial()) { userText.text = string.Format(TranslationHandler.Translate("tutorial_explanation_ability"), GetKeyName(PlayerInputAxes.GetSpecialButtonName(0))); }
                    }), false), false);
                currentTutorialStep = TUTORIAL_STEP.SPECIAL_WAIT;
                break;
            case TUTORIAL_STEP.SPECIAL_WAIT:
                if (masterLevelManager.usedSpecial()) {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                        new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_special_done", DialogBox.ActiveBgType.None)
                        }, false, null, false), false);
                    userText.text = string.Empty;
                    currentTutorialStep = TUTORIAL_STEP.PICKUPS;
                }
                break;
            // This step lasts one frame: it starts the conversation, moves to the wait step, then
            // spawns the pickups.
            case TUTORIAL_STEP.PICKUPS:
                eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                    new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_pickups", DialogBox.ActiveBgType.None) },
                    false, (() => {
                        if (!masterLevelManager.collectedPickups()) { userText.text = string.Format(TranslationHandler.Translate("tutorial_explanation_pickup"), GetKeyName(PlayerInputAxes.GetPickupButton(0))); }
                    }), false), false);
                currentTutorialStep = TUTORIAL_STEP.PICKUPS_WAIT;
                instantiatePickups();
                break;
            case TUTORIAL_STEP.PICKUPS_WAIT:
                // Once collectedPickups is true, the closing conversation plays and the next
                // non-dialog frame reaches END.
                if (masterLevelManager.collectedPickups()) {
                    eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
                        new ConversationManager.ConversationLine("robo_name", "robo_normal", "tutorial_end_1", DialogBox.ActiveBgType.None),
                        new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_end_2", DialogBox.ActiveBgType.None),
                        new ConversationManager.ConversationLine("robo_name", "robo_sad", "tutorial_end_3", DialogBox.ActiveBgType.None),
                        new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_end_4", DialogBox.ActiveBgType.None),
                        new ConversationManager.ConversationLine("robo_name", "robo_sad", "tutorial_end_5", DialogBox.ActiveBgType.None)
                        }, false, null, false), false);
                    userText.text = string.Empty;
                    currentTutorialStep = TUTORIAL_STEP.END;
                }
                break;
            case TUTORIAL_STEP.END:

                Session.getInstance().settings.playTutorial = false; //Tutorial will now no longer be played as default. (Because it has now been played)

                // The coroutine runs on this component. END_WAIT has no case, so nothing in the
                // switch runs afterwards.
                StartCoroutine(masterLevelManager.bonusHandler.GoToNextLevel());
                currentTutorialStep = TUTORIAL_STEP.END_WAIT;
                break;
            default:
                break;
        }

        // Compares by enum order, so every step after SHOOTING, including END_WAIT, keeps spawning
        // enemies. Each spawn creates one enemy per player at a 90 degree angle and speed 100.
        if (currentTutorialStep > TUTORIAL_STEP.SHOOTING) {
            lastMinorSpawn = lastMinorSpawn + Time.deltaTime;
            if (lastMinorSpawn > minorSpawnDelay) {
                lastMinorSpawn = 0.0f;
                SpawnSimulatedEnemy(90f, 100f, session.currentPlayerAmount);
            }
        }
    }

    /// <summary>
    /// With one player, a single pickup goes at the origin. With any other count, two go at x =
    /// -175 and x = 175. Each gets its own tooltip UI, the TUTORIAL_END bonus, and BonusPicked as
    /// its callback.
    /// </summary>
    private void instantiatePickups() {
        if (session.currentPlayerAmount == 1) {
            GameObject pickupA = IxnenexPoolManager.Create(levelEndPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
            PickupTooltipUI tooltipUI = Instantiate(masterLevelManager.bonusHandler.pickupUIPrefabBonus, masterLevelManager.bonusHandler.uiParent);
            BonusPickup bonus = pickupA.GetComponent<BonusPickup>();
            bonus.activePickup = PickupDescriptor.BONUS_LIST[PickupDescriptor.PICKUP_TYPE.TUTORIAL_END];
            pickupA.GetComponent<WeaponPickup>().Init(BonusPicked, pickupA, tooltipUI, TranslationHandler.Translate("tutorial_collect_me"), false, false);
        }
        else {
            // Always exactly two pickups here, whatever the player count above one.
            for (int i = 0; i < 2; i++) {
                GameObject pickup = IxnenexPoolManager.Create(levelEndPrefab,
                    i == 0 ? new Vector3(-175f, 0f, 0f) : new Vector3(175f, 0f, 0f),
                    Quaternion.identity);
                PickupTooltipUI tooltipUI = Instantiate(masterLevelManager.bonusHandler.pickupUIPrefabBonus, masterLevelManager.bonusHandler.uiParent);
                BonusPickup bonus = pickup.GetComponent<BonusPickup>();
                bonus.activePickup = PickupDescriptor.BONUS_LIST[PickupDescriptor.PICKUP_TYPE.TUTORIAL_END];
                pickup.GetComponent<WeaponPickup>().Init(BonusPicked, pickup, tooltipUI, TranslationHandler.Translate("tutorial_collect_me"), false, false);
            }
        }
    }

    /// <summary>
    /// Marks the owner's entry in pickupCollected. It returns true only on the first pick for that
    /// player number and false on any repeat.
    /// </summary>
    public bool BonusPicked(GameObject bonusPrefab, ShipControls bonusOwner) {
        if (!masterLevelManager.pickupCollected[bonusOwner.playerNum]) {
            masterLevelManager.pickupCollected[bonusOwner.playerNum] = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates nine coins in a 3x3 grid: x in {-175, 0, 175}, y in {-85, 0, 85}. The conversation
    /// then follows.
    /// </summary>
    private void instantiateTutorialCoins() {
        IxnenexPoolManager.Create(coinPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(0f, 85f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(0f, -85f, 0f), Quaternion.identity);

        //Secondary-column
        IxnenexPoolManager.Create(coinPrefab, new Vector3(175f, 0f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(175f, 85f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(175f, -85f, 0f), Quaternion.identity);

        //Tertiary-column
        IxnenexPoolManager.Create(coinPrefab, new Vector3(-175f, 0f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(-175f, 85f, 0f), Quaternion.identity);
        IxnenexPoolManager.Create(coinPrefab, new Vector3(-175f, -85f, 0f), Quaternion.identity);

        eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[] {
            new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_movement_1", DialogBox.ActiveBgType.None),
            new ConversationManager.ConversationLine("ai_name", "simulation_ai", "tutorial_movement_2", DialogBox.ActiveBgType.None) },
            false, (() => {
                // The hint appears only below 8, while passing needs above 8. A score of exactly 8
                // gets no hint and does not yet pass.
                if (session.currentScore < 8) { userText.text = string.Format(TranslationHandler.Translate("tutorial_explanation_movement"), GetKeyName(PlayerInputAxes.GetHMovementAxis(0))); }
            }), false), false);
    }

    /// <summary>
    /// With one player, only the first ship's input handler is passed. Otherwise the first two
    /// ships' handlers are passed, so those two ships must exist.
    /// </summary>
    private string GetKeyName(string name) {
        return PlayerInputAxes.GetButtonIconName(name, session.currentPlayerAmount == 1 ?
            new Rewired.Player[] { masterLevelManager.playerShips[0].GetComponent<ShipControls>().inputHandler } :
            new Rewired.Player[] { masterLevelManager.playerShips[0].GetComponent<ShipControls>().inputHandler,
                masterLevelManager.playerShips[1].GetComponent<ShipControls>().inputHandler });
    }

    /// <summary>
    /// Creates enemies that spawn in the specified angle.
    /// </summary>
    public void SpawnSimulatedEnemy(float angle, float speed, int amount) {
        // Every enemy enters at the same fixed x; only its y varies.
        float xPos = 382;
        for (int i = 0; i < amount; i++) {
            // Random y within the band from -85 to 85, the same band as the coin rows.
            float yPos = Random.Range(85f, -85f);
            GameObject enemy = null;
            // The angle becomes a rotation about z; Update always passes 90.
            enemy = IxnenexPoolManager.Create(simulationEnemyPrefab, new Vector3(xPos, yPos), Quaternion.Euler(0f, 0f, angle));
            MasterLevelManager.InitSpawnedEnemy(enemy);
            StraightEnemyMovement movement = enemy.GetComponent<StraightEnemyMovement>();
            movement.Init(0f, 1f, speed, 0f, true);
            // Hooks each enemy's death into the event manager's handler.
            movement.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        }

    }


    /// <summary>
    /// Member order matters because Update compares steps with &gt;. END_WAIT is a terminal state
    /// with no case of its own.
    /// </summary>
    private enum TUTORIAL_STEP {
        MOVEMENT,
        MOVEMENT_WAIT,
        SHOOTING,
        SHOOTING_WAIT,
        FORMATION,
        FORMATION_WAIT,
        SPECIAL,
        SPECIAL_WAIT,
        PICKUPS,
        PICKUPS_WAIT,
        END,
        END_WAIT
    }
}
