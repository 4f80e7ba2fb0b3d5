// Stand-in for Rewired, the input asset: players whose buttons and axes the host sets from typed commands.
// A button is 'down' in the first frame it is held and 'up' in the first frame after. The controller-map
// calls keep their state, and each keyboard layout answers from a plain key map.
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }

    public enum KeyboardKeyCode { None, E, K, L, O, P, Q, Space, LeftShift, Escape }

    public class Controller
    {
        public ControllerType type { get; internal set; }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() { type = ControllerType.Keyboard; }
    }

    public class ActionElementMap
    {
        public KeyboardKeyCode keyboardKeyCode { get; internal set; }
    }

    public class ControllerMap
    {
        readonly Dictionary<string, KeyboardKeyCode> keys;
        internal ControllerMap(Dictionary<string, KeyboardKeyCode> keys) { this.keys = keys; }
        public ActionElementMap GetFirstButtonMapWithAction(string actionName) =>
            keys.TryGetValue(actionName, out KeyboardKeyCode code) ? new ActionElementMap { keyboardKeyCode = code } : null;
    }

    public class Player
    {
        readonly Dictionary<string, bool> held = new Dictionary<string, bool>(), before = new Dictionary<string, bool>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(string actionName) => held.TryGetValue(actionName, out bool h) && h;
        public bool GetButtonDown(string actionName) => GetButton(actionName) && !(before.TryGetValue(actionName, out bool b) && b);
        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out float v) ? v : 0f;

        /// <summary>The host's hand on the device: a button held or let go, an axis set.</summary>
        public void SetButton(string actionName, bool pressed) => held[actionName] = pressed;
        public void SetAxis(string actionName, float value) => axes[actionName] = value;

        internal void EndFrame()
        {
            before.Clear();
            foreach (KeyValuePair<string, bool> pair in held) before[pair.Key] = pair.Value;
        }
    }

    public class ControllerHelper
    {
        internal readonly Keyboard keyboard = new Keyboard();
        public MapHelper maps { get; } = new MapHelper();
        /// <summary>
        /// This stub always returns the keyboard, whereas Rewired returns whichever controller last
        /// gave input.
        /// </summary>
        public Controller GetLastActiveController() => keyboard;
        /// <summary>
        /// This stub ignores controllerId and returns the shared keyboard (or null when T is not a
        /// keyboard type); Rewired returns the controller with that id.
        /// </summary>
        public T GetController<T>(int controllerId) where T : Controller => keyboard as T;
    }

    public class MapHelper
    {
        static readonly string[] Layouts = { "Default", "CoopP1", "CoopP2" };
        static readonly Dictionary<string, KeyboardKeyCode> SinglePlayerKeys = new Dictionary<string, KeyboardKeyCode>
        {
            ["Attack"] = KeyboardKeyCode.Space, ["Special"] = KeyboardKeyCode.LeftShift, ["Pickup"] = KeyboardKeyCode.E,
            ["Formation Change"] = KeyboardKeyCode.Q, ["Pause"] = KeyboardKeyCode.Escape,
        };
        static readonly Dictionary<string, KeyboardKeyCode> SecondPlayerKeys = new Dictionary<string, KeyboardKeyCode>
        {
            ["Attack"] = KeyboardKeyCode.K, ["Special"] = KeyboardKeyCode.L, ["Pickup"] = KeyboardKeyCode.O,
            ["Formation Change"] = KeyboardKeyCode.P, ["Pause"] = KeyboardKeyCode.Escape,
        };
        readonly HashSet<(ControllerType, string, string)> enabled = new HashSet<(ControllerType, string, string)>
        {
            (ControllerType.Keyboard, "Default", "Default"), (ControllerType.Mouse, "Default", "Default"),
        };
        int keyboardLayout;

        public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
        {
            if (state) enabled.Add((controllerType, categoryName, layoutName));
            else enabled.Remove((controllerType, categoryName, layoutName));
        }

        public void LoadMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
        {
            // This stub keeps only the layout id of keyboard loads and ignores controllerId,
            // categoryId, and mouse or joystick loads; Rewired loads the given map into that
            // controller.
            if (controllerType == ControllerType.Keyboard) keyboardLayout = layoutId;
        }

        public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId)
        {
            if (!enabled.Contains((controller.type, "Default", Layouts[keyboardLayout]))) return null;
            return new ControllerMap(Layouts[keyboardLayout] == "CoopP2" ? SecondPlayerKeys : SinglePlayerKeys);
        }
    }

    public class PlayerHelper
    {
        readonly List<Player> players = new List<Player> { new Player(), new Player() };
        public Player GetPlayer(int playerId) => players[playerId];
        internal void EndFrame() => players.ForEach(p => p.EndFrame());
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        /// <summary>Called by the player loop at the end of each frame.</summary>
        internal static void EndFrame() => players.EndFrame();
        /// <summary>Fresh devices, as at the program's start.</summary>
        public static void Reset() => players = new PlayerHelper();
    }
}
