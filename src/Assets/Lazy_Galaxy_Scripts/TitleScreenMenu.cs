/*
 * Runs the title screen as a small state machine over MenuMode. The player goes from the main menu
 * through difficulty, ship and ally choices to a loaded battle scene, with the choices for one or
 * two players written into the shared Session singleton at each step. currentMenuMode is both the
 * record of where the player is and the input that advanceToShipChoice, advanceToCharChoice and
 * GoBack branch on, so it must hold the right value before those are called. The battle scene is
 * loaded either directly behind a fade or after a tutorial intro animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;
using Rewired;

public class TitleScreenMenu : MonoBehaviour
{
    public Text loadingText;
    public Sprite[] introSprites;
    public Image introImage;
    public Image introFade;

    public AudioClip openDoor;
    public AudioClip powerUp;
    public AudioClip tutorialStart;

    public GameObject difficultyMenu;
    public GameObject leaderboardMenu;
    public GameObject mainMenu;
    public GameObject shipUnlockStatus;

    public Image medalImage;
    public Text medalText;
    public MedalPickup medalForReference;

    public GameObject lbTextPrefab;

    public GamepadMultiRowMenu shipSelectionMenu;
    public DescriptionWindow shipDescriptionWindow;
    public GamepadMultiRowMenu charSelectionMenu;
    public DescriptionWindow charDescriptionWindow;
    public RecordingWindow recordingsWindow;
    public SettingsPanel settings;

    public Text modeDescription;

    Player inputHandler;

    /// <summary>
    /// Modes ending in _P1 or _P2 are used for co-op. The plain SHIP_CHOICE and CHAR_CHOICE modes
    /// are set only when the session has one player.
    /// </summary>
    enum MenuMode { TITLE_MENU = 0x00, LEADERBOARDS = 0x01, DIFFICULTY_MODE_CHOICE = 0x02, SHIP_CHOICE = 0x03, SHIP_CHOICE_P1 = 0x04, SHIP_CHOICE_P2 = 0x05, CHAR_CHOICE = 0x06, CHAR_CHOICE_P1 = 0x07, CHAR_CHOICE_P2 = 0x08 }
    MenuMode currentMenuMode;

    Session session;
    /// <summary>
    /// Index of the Continue button in the main GamepadMenu's buttons array. Awake either
    /// preselects it or makes it non-interactable.
    /// </summary>
    private const int CONTINUE_BUTTON_INDEX = 5;
    /// <summary>
    /// The three ids are passed as the layout argument of LoadMap, so single player and each co-op
    /// keyboard player get their own layout.
    /// </summary>
    private const int SINGLE_PLAYER_KEYBOARD_LAYOUT_ID = 0;
    private const int COOP_P1_KEYBOARD_LAYOUT_ID = 1;
    private const int COOP_P2_KEYBOARD_LAYOUT_ID = 2;

    private void Awake()
    {
        // Mouse maps stay off while the title screen is up. StartBattle turns them back on before
        // the scene changes.
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, "Default", "Default");
        // Time.timeScale persists across scene loads, so it is reset to normal speed here.
        Time.timeScale = 1.0f;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        inputHandler = ReInput.players.GetPlayer(0);
        session = Session.getInstance();
        // With a run in progress the cursor starts on Continue. Otherwise the button stays visible
        // but cannot be used.
        if (session.gameInProgress) mainMenu.GetComponent<GamepadMenu>().SetIndex(CONTINUE_BUTTON_INDEX);
        else mainMenu.GetComponent<GamepadMenu>().buttons[CONTINUE_BUTTON_INDEX].gameObject.GetComponent<Selectable>().interactable = false;
    }

    void Start()
    {
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainMenuTheme, 1.0f, true);
    }

    /// <summary>
    /// Set by the first OpenLeaderboards call, so the leaderboard rows are instantiated only once
    /// per scene load.
    /// </summary>
    bool leaderboardPopulated;
    public void ContinueGame()
    {
        // Without a run in progress, a toast is shown and no scene is loaded.
        if (!session.gameInProgress)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_run_in_progress"), false, false);
            return;
        }
        StartBattle();
    }

    public void BackToMain()
    {
        // Used as the decline callback of the overwrite-save question. It only reshows the main
        // menu, and currentMenuMode is still TITLE_MENU at that point.
        mainMenu.gameObject.SetActive(true);
    }

    public void StartSinglePlayer()
    {
        // Starting fresh while a run exists asks first. The main menu is hidden while the question
        // is up and comes back through BackToMain if the player declines.
        if (session.gameInProgress)
        {
            mainMenu.gameObject.SetActive(false);
            ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("start_new_game_has_save"), TranslationHandler.Translate("choice_yes"), TranslationHandler.Translate("choice_no"), ProceedToNewSinglePlayerGame, BackToMain, true);
        }
        else
        {
            ProceedToNewSinglePlayerGame();
        }
    }

    void ProceedToNewSinglePlayerGame()
    {
        // Player 0's CoopP1 keyboard layout is disabled, the single-player layout is loaded, and
        // the Default layout is enabled, so only single-player bindings are active.
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default", "CoopP1");
        ReInput.players.GetPlayer(0).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, SINGLE_PLAYER_KEYBOARD_LAYOUT_ID);
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "Default");

        // The first argument is the player count: 1 here and 2 in ProceedToCoopGame.
        session.PrepareForGame(1, 0, false, false);
        advanceToDifficulty();
    }

    void ProceedToCoopGame()
    {
        // Player 0 leaves the Default layout for CoopP1 and player 1 gets CoopP2, so two players
        // share one keyboard with separate bindings.
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default", "Default");

        ReInput.players.GetPlayer(0).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, COOP_P1_KEYBOARD_LAYOUT_ID);
        ReInput.players.GetPlayer(1).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, COOP_P2_KEYBOARD_LAYOUT_ID);

        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "CoopP1");
        ReInput.players.GetPlayer(1).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "CoopP2");

        session.PrepareForGame(2, 0, false, false);
        advanceToDifficulty();
    }

    public void StartCoop()
    {
        if (session.gameInProgress)
        {
            mainMenu.gameObject.SetActive(false);
            ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("start_new_game_has_save"), TranslationHandler.Translate("choice_yes"), TranslationHandler.Translate("choice_no"), ProceedToCoopGame, BackToMain, true);
        }
        else
        {
            ProceedToCoopGame();
        }
    }

    void advanceToDifficulty()
    {
        // Shared by both start paths. Setting DIFFICULTY_MODE_CHOICE is what lets GoBack return
        // from the difficulty menu to the main menu.
        MusicHolder.instance.PlayButtonConfirm();
        currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
        mainMenu.gameObject.SetActive(false);
        difficultyMenu.gameObject.SetActive(true);
    }

    public void OpenLeaderboards()
    {
        currentMenuMode = MenuMode.LEADERBOARDS;
        mainMenu.gameObject.SetActive(false);
        leaderboardMenu.gameObject.SetActive(true);
        if (!leaderboardPopulated)
        {
            // Exactly ten rows are built from records[0] to records[9]. Each row sits one row
            // height plus 10 below the previous one, starting at y = -220. For example, with a row
            // height of 30, row i = 2 lands at -220 - 2 * 40 = -300.
            for (int i = 0; i < 10; i++)
            {
                GameObject go = GameObject.Instantiate(lbTextPrefab, leaderboardMenu.transform);
                Text goText = go.GetComponent<Text>();
                goText.rectTransform.anchoredPosition = new Vector3(goText.rectTransform.anchoredPosition.x, -220 - i * (goText.rectTransform.sizeDelta.y + 10));
                goText.text = TranslationHandler.TranslateRichText(session.leaderboard.records[i].description);
                goText.transform.Find("ScoreValue").GetComponent<Text>().text = session.leaderboard.records[i].score.ToString();
            }
            leaderboardPopulated = true;
        }
    }

    /// <summary>
    /// Counts down from 2, so Update repositions the main menu's selection indicator on the first
    /// two frames only.
    /// </summary>
    int reposition = 2;

    public void Update()
    {
        if (reposition > 0)
        {
            mainMenu.GetComponent<GamepadMenu>().RepositionIndicator(false);
            reposition--;
        }
    }

    public void GoBack()
    {
        Debug.Log("GoBack");
        // Each case shows the previous screen. In the ship and ally cases, the mode is first
        // rewound to the value advanceToShipChoice branches on, so it rebuilds the right player's
        // ship screen. For example, from CHAR_CHOICE_P2 the mode becomes CHAR_CHOICE_P1, which
        // reopens player 2's ship choice. From SHIP_CHOICE_P2 it becomes SHIP_CHOICE_P1, which
        // clears both players' ships and restarts with player 1.
        switch (currentMenuMode)
        {
            case MenuMode.TITLE_MENU:
                break;
            case MenuMode.LEADERBOARDS:
                currentMenuMode = MenuMode.TITLE_MENU;
                modeDescription.text = string.Empty;
                mainMenu.gameObject.SetActive(true);
                leaderboardMenu.gameObject.SetActive(false);
                break;
            case MenuMode.DIFFICULTY_MODE_CHOICE:
                difficultyMenu.gameObject.SetActive(false);
                mainMenu.gameObject.SetActive(true);
                currentMenuMode = MenuMode.TITLE_MENU;
                modeDescription.text = string.Empty;
                break;
            case MenuMode.SHIP_CHOICE:
            case MenuMode.SHIP_CHOICE_P1:
                shipSelectionMenu.gameObject.SetActive(false);
                difficultyMenu.gameObject.SetActive(true);
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                modeDescription.text = string.Empty;
                break;
            case MenuMode.CHAR_CHOICE:
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                advanceToShipChoice();
                break;
            case MenuMode.CHAR_CHOICE_P1:
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                advanceToShipChoice();
                break;
            case MenuMode.CHAR_CHOICE_P2:
                currentMenuMode = MenuMode.CHAR_CHOICE_P1;
                advanceToShipChoice();
                break;
            case MenuMode.SHIP_CHOICE_P2:
                currentMenuMode = MenuMode.SHIP_CHOICE_P1;
                advanceToShipChoice();
                break;
        }
    }

    /// <summary>
    /// Each Set*Description method fills modeDescription with translated text for one
    /// difficulty-menu entry. Every screen change clears it again.
    /// </summary>
    public void SetInsaneDescription()
    {
        modeDescription.text = TranslationHandler.Translate("insane_mode_desc");
    }

    public void SetEasyDescription()
    {
        modeDescription.text = TranslationHandler.Translate("easy_mode_desc");
    }

    public void SetNormalDescription()
    {
        modeDescription.text = TranslationHandler.Translate("normal_mode_desc");
    }

    public void SetBackDescription()
    {
        modeDescription.text = TranslationHandler.Translate("goback_desc");
    }

    /// <summary>
    /// Each ChooseDifficulty method stores its mode in the session before moving to ship selection.
    /// </summary>
    public void ChooseDifficultyEasy()
    {
        session.difficultyMode = Session.DIFFICULTY_MODE.EASY;
        advanceToShipChoice();
    }

    public void ChooseDifficultyNormal()
    {
        session.difficultyMode = Session.DIFFICULTY_MODE.NORMAL;
        advanceToShipChoice();
    }

    public void ChooseDifficultyInsane()
    {
        session.difficultyMode = Session.DIFFICULTY_MODE.INSANE;
        advanceToShipChoice();
    }

    /// <summary>
    /// With one player, it always resets player 0 and uses SHIP_CHOICE. In co-op, arriving from
    /// CHAR_CHOICE_P1 means player 1 has finished, so player 2 picks next; any other mode restarts
    /// co-op by clearing both players' ships. Ships are reset to NONE before RefreshShipButtons
    /// marks ships in use.
    /// </summary>
    void advanceToShipChoice()
    {
        if (session.currentPlayerAmount == 1)
        {
            session.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
            shipSelectionMenu.pNum = 0;
            currentMenuMode = MenuMode.SHIP_CHOICE;
            shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection");
        }
        else
        {
            if (currentMenuMode == MenuMode.CHAR_CHOICE_P1)
            {
                session.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                shipSelectionMenu.pNum = 1;
                shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection_p2");
                currentMenuMode = MenuMode.SHIP_CHOICE_P2;
            }
            else
            {
                session.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                session.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                shipSelectionMenu.pNum = 0;
                shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection_p1");
                currentMenuMode = MenuMode.SHIP_CHOICE_P1;
            }
        }
        // Both the difficulty and the ally menus are hidden because this method is reached from
        // either one.
        difficultyMenu.gameObject.SetActive(false);
        charSelectionMenu.gameObject.SetActive(false);
        shipSelectionMenu.gameObject.SetActive(true);
        RefreshShipButtons();
        modeDescription.text = string.Empty;
    }

    /// <summary>
    /// Moves from the current ship mode to the matching ally mode. The ally screen is skipped when
    /// getUnlockedAllyAmount leaves nothing to choose.
    /// </summary>
    void advanceToCharChoice()
    {
        Debug.Log("Advancing to char choice...");
        bool openCharSelection = false;
        string titleTextKey = string.Empty;
        if (currentMenuMode == MenuMode.SHIP_CHOICE)
        {
            shipSelectionMenu.pNum = 0;
            currentMenuMode = MenuMode.CHAR_CHOICE;
            session.players[0].ClearAllySelection();
            titleTextKey = "ally_selection_p1_one";
            charSelectionMenu.pNum = 0;
            // With fewer than two unlocked allies there is no choice to make. Every ally above
            // LOCKED is added automatically, each at the next free slot, and the battle starts.
            // The loop starts at 1, so AType value 0 is never added.
            if (session.getUnlockedAllyAmount() < 2)
            {
                for (int i = 1; i < session.allyUnlockStatus.Length; i++)
                {
                    if (session.allyUnlockStatus[i] > AllyDescriptor.AllyUnlockStatus.LOCKED)
                    {
                        session.players[0].SelectAlly(session.players[0].initiallySelectedAllies.Count, (AllyDescriptor.AType)i);
                    }
                }
                openCharSelection = false;
                StartBattle();
                return;
            }
            else
            {
                openCharSelection = true;
            }
        }
        else if (currentMenuMode == MenuMode.SHIP_CHOICE_P1)
        {
            currentMenuMode = MenuMode.CHAR_CHOICE_P1;
            charSelectionMenu.pNum = 0;
            titleTextKey = "ally_selection_p1";
            // Both players' allies are cleared at player 1's step, so player 2's step does not
            // clear them again.
            session.players[0].ClearAllySelection();
            session.players[1].ClearAllySelection();
            // With no unlocked allies the ally step is skipped. The mode is already
            // CHAR_CHOICE_P1, so advanceToShipChoice moves on to player 2's ship.
            if (session.getUnlockedAllyAmount() < 1)
            {
                openCharSelection = false;
                advanceToShipChoice();
                return;
            }
            else
            {
                openCharSelection = true;
            }
        }
        else if(currentMenuMode == MenuMode.SHIP_CHOICE_P2)
        {
            currentMenuMode = MenuMode.CHAR_CHOICE_P2;
            charSelectionMenu.pNum = 1;
            titleTextKey = "ally_selection_p2";
            // With fewer than two unlocked allies, player 2 gets no ally screen and the battle
            // starts.
            if (session.getUnlockedAllyAmount() < 2)
            {
                openCharSelection = false;
                shipSelectionMenu.gameObject.SetActive(false);
                StartBattle();
                return;
            }
            else
            {
                openCharSelection = true;
            }
        }

        modeDescription.text = string.Empty;

        if (openCharSelection)
        {
            Debug.Log("Opening char menu");
            shipSelectionMenu.gameObject.SetActive(false);
            charSelectionMenu.gameObject.SetActive(true);
            charSelectionMenu.title.text = TranslationHandler.Translate(titleTextKey);
            RefreshCharacterButtons();
        }
    }

    /// <summary>
    /// Button index maps to enum value index + 1, so idx 0 gives value 1. The BASIC assignment is
    /// always overwritten.
    /// </summary>
    ShipDescriptor.SHIP_TYPE getTypeByIdx(int idx)
    {
        ShipDescriptor.SHIP_TYPE shipType = ShipDescriptor.SHIP_TYPE.BASIC;
        shipType = (ShipDescriptor.SHIP_TYPE)(idx + 1);
        return shipType;
    }

    public void SelectShip(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        ShipDescriptor.SHIP_TYPE shipType = getTypeByIdx(idx);
        shipUnlockStatus.gameObject.SetActive(false);

        // Ships past the first two (idx above 1) show the demo-restriction key in place of their
        // description.
        shipDescriptionWindow.SetText
            (
            ShipDescriptor.GAME_SHIPS[shipType].name,
            idx > 1 ? "demo_restrict_two_ships" : ShipDescriptor.GAME_SHIPS[shipType].desc,
            false
            );
    }

    public void ChooseShip(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        ShipDescriptor.SHIP_TYPE shipType = getTypeByIdx(idx);

        Debug.Log("Choose Ship: " + shipType);
        // Only idx 0 and 1 can be chosen; other ships show a toast. The current mode decides
        // whether player 0 or player 1 receives the ship.
        if (idx < 2)
        {
            switch (currentMenuMode)
            {
                case MenuMode.SHIP_CHOICE:
                case MenuMode.SHIP_CHOICE_P1:
                    session.players[0].SelectShip(shipType);
                    break;
                case MenuMode.SHIP_CHOICE_P2:
                    session.players[1].SelectShip(shipType);
                    break;
            }
            Debug.Log(session.players[0].selectedShip);
            advanceToCharChoice();
        }
        else
        {
            ToastPanel.activeToastPanel.Show("demo_restrict_two_ships", false, false);
        }
    }

    /// <summary>
    /// Indices 0 to 6 map to AType values 1 to 7. Index 7 or higher returns NONE.
    /// </summary>
    AllyDescriptor.AType getAllyByIndex(int idx)
    {
        AllyDescriptor.AType allyType = AllyDescriptor.AType.NONE;
        if (idx < 7)
        {
            allyType = AllyDescriptor.AType.PLAYER;
            allyType = (AllyDescriptor.AType)(idx + 1);
        }
        return allyType;
    }

    public void SelectAlly(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        AllyDescriptor.AType allyType = getAllyByIndex(idx);

        // Only the first two ally buttons show details. An ally already taken shows
        // "character_selected", an unlocked one shows its unlock-dependent description, and a
        // locked or NONE ally shows the unknown placeholder.
        if (idx < 2)
        {
            if (allyType != AllyDescriptor.AType.NONE && session.allyUnlockStatus[(int)allyType] > AllyDescriptor.AllyUnlockStatus.LOCKED)
            {
                if (session.isAllyInUse(allyType))
                {
                    charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[getAllyByIndex(idx)].name, "character_selected", false);
                }
                else
                {
                    charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[allyType].name, AllyDescriptor.GetRelevantDescription(allyType, Session.getInstance().allyUnlockStatus[(int)allyType]), false);
                }
            }
            else
            {
                charDescriptionWindow.SetText("ally_unknown_name", "character_unavailable", false);
            }
        }
        else
        {
            charDescriptionWindow.SetText("ally_unknown_name", "character_unavailable_demo", false);
        }
    }

    /// <summary>
    /// Buttons are numbered from 1 across rows in order, and that number is both the SHIP_TYPE
    /// value and the index into partsToUnlockShip. For example, with rows of three, the second
    /// row's first button is 4. Every Graphic child, including the button's own image, is
    /// recolored.
    /// </summary>
    void RefreshShipButtons()
    {
        int idx = 0;
        for (int i = 0; i < shipSelectionMenu.rows.Length; i++)
        {
            for (int j = 0; j < shipSelectionMenu.rows[i].buttons.Length; j++)
            {
                idx++;
                ShipDescriptor.SHIP_TYPE shipType = (ShipDescriptor.SHIP_TYPE)idx;
                Debug.Log("Parst To Unlock:" + session.partsToUnlockShip[idx]);
                // Ships still needing parts are disabled and blacked out. Ships in use are
                // disabled and tinted selectedColor. All others are enabled and white.
                if (session.partsToUnlockShip[idx] > 0)
                {
                    (shipSelectionMenu.rows[i].buttons[j] as Button).interactable = false;
                    foreach(Graphic g in shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = Color.black;
                    }
                }
                else if (session.isShipinUse(shipType))
                {
                    (shipSelectionMenu.rows[i].buttons[j] as Button).interactable = false;
                    foreach (Graphic g in shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = selectedColor;
                    }
                }
                else
                {
                    (shipSelectionMenu.rows[i].buttons[j] as Button).interactable = true;
                    foreach (Graphic g in shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same numbering and three-way coloring for allies, with state from isAllyUnlocked
    /// and isAllyInUse. It skips the last row and handles at most two buttons per row, so numbering
    /// continues from 3 on the second row.
    /// </summary>
    void RefreshCharacterButtons()
    {
        int idx = 0;
        for (int i = 0; i < charSelectionMenu.rows.Length - 1; i++)
        {
            for(int j = 0; j < charSelectionMenu.rows[i].buttons.Length && j < 2; j++)
            {
                idx++;
                AllyDescriptor.AType allyType = (AllyDescriptor.AType)idx;
                if (!session.isAllyUnlocked(allyType))
                {
                    (charSelectionMenu.rows[i].buttons[j] as Button).interactable = false;
                    foreach (Graphic g in charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = Color.black;
                    }
                }
                else if (session.isAllyInUse(allyType))
                {
                    (charSelectionMenu.rows[i].buttons[j] as Button).interactable = false;
                    foreach (Graphic g in charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = selectedColor;
                    }
                }
                else
                {
                    (charSelectionMenu.rows[i].buttons[j] as Button).interactable = true;
                    foreach (Graphic g in charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>())
                    {
                        g.color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each channel is a byte value divided by 255 to fit Color's 0 to 1 range.
    /// </summary>
    public Color selectedColor = new Color(0x2A / 255f, 0xC0 / 255f, 0xd7 / 255f);
    public void ChooseCharacter(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        AllyDescriptor.AType allyType = getAllyByIndex(idx);

        if (idx < 2)
        {
            // A pick succeeds only for a non-NONE, unlocked ally that is not already taken. It is
            // appended at the slot equal to the player's current ally count.
            if (allyType != AllyDescriptor.AType.NONE && !session.isAllyInUse(allyType) && session.isAllyUnlocked(allyType))
            {
                session.players[charSelectionMenu.pNum].SelectAlly(session.players[charSelectionMenu.pNum].initiallySelectedAllies.Count, allyType);
                charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[getAllyByIndex(idx)].name, "character_selected", false);

                // In single player, the first pick switches the title to the second-ally prompt
                // and refreshes the buttons if more than one ally is unlocked. Otherwise the
                // battle starts. In co-op, player 1's pick leads to player 2's ship, and player
                // 2's pick starts the battle.
                if (currentMenuMode == MenuMode.CHAR_CHOICE)
                {
                    if (session.players[0].initiallySelectedAllies.Count == 1 && session.getUnlockedAllyAmount() > 1)
                    {
                        charSelectionMenu.title.text = TranslationHandler.Translate("ally_selection_p1_two");
                        RefreshCharacterButtons();
                    }
                    else
                    {
                        // The menu is locked so no further pick can be made while the battle
                        // starts.
                        charSelectionMenu.interactable = false;
                        StartBattle();
                    }
                }
                else if (currentMenuMode == MenuMode.CHAR_CHOICE_P1)
                {
                    advanceToShipChoice();
                }
                else if (currentMenuMode == MenuMode.CHAR_CHOICE_P2)
                {
                    StartBattle();
                }
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("character_unavailable"), false, false);
            }
        }
        else
        {
            ToastPanel.activeToastPanel.Show("character_unavailable_demo", false, false);
        }
    }

    bool startingBattle;
    /// <summary>
    /// startingBattle latches on the first call, so the several paths that end here cannot begin
    /// two scene loads.
    /// </summary>
    void StartBattle()
    {
        if (!startingBattle)
        {
            startingBattle = true;
            ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, "Default", "Default");
            // With the tutorial setting on, both selection menus are locked and the intro
            // animation loads the scene. Otherwise a start sound plays, the music fades over 0.25
            // s, and StartDelayedBattle loads it.
            if (Session.getInstance().settings.playTutorial)
            {
                shipSelectionMenu.interactable = false;
                charSelectionMenu.interactable = false;
                StartCoroutine(StartTutorialAnimation());
            }
            else
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.battleStart, 1.0f);
                StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 0.25f));
                StartCoroutine(StartDelayedBattle());
            }
        }
    }

    public GameObject loadingIcon;
    /// <summary>
    /// Waits 0.4 s, then starts the async load. It raises introFade's alpha with SmoothStep until
    /// FADE_TIME passes or loading finishes, whichever comes first, then snaps to opaque black. For
    /// example, at t = 0.25 of 0.5 the alpha is 0.5.
    /// </summary>
    IEnumerator StartDelayedBattle()
    {
        yield return new WaitForSeconds(0.4f);
        loadingIcon.gameObject.SetActive(true);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("BattleScene");
        loadingText.text = string.Empty;
        float t = 0.0f;
        Color originalColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

        while (t < FADE_TIME && !asyncLoad.isDone)
        {
            t += Time.deltaTime;

            introFade.color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.SmoothStep(0.0f, 1.0f, t / FADE_TIME));
            yield return null;
        }

        introFade.color = originalColor;
    }

    /// <summary>
    /// introRunning makes any later start of the intro coroutine exit at once. The music fade is
    /// started before this check, so it runs on every call.
    /// </summary>
    bool introRunning;
    float ANIM_TIME = 6;
    float ZOOM_TIME = 1;
    float FADE_TIME = 0.5f;
    public IEnumerator StartTutorialAnimation()
    {
        StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 0.25f));

        if (!introRunning)
        {
            introRunning = true;
        }
        else
        {
            Debug.Log("Breaking!");
            yield break;
        }

        // The loading text is captured before the animation so the dots added later always build
        // on this base.
        string ltText = loadingText.text;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Time.timeScale = 1.0f;
        introImage.gameObject.SetActive(true);

        Vector3 initialZoom = introImage.transform.localScale;
        Vector3 middleZoom = new Vector3(1.5f, 1.5f);
        Vector3 finalZoom = new Vector3(12.0f, 12.0f);

        Vector3 startingPos = introImage.rectTransform.anchoredPosition;
        // x is kept, and y drops by three tenths of the image height times the final zoom. For
        // example, a height of 100 with zoom 12 gives an offset of 360.
        Vector3 targetPos = new Vector3(introImage.rectTransform.anchoredPosition.x, introImage.transform.position.y - introImage.rectTransform.sizeDelta.y * 3 * finalZoom.x / 10);

        MusicHandler.currentHandler.PlayAudio(powerUp, 1.0f);
        bool doorOpen = false;

        float t = 0.0f;
        while (t < ANIM_TIME)
        {
            t += Time.deltaTime;

            // The frame is t / ANIM_TIME times the sprite count, rounded up and capped at the last
            // index. For example, 10 sprites at t = 3 of 6 s gives ceil(5) = 5.
            int idx = (int)Mathf.Min(introSprites.Length - 1, Mathf.Ceil(t / ANIM_TIME * introSprites.Length));
            introImage.sprite = introSprites[idx];

            introImage.transform.localScale = Vector3.Lerp(initialZoom, middleZoom, Mathf.SmoothStep(0.0f, 1.0f, t / ANIM_TIME));

            // The door sound plays once, on the first frame after 2 s.
            if (!doorOpen && t > 2)
            {
                doorOpen = true;
                MusicHandler.currentHandler.PlayAudio(openDoor, 1.0f);
            }

            yield return null;
        }
        // Second phase: over ZOOM_TIME the scale eases from 1.5 to 12 while the image slides to
        // targetPos. A third phase then fades introFade's alpha from 0 to 1, keeping its RGB.
        MusicHandler.currentHandler.PlayAudio(tutorialStart, 1.0f);

        t = 0.0f;
        while(t < ZOOM_TIME)
        {
            t += Time.deltaTime;

            introImage.transform.localScale = Vector3.Lerp(middleZoom, finalZoom, Mathf.SmoothStep(0.0f, 1.0f, t / ZOOM_TIME));
            introImage.rectTransform.anchoredPosition = Vector3.Lerp(startingPos, targetPos, Mathf.SmoothStep(0.0f, 1.0f, t / ZOOM_TIME));
            yield return null;
        }

        t = 0.0f;
        Color originalColor = new Color(introFade.color.r, introFade.color.g, introFade.color.b, 1.0f);

        while (t < FADE_TIME)
        {
            t += Time.deltaTime;

            introFade.color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.SmoothStep(0.0f, 1.0f, t / FADE_TIME));
            yield return null;
        }

        introFade.color = originalColor;

        int dotAmnt = 0;
        float lastTime = 0.0f;

        // Loading starts only after the fade. Each frame rebuilds the text from ltText plus
        // dotAmnt dots, adding a dot every 0.2 s and cycling 1, 2, 3, then back to 1; no dots
        // appear during the first 0.2 s.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("BattleScene");
        while (!asyncLoad.isDone)
        {
            lastTime += Time.deltaTime;
            loadingText.text = ltText;

            for(int i = 0; i < dotAmnt; i++)
            {
                loadingText.text += ".";
            }
            if(lastTime > 0.2f)
            {
                dotAmnt++;
                lastTime = 0.0f;
            }
            if(dotAmnt > 3)
            {
                dotAmnt = 1;
            }
            yield return null;
        }
    }

    public void ExitGame()
    {
        Session.Quit();
    }

    /// <summary>
    /// Same flow as the pause menu's settings, but Open is called with true. The main menu is
    /// hidden by scale, and CloseSettings is registered as the panel's close callback.
    /// </summary>
    public void OpenSettings()
    {
        Debug.Log("Opening settings");
        settings.gameObject.SetActive(true);
        settings.Open(true);

        Debug.Log("Settings are open");
        settings.closeCall = CloseSettings;

        mainMenu.transform.localScale = Vector3.zero;
        mainMenu.GetComponent<GamepadMenu>().interactable = false;
    }

    public void CloseSettings()
    {
        Debug.Log("Closing settings");
        mainMenu.transform.localScale = Vector3.one;
        mainMenu.GetComponent<GamepadMenu>().TurnOn();
    }

    /// <summary>
    /// The ally menu is hidden and turned off while the recordings window is shown.
    /// </summary>
    public void ShowHistoryRecordings()
    {
        charSelectionMenu.gameObject.SetActive(false);
        charSelectionMenu.TurnOff();
        recordingsWindow.gameObject.SetActive(true);
    }

    public void CloseHistoryRecordings()
    {
        recordingsWindow.gameObject.SetActive(false);
        charSelectionMenu.gameObject.SetActive(true);
        // When the ally menu is restored, TurnOff is called before TurnOn.
        charSelectionMenu.TurnOff();
        charSelectionMenu.TurnOn();
    }
}
