// The TitleScreen scene as it stood in the editor: TitleScreenMenu and what its fields point at. The main menu
// (Continue at index 5), the difficulty, ship and ally menus with their description windows, the leaderboard with
// its row prefab, the recordings window, the settings panel, the intro, the toast and question panels, music and
// sounds. Buttons, toggles and sliders call the menus' public methods; highlighting a ship, an ally or a difficulty
// runs its EventTrigger's Select entries.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AType = AllyDescriptor.AType;
using static Host.Parts;

namespace Host
{
    /// <summary>
    /// Builds every object the title scene's menu expects, then assigns them to the TitleScreenMenu
    /// fields.
    /// </summary>
    public static class TitleScreen
    {
        /// <summary>
        /// PerRow is the grid's row width, so six ships form three rows of two.
        /// </summary>
        const int Ships = 6, Allies = 6, PerRow = 2;
        /// <summary>
        /// Seven portraits: their count sets seven top buttons and six relation buttons in the
        /// recordings window.
        /// </summary>
        static readonly string[] Portraits = { "robo_normal", "priest_normal", "snake_normal", "veteran_normal", "samurai_normal", "owl_normal", "girl_normal" };

        public static void Build()
        {
            // Tagged MainCamera so Camera.main, which EnemyArrowWarning uses, finds it.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Music();

            var title = Ui<TitleScreenMenu>("Canvas", null);
            Transform canvas = title.transform;
            title.mainMenu = Menu("MainMenu", canvas, null,
                Button("SinglePlayer", title.StartSinglePlayer), Button("Coop", title.StartCoop),
                Button("Leaderboards", title.OpenLeaderboards), Button("Settings", title.OpenSettings),
                Button("Exit", title.ExitGame), Button("Continue", title.ContinueGame)).gameObject;
            title.modeDescription = Label("ModeDescription", canvas);
            title.difficultyMenu = Hidden(Menu("DifficultyMenu", canvas, title.GoBack,
                Button("Easy", title.ChooseDifficultyEasy, title.SetEasyDescription),
                Button("Normal", title.ChooseDifficultyNormal, title.SetNormalDescription),
                Button("Insane", title.ChooseDifficultyInsane, title.SetInsaneDescription),
                Button("Back", title.GoBack, title.SetBackDescription))).gameObject;
            title.leaderboardMenu = Hidden(Menu("LeaderboardMenu", canvas, title.GoBack, Button("Back", title.GoBack))).gameObject;
            // A row label with a ScoreValue child is built at the root and passed to
            // PlayerLoop.Prefab; the field holds what that returns.
            Text row = Label("LeaderboardRow", null);
            Label("ScoreValue", row.transform);
            title.lbTextPrefab = PlayerLoop.Prefab(row.gameObject);

            // Names come from the enum cast of i + 1, while ChooseShip and SelectShip receive the
            // zero-based i. For example, the first button is named after SHIP_TYPE value 1 and
            // calls ChooseShip(0). Each lambda captures its own i.
            Selectable[] ships = Enumerable.Range(0, Ships).Select(i => (Selectable)Button(((ShipDescriptor.SHIP_TYPE)(i + 1)).ToString(),
                () => title.ChooseShip(i), () => title.SelectShip(i))).ToArray();
            title.shipSelectionMenu = Hidden(Grid("ShipMenu", canvas, title.GoBack, ships.Chunk(PerRow).ToArray()));
            // The description window and unlock status are added after Grid, so they sit inside
            // the ship menu without being among its rows.
            title.shipDescriptionWindow = Description("ShipDescription", title.shipSelectionMenu.transform);
            title.shipUnlockStatus = Node("ShipUnlockStatus", title.shipSelectionMenu.transform);

            Selectable[] allies = Enumerable.Range(0, Allies).Select(i => (Selectable)Button(((AType)(i + 1)).ToString(),
                () => title.ChooseCharacter(i), () => title.SelectAlly(i))).ToArray();
            // Six allies make three rows of two, and a fourth, one-button row holds Recordings.
            title.charSelectionMenu = Hidden(Grid("AllyMenu", canvas, title.GoBack,
                allies.Chunk(PerRow).Append(new Selectable[] { Button("Recordings", title.ShowHistoryRecordings) }).ToArray()));
            title.charDescriptionWindow = Description("AllyDescription", title.charSelectionMenu.transform);
            title.recordingsWindow = Recordings(title, canvas);
            // The settings panel's toggles start from the session's saved settings.
            title.settings = SettingsMenu(canvas, Session.getInstance().settings);

            title.introFade = Ui<Image>("IntroFade", canvas);
            // Fully transparent black, so the fade starts invisible.
            title.introFade.color = new Color(0f, 0f, 0f, 0f);
            title.introImage = Hidden(Ui<Image>("IntroImage", canvas));
            // Four sprites, intro1 to intro4, each 320 by 180.
            title.introSprites = Enumerable.Range(1, 4).Select(i => new Sprite("intro" + i, 320f, 180f)).ToArray();
            title.loadingText = Label("LoadingText", title.introImage.transform, "Loading");
            // The loading icon starts inactive.
            title.loadingIcon = Node("LoadingIcon", canvas, false);
            title.openDoor = Clip("openDoor");
            title.powerUp = Clip("powerUp");
            title.tutorialStart = Clip("tutorialStart");

            var toast = Ui<ToastPanel>("Toast", canvas);
            toast.toastText = Label("ToastText", toast.transform);
            var modal = Ui<ModalQuestionPanel>("QuestionPanel", canvas);
            modal.questionText = Label("Question", modal.transform);
            modal.menu = Menu("Answers", modal.transform, null, Button("FirstAnswer", modal.ChooseFirst), Button("SecondAnswer", modal.ChooseSecond));
            // The answer texts are children of the answer buttons, found by the index order Menu
            // keeps.
            modal.firstAnswerText = Label("FirstAnswerText", modal.menu.buttons[0].transform);
            modal.secondAnswerText = Label("SecondAnswerText", modal.menu.buttons[1].transform);
        }

        /// <summary>The allies' recordings: a top row by ally type, then a row of the ally's relations with heart bars.</summary>
        static RecordingWindow Recordings(TitleScreenMenu title, Transform parent)
        {
            var window = Hidden(Ui<RecordingWindow>("RecordingsWindow", parent));
            window.descriptionText = Label("RecordingsText", window.transform);
            // The dialog box is a sibling of the window under the same parent, and it also starts
            // hidden.
            window.db = Hidden(Ui<DialogBox>("DialogBox", parent));
            // One portrait sprite per name, in Portraits order.
            window.db.portraits = Portraits.Select(p => new Sprite(p, 64f, 64f)).ToArray();
            Button[] top = Enumerable.Range(0, Portraits.Length).Select(i =>
            {
                // Unlike the ship and ally menus, the enum is cast from i itself, so the seven
                // buttons are named after AType values 0 to 6.
                Button b = Button(((AType)i).ToString(), () => window.ChooseFirstAlly(i), () => window.SelectFirstAlly(i));
                // indexX is the button's column in the single-row grid.
                b.gameObject.AddComponent<GamepadMultirowMenuButton>().indexX = i;
                var look = b.gameObject.AddComponent<RecordingCharacterSelectionButton>();
                look.mainImage = b.gameObject.AddComponent<Image>();
                // The progress bar image sits inside a ProgressFrame node on the button.
                look.progressBar = Ui<Image>("Progress", Node("ProgressFrame", b.transform).transform);
                Trigger(b, EventTriggerType.Select, look.OnSelect);
                Trigger(b, EventTriggerType.Deselect, look.OnDeselect);
                return b;
            }).ToArray();
            window.topCharMenu = Grid("RecordingsAllies", window.transform, title.CloseHistoryRecordings, top);
            // parentMenu is set only after Grid returns, because the menu does not exist while the
            // buttons are being built.
            foreach (Button b in top) b.GetComponent<GamepadMultirowMenuButton>().parentMenu = window.topCharMenu;
            // Range(1, 6) makes Relation1 to Relation6, and each one pages forward on click.
            Button[] relations = Enumerable.Range(1, Portraits.Length - 1).Select(i =>
            {
                Button b = Button("Relation" + i, window.NextPage);
                var relation = b.gameObject.AddComponent<CharacterRelationButton>();
                relation.charImage = Ui<Image>("Portrait", b.transform);
                // Three heart images per relation.
                relation.heartFills = Enumerable.Range(0, 3).Select(h => Ui<Image>("Heart", b.transform)).ToArray();
                Trigger(b, EventTriggerType.Select, relation.OnSelect);
                Trigger(b, EventTriggerType.Deselect, relation.OnDeselect);
                return b;
            }).ToArray();
            // The relation components are taken in button order, matching the grid row.
            window.characterButtons = relations.Select(b => b.GetComponent<CharacterRelationButton>()).ToArray();
            // Back from the relations row returns to choosing an ally; back from the top row
            // closes the recordings.
            window.rightCharMenu = Grid("RecordingsRelations", window.transform, window.GoToAllyChoice, relations);
            return window;
        }

        // ---------- shapes ----------

        static DescriptionWindow Description(string name, Transform parent)
        {
            DescriptionWindow window = Ui<DescriptionWindow>(name, parent);
            window.name = Label(name + "Name", window.transform);
            window.description = Label(name + "Text", window.transform);
            return window;
        }

        /// <summary>
        /// Each array becomes one ButtonRow, and all items are reparented in row order.
        /// </summary>
        static GamepadMultiRowMenu Grid(string name, Transform parent, UnityAction back, params Selectable[][] rows)
        {
            GamepadMultiRowMenu menu = Ui<GamepadMultiRowMenu>(name, parent);
            menu.title = Label(name + "Title", menu.transform);
            menu.rows = rows.Select(r => new GamepadMultiRowMenu.ButtonRow { buttons = r }).ToArray();
            foreach (Selectable item in rows.SelectMany(r => r)) item.transform.SetParent(menu.transform, false);
            menu.onBackButton = new UnityEvent();
            // Unlike Menu, the back handler is added without a null check.
            menu.onBackButton.AddListener(back);
            return menu;
        }
    }
}
