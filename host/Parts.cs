// The pieces every scene builder makes: UI nodes, labels, buttons and menus wired to their handlers, blank clips and
// the music player.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    static class Parts
    {
        public static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>The music player (kept across loads) and its library of blank clips.</summary>
        public static void Music()
        {
            var go = new GameObject("MusicHandler");
            var handler = go.AddComponent<MusicHandler>();
            handler.musicSource = go.AddComponent<AudioSource>();
            handler.soundSources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
            var holder = new GameObject("MusicHolder").AddComponent<MusicHolder>();
            holder.mainMenuTheme = Clip("mainMenuTheme");
            holder.finalBattleTheme = Clip("finalBattleTheme");
            holder.battleStart = Clip("battleStart");
            holder.soundtracks = new[] { Clip("soundtrack1"), Clip("soundtrack2") };
            holder.buttonConfirm = Clip("buttonConfirm");
            holder.buttonCancel = Clip("buttonCancel");
        }

        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Ui<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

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
            EventTrigger trigger = target.GetComponent<EventTrigger>() ?? target.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(data => call());
            trigger.triggers.Add(entry);
        }

        /// <summary>A menu whose items are its children, a cursor, and Special calling back.</summary>
        public static GamepadMenu Menu(string name, Transform parent, UnityAction back, params Selectable[] items)
        {
            GamepadMenu menu = Ui<GamepadMenu>(name, parent);
            menu.selector = Ui<Selector>(name + "Cursor", menu.transform);
            menu.selectionIndicator = (RectTransform)menu.selector.transform;
            foreach (Selectable item in items) item.transform.SetParent(menu.transform, false);
            menu.buttons = items;
            menu.onBackButton = new UnityEvent();
            if (back != null) menu.onBackButton.AddListener(back);
            return menu;
        }
    }
}
