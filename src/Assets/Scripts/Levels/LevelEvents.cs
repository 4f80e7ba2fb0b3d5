/*
 * Reacts to deaths and plays the level's dialog sequences. When an ally dies, its portrait line is
 * shown and it is removed from the level manager and the session; then the ship explodes and is
 * hidden. A player death does the same for the robot pilot, and once livingPlayers reaches zero
 * the camera zooms in, time is frozen and Update shows the defeat menu. ScheduleConversation
 * queues conversations, and Update starts them one at a time when the level manager allows it;
 * each line brings up the next through the dialog box's callback. A shared musicFaded flag keeps
 * overlapping death events from stacking music fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelEvents : MonoBehaviour
{
    public AutoFadeOut autoFade;

    /// <summary>
    /// Queue of pending conversations. The head stays in the list while it plays and advanceDialogs
    /// removes it only when its last line ends, so conversationScheduled keeps reporting true until
    /// then.
    /// </summary>
    private List<ConversationManager.Converastion> scheduledConversations = new List<ConversationManager.Converastion>();
    public int livingPlayers = 1;
    public DialogBox db;
    public MasterLevelManager manager;
    public WarningPanel wPanel;
    public AudioClip friendlyDeathSound,
        finalizedDeathSound,
        engineSound,
        alarm;
    /// <summary>
    /// Indexed by ShipVisuals.sc.playerNum, so every player number must be below the player count
    /// read in Awake.
    /// </summary>
    public bool[] playerDied;
    public Camera gameCamera;
    /// <summary>
    /// Gate for the defeat menu in Update. The final player's death dialog callback sets it; it is
    /// true from the start when death animations are skipped.
    /// </summary>
    public bool deathAnimDone;
    ConversationManager.Converastion activeConversation;
    /// <summary>
    /// Index of the next line of activeConversation to show; advanceDialogs increments it after
    /// every call.
    /// </summary>
    int conversationIndex = 0;

    public DefeatMenu dMenu;

    public delegate void FocusDoneCallback();

    int deadEnemies = 0;

    /// <summary>
    /// Counts enemy deaths and wraps back to zero on reaching 25.
    /// </summary>
    public void OnEnemyDeath(GameObject deadObject)
    {
        deadEnemies++;
        if (deadEnemies == 25)
        {
            deadEnemies = 0;
        }
    }

    void Awake()
    {
        livingPlayers = Session.getInstance().currentPlayerAmount;
        // With skipDeathAnim on, the defeat menu does not wait for the pilot's death dialog
        // callback.
        deathAnimDone = Session.getInstance().settings.skipDeathAnim;
        playerDied = new bool[livingPlayers];
        for (int i = 0; i < livingPlayers; i++)
        {
            playerDied[i] = false;
        }
    }

    const float CAMERA_FOCUS_TIME = 1.3f;

    /// <summary>
    /// Coroutine that eases the camera toward target over 1.3 seconds while zooming the
    /// orthographic size from 150 to 45, then invokes fdCb if it is not null.
    /// </summary>
    public IEnumerator FocusCamera(GameObject target, FocusDoneCallback fdCb)
    {
        float t = 0;
        Vector3 initialCameraPos = gameCamera.transform.position;
        while (t < CAMERA_FOCUS_TIME)
        {
            // Rebuilt every frame so a moving target is followed; z is held at the camera's
            // starting value.
            Vector3 targetPos = new Vector3(target.transform.position.x, target.transform.position.y, initialCameraPos.z);
            t += Time.deltaTime;
            // SmoothStep clamps its fraction, so on the last frame, where t may pass 1.3, the
            // camera lands exactly on the target with size 45. Halfway, at t = 0.65, the size is
            // 97.5.
            gameCamera.transform.position = Vector3.Lerp(initialCameraPos, targetPos,
                Mathf.SmoothStep(0, 1, t / CAMERA_FOCUS_TIME));
            gameCamera.orthographicSize = Mathf.SmoothStep(150, 45, t / CAMERA_FOCUS_TIME);
            yield return null;
        }
        if (fdCb != null)
        {
            fdCb();
        }
    }

    /// <summary>
    /// Shared end of an ally death: one explosion and the death sound at once, then three more
    /// explosions from ExplosiveWave. The wave coroutine runs on this component, so it continues
    /// after the ship is deactivated.
    /// </summary>
    void HandleDeath(GameObject deadObject)
    {
        IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
        MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1f, 1f, 2f, true, false);

        StartCoroutine(ExplosiveWave(deadObject, false));

        deadObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Delays HandleDeath by 3 seconds when death animations are skipped, as there is then no
    /// dialog callback to trigger it.
    /// </summary>
    IEnumerator SilentDeath(GameObject deadObject)
    {
        yield return new WaitForSeconds(3f);
        HandleDeath(deadObject);
    }

    public void AllyDied(GameObject deadObject, AllyDescriptor.AType aType)
    {
        // Ally deaths that arrive after the last player has died are ignored.
        if (livingPlayers > 0)
        {
            string portraitToDisplay = string.Empty;
            string attackDialogID = string.Empty;
            string headerKey = string.Empty;
            switch (aType)
            {
                case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                    // Integer Random.Range excludes its upper bound, so the line key ends in 1 or
                    // 2, e.g. priest_death_2. A type not listed in the switch leaves all three
                    // keys empty.
                    attackDialogID = "priest_death_" + Random.Range(1, 3);
                    portraitToDisplay = "priest_dead";
                    headerKey = "priest_name";
                    break;
                case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                    attackDialogID = "snake_death_" + Random.Range(1, 3);
                    portraitToDisplay = "snake_dead";
                    headerKey = "snake_name";
                    break;
                case AllyDescriptor.AType.HUMAN_VETERAN:
                    attackDialogID = "veteran_death_" + Random.Range(1, 3);
                    portraitToDisplay = "veteran_dead";
                    headerKey = "veteran_name";
                    break;
                case AllyDescriptor.AType.OXELG_SAMURAI:
                    attackDialogID = "samurai_death_" + Random.Range(1, 3);
                    portraitToDisplay = "samurai_dead";
                    headerKey = "samurai_name";
                    break;
                case AllyDescriptor.AType.OWL_BRUTE:
                    attackDialogID = "owl_death_" + Random.Range(1, 3);
                    portraitToDisplay = "owl_dead";
                    headerKey = "owl_name";
                    break;
                case AllyDescriptor.AType.UNKILLABLE_GIRL:
                    attackDialogID = "girl_death_" + Random.Range(1, 3);
                    portraitToDisplay = "girl_joy";
                    headerKey = "girl_name";
                    break;
            }

            // The ally is removed from the level manager and the session right away, before its
            // dialog or delayed explosion. The ship therefore stays visible for a while after it
            // no longer counts.
            manager.RemoveFriendly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, deadObject.GetComponent<Damageable>());
            Debug.Log("removing ally " + aType);
            Session.getInstance().RemoveAlly(deadObject.GetComponent<ShipVisuals>().sc.playerNum, aType);
            if (!Session.getInstance().settings.skipDeathAnim)
            {
                // HandleDeath runs only when the dialog box invokes this callback.
                db.Show(portraitToDisplay, headerKey, attackDialogID,
                (() =>
                {
                    HandleDeath(deadObject);
                }
                ), true, 1f, DialogBox.ActiveBgType.Dying, true);
            }
            else
            {
                StartCoroutine(SilentDeath(deadObject));
            }
            StartCoroutine(DeathSoundPlay());

            {
                // Only the first death in a window fades the music. FadeOut runs over 1 second,
                // then ReturnMusicToNormal waits 4 seconds, fades back in over 4 and clears
                // musicFaded, so for about 8 seconds further deaths leave the music alone.
                if (!musicFaded)
                {
                    Debug.Log("Fading music");
                    musicFaded = true;
                    StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 1f, true));
                    StartCoroutine(ReturnMusicToNormal(4f, 4f));
                }
                else
                {
                    Debug.Log("Not Fading Out music");
                }
            }
        }
    }

    /// <summary>
    /// Plays the friendly death sound after a 0.2 second delay.
    /// </summary>
    IEnumerator DeathSoundPlay()
    {
        yield return new WaitForSeconds(0.2f);
        MusicHandler.currentHandler.PlayAudio(friendlyDeathSound, 1f, 1f, 2f, true, false);
    }

    /// <summary>
    /// Clears musicFaded only after the fade-in's duration has passed, so a new fade cannot start
    /// while the music is still rising.
    /// </summary>
    IEnumerator ReturnMusicToNormal(float waittime, float fadeInTime)
    {
        yield return new WaitForSeconds(waittime);
        StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fadeInTime, true));
        yield return new WaitForSeconds(fadeInTime);
        musicFaded = false;
    }

    /// <summary>
    /// Starts the pilot death dialog first, then removes the player's allies, marks the player dead
    /// and decrements livingPlayers. The dialog callback reads livingPlayers when it runs, not when
    /// it is created.
    /// </summary>
    public void PlayerDied(GameObject deadObject)
    {
        FinalDeathStep(deadObject);

        int playerNum = deadObject.GetComponent<ShipVisuals>().sc.playerNum;
        manager.RemoveAllAllies(playerNum);

        playerDied[playerNum] = true;

        livingPlayers--;

        // Last player gone: zoom onto the wreck. The callback is empty, so nothing follows the
        // zoom itself.
        if (livingPlayers <= 0)
        {
            StartCoroutine(FocusCamera(deadObject, (() =>
            {
            })));
        }
    }

    /// <summary>
    /// Gathers the talkers: PLAYER plus every distinct ally type found through AllyDeathHandler
    /// components on the level manager's allies. It then queues a conversation between two of them,
    /// or nothing when no ally is present.
    /// </summary>
    public void SchedulePlotConversation(MasterLevelManager mlm)
    {
        Debug.Log("Scheduled plot conversation");
        //Look up available talkers
        List<AllyDescriptor.AType> talkers = new List<AllyDescriptor.AType>();
        talkers.Add(AllyDescriptor.AType.PLAYER);
        for (int i = 0; i < Session.getInstance().currentPlayerAmount; i++)
        {
            for (int j = 0; j < mlm.allies[i].Count; j++)
            {
                AllyDeathHandler tempHandler = mlm.allies[i][j].GetComponent<AllyDeathHandler>();
                if (tempHandler != null)
                {
                    if (!talkers.Contains(tempHandler.allyType))
                    {
                        talkers.Add(tempHandler.allyType);
                    }
                }
            }
        }
        if (talkers.Count > 1)
        {
            // Shuffling first makes the pair search below start from a random pair each time.
            UIUtil.ShuffleList(ref talkers);
            ConversationManager.Converastion randomConversation = null;
            AllyDescriptor.AType talker1 = AllyDescriptor.AType.NONE;
            AllyDescriptor.AType talker2 = AllyDescriptor.AType.NONE;
            // Tries pairs (i, j) with i < j in shuffled order until the conversation manager
            // returns a progression conversation for their current allyProgress value. The inner
            // break leaves the inner loop, and the outer condition stops the outer one.
            for (int i = 0; i < talkers.Count-1 && randomConversation == null; i++)
            {
                for (int j = i + 1; j < talkers.Count; j++)
                {
                    talker1 = talkers[i];
                    talker2 = talkers[j];
                    randomConversation = ConversationManager.getInstance().getCharProgressionConversation(talker1, talker2, Session.getInstance().allyProgress[(int)talker1][(int)talker2]);
                    if (randomConversation != null)
                    {
                        break;
                    }
                }
            }
            if (randomConversation == null)
            {
                //Looks like all character convos are done, just take a random pair
                talker1 = talkers[UnityEngine.Random.Range(0, talkers.Count / 2)];
                talker2 = talkers[UnityEngine.Random.Range(talkers.Count / 2, talkers.Count)];
                randomConversation = ConversationManager.getInstance().getCharacterBanter(talker1, talker2);
            }
            else
            {
                if (!Session.getInstance().settings.skipPlotConversations)
                {
                    // The relationship advances only when the conversation's postCallback runs at
                    // its end. With plot conversations skipped it advances at once instead. Banter
                    // never advances it.
                    randomConversation.postCallback = (() =>
                    {
                        Session.getInstance().advanceAllyRelationships(talker1, talker2);
                    });
                }
                else
                {
                    Session.getInstance().advanceAllyRelationships(talker1, talker2);
                }
            }

            // Banter and progression conversations alike are queued only when plot conversations
            // are not skipped.
            if (randomConversation != null && !Session.getInstance().settings.skipPlotConversations)
            {
                ScheduleConversation(randomConversation);
            }
        }
    }

    /// <summary>
    /// Player death sequence: the sound after 0.2 seconds, then the robot death dialog, whose
    /// callback runs the explosion, wave and ship deactivation. When no players remain, the
    /// callback also sets deathAnimDone, freezes time with timeScale 0 and activates the auto fade,
    /// which lets Update show the defeat menu.
    /// </summary>
    public void FinalDeathStep(GameObject deadObject)
    {
        StartCoroutine(DeathSoundPlay());

        db.Show("robo_dead", "robo_name", "robo_death_1",
            (() =>
            {
                IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, deadObject.transform.position, UIUtil.RandomAngle());
                MusicHandler.currentHandler.PlayAudio(finalizedDeathSound, 1f, 1f, 2f, true, false);

                StartCoroutine(ExplosiveWave(deadObject, true));

                deadObject.gameObject.SetActive(false);

                if (livingPlayers <= 0)
                {
                    deathAnimDone = true;
                    Time.timeScale = 0f;

                    autoFade.gameObject.SetActive(true);
                }
            }
            )
            , true, 1f, DialogBox.ActiveBgType.Dying, true);
        
        {
            if (!musicFaded)
            {
                Debug.Log("Fading music");
                musicFaded = true;
                // A 3 second fade here, against 1 second for ally deaths; the same flag prevents a
                // second overlapping fade.
                StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 3f, true));
                StartCoroutine(ReturnMusicToNormal(4f, 4f));
            }
        }
    }

    /// <summary>
    /// Three explosions 15 units above center, 0.15 seconds apart, each scaled to the object's x
    /// scale but never below 0.5. Realtime waits keep the wave going after FinalDeathStep sets
    /// timeScale to 0.
    /// </summary>
    public IEnumerator ExplosiveWave(GameObject center, bool playerDeath)
    {
        int explosionAmount = 3;
        while (explosionAmount > 0)
        {
            GameObject explosion = IxnenexPoolManager.Create(EffectDirector.activeDirector.explosionPrefab, center.transform.position + (Vector3.up * 15f), UIUtil.RandomAngle());
            explosion.transform.localScale = Vector3.one * Mathf.Max(0.5f, center.transform.localScale.x);
            explosionAmount--;
            yield return new WaitForSecondsRealtime(0.15f);
        }
    }

    void Start()
    {
       
        // Overwrites any inspector value with the MasterLevelManager on this same object, so both
        // components must share a GameObject.
        manager = GetComponent<MasterLevelManager>();
    }

    void Update()
    {
        // Defeat path: once deathAnimDone is set and while the defeat menu is not yet active, stop
        // the bullet pool and show the menu with a progress fraction.
        if (livingPlayers <= 0)
        {
            if(deathAnimDone && !dMenu.isActiveAndEnabled)
            {
                //Disable ObjectPool
                UbhSingletonMonoBehavior<UbhObjectPool>.instance.turnedOn = false;
                // With a live boss, progress is 1 minus its hp percentage. If the boss was spawned
                // but its reference is gone, progress is reported as 1.
                if (manager.activeLevel.bossSpawned)
                {
                    if (manager.activeLevel.spawnedBossReference != null)
                        dMenu.Show(manager.activeLevel.bossSpawned, manager.activeLevel.spawnedBossReference.GetComponent<SpriteRenderer>().sprite, 1f - manager.activeLevel.spawnedBossReference.GetComponent<Damageable>().getHpPercentage());
                    else
                        dMenu.Show(false, db.getPortrait("boss1"), 1f);
                }
                else
                {
                    // Without a boss, progress is the share of waves cleared: 10 waves with 4 left
                    // gives 1 - 4/10 = 0.6. The float casts avoid integer division.
                    dMenu.Show(false, db.getPortrait("boss1"), 1f - (float)manager.activeLevel.wavesLeft / (float)manager.activeLevel.levelWaveAmount);
                }
                Session.getInstance().Save();
            }
        }
        // Starts only the head of the queue. StartConversation sets showingDialogs, so this does
        // not fire again until that conversation ends.
        if (manager.canStartConversation() && scheduledConversations.Count > 0 && !manager.showingDialogs)
        {
            StartConversation(scheduledConversations[0], true);
        }
    }

    public void ScheduleConversation(ConversationManager.Converastion conversation)
    {
        scheduledConversations.Add(conversation);
    }

    public bool conversationScheduled()
    {
        return scheduledConversations.Count > 0;
    }

    /// <summary>
    /// Resets the line index and shows the first line. Pass fromScheduled as true only for the
    /// queue head, because the end of the conversation then removes element 0.
    /// </summary>
    public void StartConversation(ConversationManager.Converastion newConversation, bool fromScheduled = false)
    {
        manager.showingDialogs = true;
        activeConversation = newConversation;
        // Falls back to English when no language was chosen, before any line is shown.
        if (TranslationHandler.getInstance().language == string.Empty)
        {
            TranslationHandler.getInstance().SetLanguage("en");
        }
        conversationIndex = 0;
        advanceDialogs(fromScheduled);
    }

    internal void WarnAboutBoss( string bossline)
    {
        wPanel.Show(4f);
        PlayAlarm();
        db.Show("robo_normal", "robo_name", bossline, null, false, 1f,DialogBox.ActiveBgType.None,true);
    }

    /// <summary>
    /// Shows line conversationIndex with a callback that calls this method again, so each finished
    /// line brings up the next. After the last line it clears showingDialogs, drops the queue head
    /// if scheduled, and runs postCallback. With two lines, index 0 is shown, then 1, then 2 equals
    /// Count and the conversation ends. An empty conversation ends on the first call.
    /// </summary>
    public void advanceDialogs(bool fromScheduled)
    {
        if (conversationIndex < activeConversation.lines.Count)
        {
            db.Show(activeConversation.lines[conversationIndex].portrait_name, activeConversation.lines[conversationIndex].header,
                activeConversation.lines[conversationIndex].language_key, (() =>
                    {
                        advanceDialogs(fromScheduled);
                    })
                , activeConversation.slowDown,
                    1f, activeConversation.lines[conversationIndex].bgType, activeConversation.semiTransparent);
            
        }
        else
        {
            manager.showingDialogs = false;
            if (fromScheduled)
            {
                scheduledConversations.RemoveAt(0);
            }
            if (activeConversation.postCallback != null)
            {
                activeConversation.postCallback();
            }
        }
        // Incremented after Show so the callback, when it later runs, reads the next line.
        conversationIndex++;
    }

    /// <summary>
    /// Builds a pool with the robot's line plus one line per ally entry of each player, then
    /// returns one at random. An ally held by two players appears twice and is more likely to be
    /// picked.
    /// </summary>
    public ConversationManager.ConversationLine GetRandomBossDefeatedLine()
    {
        List<ConversationManager.ConversationLine> bdLines = new List<ConversationManager.ConversationLine>();
        bdLines.Add(new ConversationManager.ConversationLine("robo_name", "robo_joy", "robo_boss_finisher_1", DialogBox.ActiveBgType.None));

        for (int i = 0; i < manager.session.currentPlayerAmount; i++)
        {
            for (int j = 0; j < manager.session.players[i].currentAllies.Count; j++)
            {
                switch (manager.session.players[i].currentAllies[j])
                {

                    case AllyDescriptor.AType.ALLIGATOR_PRIEST:
                        bdLines.Add(new ConversationManager.ConversationLine("priest_name",
                            "priest_angry", "priest_boss_finisher_1"));
                        break;
                    case AllyDescriptor.AType.GENTLEMAN_SNAKE:
                        bdLines.Add(new ConversationManager.ConversationLine("snake_name",
                            "snake_joy", "snake_boss_finisher_1"));
                        break;
                    case AllyDescriptor.AType.HUMAN_VETERAN:
                        bdLines.Add(new ConversationManager.ConversationLine("veteran_name",
                            "veteran_joy", "veteran_boss_finisher_1"));
                        break;
                    case AllyDescriptor.AType.OXELG_SAMURAI:
                        bdLines.Add(new ConversationManager.ConversationLine("samurai_name",
                            "samurai_angry", "samurai_boss_finisher_1"));
                        break;
                    case AllyDescriptor.AType.OWL_BRUTE:
                        bdLines.Add(new ConversationManager.ConversationLine("owl_name",
                            "owl_angry", "owl_boss_finisher_1"));
                        break;
                    case AllyDescriptor.AType.UNKILLABLE_GIRL:
                        bdLines.Add(new ConversationManager.ConversationLine("girl_name",
                            "girl_joy", "girl_boss_finisher_1"));
                        break;
                }
            }
        }
        return bdLines[Random.Range(0, bdLines.Count)];
    }

    public void hideDialogs()
    {
        db.CloseWindowInstantly();
    }

    internal void PlayAlarm()
    {
        StartCoroutine(Alarm());
    }

    /// <summary>
    /// Plays the alarm 8 times half a second apart, about 4 seconds in all.
    /// </summary>
    public IEnumerator Alarm()
    {
        for (int i = 0; i < 8; i++)
        {
            MusicHandler.currentHandler.PlayAudio(alarm, 0.9f, 1f, 2f, true, false);
            yield return new WaitForSeconds(0.5f);
        }
    }

    bool musicFaded = false;
    static FocusDoneCallback hi;

}
