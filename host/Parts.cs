// The pieces every scene builder makes: UI nodes, labels, buttons, toggles, sliders and menus wired to their handlers,
// the settings panel, blank clips and the music player.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builders each scene builder calls. Each returns the new component so calls can nest, as in
    /// SettingsMenu where Button, Toggle and Slider results go straight into Menu as items.
    /// </summary>
    static class Parts
    {
        /// <summary>
        /// A clip with only its name set.
        /// </summary>
        public static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>The music player (kept across loads) and its library of blank clips.</summary>
        public static void Music()
        {
            // The handler and all its sources share one GameObject: one AudioSource for music and
            // four for sounds.
            var go = new GameObject("MusicHandler");
            var handler = go.AddComponent<MusicHandler>();
            handler.musicSource = go.AddComponent<AudioSource>();
            handler.soundSources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
            // The holder is a separate root object whose fields get named blank clips, two of them
            // as the soundtrack array.
            var holder = new GameObject("MusicHolder").AddComponent<MusicHolder>();
            holder.mainMenuTheme = Clip("mainMenuTheme");
            holder.finalBattleTheme = Clip("finalBattleTheme");
            holder.battleStart = Clip("battleStart");
            holder.soundtracks = new[] { Clip("soundtrack1"), Clip("soundtrack2") };
            holder.buttonConfirm = Clip("buttonConfirm");
            holder.buttonCancel = Clip("buttonCancel");
        }

        /// <summary>
        /// Each UI node gets a RectTransform before it is parented. A null parent leaves it at the
        /// scene root. SetParent with false keeps the node's local values instead of preserving its
        /// world placement.
        /// </summary>
        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Always active, since Node is called with its default; T is added after the node is
        /// placed under parent.
        /// </summary>
        public static T Ui<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

        /// <summary>
        /// An empty label is left out of ScreenReport, which prints only texts longer than zero.
        /// </summary>
        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Made at the root with no parent, for Menu or Grid to reparent later. The optional select
        /// handler becomes an EventTrigger Select entry, so it runs when the button becomes
        /// selected, not when clicked.
        /// </summary>
        public static Button Button(string name, UnityAction click, UnityAction select = null)
        {
            Button b = Ui<Button>(name, null);
            b.onClick.AddListener(click);
            if (select != null) Trigger(b, EventTriggerType.Select, select);
            return b;
        }

        /// <summary>An EventTrigger entry on the object, as the editor's event triggers called the menus.</summary>
        public static void Trigger(Component target, EventTriggerType id, UnityAction call)
        {
            // An existing EventTrigger is reused, so the Select and Deselect entries that
            // TitleScreen adds to one button share a single trigger.
            EventTrigger trigger = target.GetComponent<EventTrigger>() ?? target.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = id };
            // The event data is dropped, because the wrapped call takes no arguments.
            entry.callback.AddListener(data => call());
            trigger.triggers.Add(entry);
        }

        /// <summary>A menu whose items are its children, a cursor, and Special calling back.</summary>
        public static GamepadMenu Menu(string name, Transform parent, UnityAction back, params Selectable[] items)
        {
            GamepadMenu menu = Ui<GamepadMenu>(name, parent);
            // The cursor is the menu's own child; its RectTransform is the selection indicator.
            menu.selector = Ui<Selector>(name + "Cursor", menu.transform);
            menu.selectionIndicator = (RectTransform)menu.selector.transform;
            // Items are reparented and stored in the order given, so an item's position in items
            // is its index in menu.buttons, which TitleScreen relies on for the answer buttons 0
            // and 1.
            foreach (Selectable item in items) item.transform.SetParent(menu.transform, false);
            menu.buttons = items;
            menu.onBackButton = new UnityEvent();
            // A null back, as ThankYouScene and the question panel pass, leaves the back event
            // with no listener.
            if (back != null) menu.onBackButton.AddListener(back);
            return menu;
        }

        /// <summary>
        /// Returns the same component so a builder call can be hidden inline.
        /// </summary>
        public static T Hidden<T>(T c) where T : Component
        {
            c.gameObject.SetActive(false);
            return c;
        }

        public static Toggle Toggle(string name, bool isOn, UnityAction<bool> changed)
        {
            Toggle toggle = Ui<Toggle>(name, null);
            // The starting value is set before the listener is added, so setting it does not run
            // the handler.
            toggle.isOn = isOn;
            toggle.onValueChanged.AddListener(changed);
            return toggle;
        }

        public static Slider Slider(string name, float max, bool wholeNumbers, UnityAction changed)
        {
            Slider slider = Ui<Slider>(name, null);
            slider.maxValue = max;
            slider.wholeNumbers = wholeNumbers;
            // The handler ignores the new value. The minimum stays at the slider's default, so
            // with whole numbers a max of 1 allows only 0 or 1, and the dialog time's max of 2
            // allows 0, 1 or 2.
            slider.onValueChanged.AddListener(value => changed());
            return slider;
        }

        /// <summary>The settings panel: a main menu of sub-panels, each a gamepad menu of toggles and sliders.
        /// The toggles whose handlers take no value start from the saved settings.</summary>
        public static SettingsPanel SettingsMenu(Transform parent, Settings saved)
        {
            var panel = Ui<SettingsPanel>("SettingsPanel", parent);
            Transform t = panel.transform;
            // Every sub-panel's Back button and back event return to the main settings screen;
            // only the main menu's back closes the panel.
            UnityAction back = panel.GoBackToMainSettingScreen;
            panel.settingsTitle = Label("SettingsTitle", t, "Settings");
            panel.mainSettingsPanel = Menu("MainSettings", t, panel.Close,
                Button("Sound", panel.ShowSoundSettings), Button("Graphics", panel.ShowGraphicSettings),
                Button("Gameplay", panel.ShowGameplaySettings), Button("Controls", panel.ShowGamepadSettings),
                Button("English", () => panel.ChangeLanguage("en")), Button("Russian", () => panel.ChangeLanguage("ru")),
                Button("Reset", panel.ConfirmFullDataReset), Button("Close", panel.Close));
            // The container and the main menu are the same GameObject.
            panel.mainSettingsContainer = panel.mainSettingsPanel.gameObject;

            // Sliders are made before the Menu call because the panel's fields must point at the
            // very instances placed in the menu.
            panel.soundSlider = Slider("SoundVolume", 1f, false, panel.ChangeSoundVolume);
            panel.musicSlider = Slider("MusicVolume", 1f, false, panel.ChangeMusicVolume);
            panel.soundSettingsPanel = Hidden(Menu("SoundSettings", t, back,
                Toggle("Sound", saved.soundOn, on => panel.ToggleSound()), panel.soundSlider,
                Toggle("Music", saved.musicOn, on => panel.ToggleMusic()), panel.musicSlider, Button("Back", back)));

            panel.resolutionSlider = Slider("Resolution", 1f, true, panel.ChangeResolution);
            panel.resolutionButton = Button("ApplyResolution", panel.ApplyResolution);
            panel.graphicSettingsPanel = Hidden(Menu("GraphicSettings", t, back, panel.resolutionSlider, panel.resolutionButton,
                Toggle("Fullscreen", saved.isFullscreen, on => panel.ToggleFullscreen()), Button("Back", back)));
            // These labels are added after Menu, so they are children of the sub-panel without
            // being among its items.
            panel.selectedResolutionText = Label("ResolutionText", panel.graphicSettingsPanel.transform);
            panel.fullscreenText = Label("FullscreenText", panel.graphicSettingsPanel.transform);

            panel.screenShakeSlider = Slider("ScreenShake", 1f, false, panel.ChangeScreenShakeAmount);
            panel.dialogDurationSlider = Slider("DialogTime", 2f, true, panel.ChangeDialogTime);
            // Gameplay and control toggles start off whatever was saved, and their handlers
            // receive the new bool directly.
            panel.toggleTutorial = Toggle("Tutorial", false, panel.enableTutorial);
            panel.toggleDeathAnim = Toggle("SkipDeathAnimation", false, panel.enableDeathAnim);
            panel.toggleConversations = Toggle("SkipConversations", false, panel.enablePlotConversations);
            panel.gameplaySettingsPanel = Hidden(Menu("GameplaySettings", t, back, panel.screenShakeSlider, panel.dialogDurationSlider,
                panel.toggleTutorial, panel.toggleDeathAnim, panel.toggleConversations, Button("Back", back)));
            panel.screenshakeText = Label("ScreenShakeText", panel.gameplaySettingsPanel.transform);
            panel.dialogDurationText = Label("DialogTimeText", panel.gameplaySettingsPanel.transform);

            panel.p1Acceleration = Toggle("P1Acceleration", false, panel.toggleP1Acceleration);
            panel.p1GamepadStickLimit = Toggle("P1StickLimit", false, panel.toggleP1GamepadLimit);
            panel.vibration1Slider = Slider("P1Vibration", 1f, false, panel.ChangeP1VibrationAmount);
            panel.p2Acceleration = Toggle("P2Acceleration", false, panel.toggleP2Acceleration);
            panel.p2GamepadStickLimit = Toggle("P2StickLimit", false, panel.toggleP2GamepadLimit);
            panel.vibration2Slider = Slider("P2Vibration", 1f, false, panel.ChangeP2VibrationAmount);
            panel.gamepadSettingsPanel = Hidden(Menu("ControlSettings", t, back, panel.p1Acceleration, panel.p1GamepadStickLimit,
                panel.vibration1Slider, panel.p2Acceleration, panel.p2GamepadStickLimit, panel.vibration2Slider, Button("Back", back)));
            panel.vibration1Text = Label("P1VibrationText", panel.gamepadSettingsPanel.transform);
            panel.vibration2Text = Label("P2VibrationText", panel.gamepadSettingsPanel.transform);
            return panel;
        }
    }
}
