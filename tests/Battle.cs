using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit.Sdk;

namespace Game.Tests
{
    /// <summary>A battle started as the title starts one: a new run prepared in the session, then "BattleScene".</summary>
    static class Battle
    {
        public static Session Session => Session.getInstance();
        public static MasterLevelManager Manager => MasterLevelManager.activeManager;
        public static GameObject Ship => Manager.playerShips[0];

        /// <summary>A fresh program at the title; the run the title would prepare; the battle loaded.
        /// Allies given are unlocked and chosen, as a player who rescued them before would.</summary>
        public static void Start(bool tutorial = false, Session.DIFFICULTY_MODE difficulty = Session.DIFFICULTY_MODE.NORMAL,
            ShipDescriptor.SHIP_TYPE ship = ShipDescriptor.SHIP_TYPE.BASIC, int players = 1, int seed = 1, Action<Session> prepare = null,
            params AllyDescriptor.AType[] allies)
        {
            // A fresh restart, unlike the restarts in tests that check what was saved.
            Program.Restart(fresh: true);
            Host.Launcher.Start();
            Session session = Session;
            session.PrepareForGame(players, 0, false, false);
            session.difficultyMode = difficulty;
            for (int p = 0; p < players; p++) session.players[p].SelectShip(ship);
            for (int i = 0; i < allies.Length; i++)
            {
                // Known only in part; a test that needs an ally known in full sets KNOW_ALL
                // itself.
                session.allyUnlockStatus[(int)allies[i]] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                // With one player every ally goes to player 0 in slots 0, 1 and on; with more,
                // ally i goes to player i, slot 0.
                session.players[players == 1 ? 0 : i].SelectAlly(players == 1 ? i : 0, allies[i]);
            }
            session.settings.playTutorial = tutorial;
            session.settings.dialogueDuration = 0;                  // short lines, as a player may choose
            // prepare runs after all settings above, so it can override them, and before the scene
            // loads.
            prepare?.Invoke(session);
            // Seeded after prepare, so draws made while preparing do not shift the battle's random
            // sequence.
            UnityEngine.Random.InitState(seed);
            SceneManager.LoadScene(Host.BattleScene.Name);
            // The load only takes effect on the next frame.
            PlayerLoop.RunFrame();
        }

        /// <summary>
        /// Output of typed commands is thrown away.
        /// </summary>
        public static void Run(string command) => Host.Commands.Run(command, TextWriter.Null);

        /// <summary>What the program prints while the action runs: the Steam stand-in's lines, the store page.</summary>
        public static string Printed(Action action) => Printed(output => action());

        /// <summary>The same, with what is printed so far handed to the action.</summary>
        public static string Printed(Action<StringWriter> action)
        {
            // The earlier writer is kept and restored in finally, so a failed assertion does not
            // leave the console captured and captures can nest.
            TextWriter before = console.output;
            var output = new StringWriter();
            console.output = output;
            try { action(output); }
            finally { console.output = before; }
            return output.ToString();
        }

        /// <summary>
        /// Passes to the real console until a capture swaps output.
        /// </summary>
        static readonly Watch console = new Watch { output = Console.Out };

        /// <summary>Every test runs with the console watched.</summary>
        [ModuleInitializer]
        internal static void WatchConsole() => Console.SetOut(console);

        /// <summary>The console, passing on what the program prints. The engine stand-in, as Unity does, logs an
        /// exception thrown in a frame (its type, message and place) and goes on: that line fails the test there.</summary>
        sealed class Watch : TextWriter
        {
            public TextWriter output;

            public override Encoding Encoding => output.Encoding;

            /// <summary>
            /// TextWriter's other writes reach this one character by character.
            /// </summary>
            public override void Write(char value) => output.Write(value);

            public override void WriteLine(string value)
            {
                output.WriteLine(value);
                // Only a line that begins with a word ending in Exception followed by a colon
                // matches; the line is passed on first so it still shows.
                if (Regex.IsMatch(value ?? "", @"^\w+Exception: ")) throw new XunitException("The game logged an exception: " + value);
            }
        }

        public static void Frames(int n)
        {
            // Each RunFrame is one engine frame.
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
        }

        /// <summary>The rescue pickup a transport dropped, taken as a player would: it drifts to the middle of the
        /// view, the ship flies there and presses Pickup.</summary>
        public static void TakeRescue()
        {
            // Three seconds for the pickup to drift to the middle.
            Run("wait 3");
            FlyTo(0f, 0f);
            Run("press Pickup");
        }

        public static string Screen()
        {
            var output = new StringWriter();
            Host.Commands.Run("screen", output);
            return output.ToString();
        }

        /// <summary>An enemy of that prefab standing at a point, as the managers spawn straight-flying ones.</summary>
        public static Damageable Enemy(GameObject prefab, float x, float y, float speed = 0f, float angle = 90f)
        {
            Damageable[] before = Units();
            Manager.SpawnStraightMovingShip(prefab, x, y, speed, Quaternion.Euler(0f, 0f, angle));
            // Single throws unless the spawn brought exactly one new unit.
            return Units().Except(before).Single();
        }

        public static Damageable[] Units() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Damageable>()).Where(d => d != null).ToArray();

        public static UbhBullet[] Bullets() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<UbhBullet>()).Where(b => b != null && b.isActive).ToArray();

        /// <summary>The active objects whose name starts so, in creation order.</summary>
        public static GameObject[] Find(string name) =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy && go.name.StartsWith(name)).ToArray();

        /// <summary>Steers the first ship as a player on the stick would: full tilt towards the point (only up or
        /// down when level), holding Attack when asked, until it is there, the condition holds or the time is up.</summary>
        public static void Steer(Func<Vector3?> target, float seconds, bool fire = false, bool levelOnly = false, Func<bool> until = null)
        {
            // A ship shot down or gone is not steered.
            if (!Ship.activeInHierarchy) return;
            Rewired.Player input = Rewired.ReInput.players.GetPlayer(0);
            input.SetButton("Attack", fire);
            // Sixty frames to a second: FlyTo's five seconds are 300 frames. The condition is
            // checked before each frame.
            for (int i = 0; i < seconds * 60 && !(until?.Invoke() ?? false); i++)
            {
                // A null target means the ship stays where it is.
                Vector3 d = (target() ?? Ship.transform.position) - Ship.transform.position;
                // Without fire, within 6 units counts as there; with fire, it keeps on until time
                // or the condition.
                if (!fire && d.magnitude < 6f) break;
                // Under 4 units off an axis the stick is left at rest, so the ship does not shake
                // about the point.
                input.SetAxis("Move Horizontal", levelOnly || Mathf.Abs(d.x) < 4f ? 0f : Mathf.Sign(d.x));
                input.SetAxis("Move Vertical", Mathf.Abs(d.y) < 4f ? 0f : Mathf.Sign(d.y));
                PlayerLoop.RunFrame();
            }
            // The stick and button are released and one frame run, so the next command starts from
            // rest.
            input.SetButton("Attack", false);
            input.SetAxis("Move Horizontal", 0f);
            input.SetAxis("Move Vertical", 0f);
            PlayerLoop.RunFrame();
        }

        public static void FlyTo(float x, float y) => Steer(() => new Vector3(x, y), 5f);

        /// <summary>The enemies the player sees and can hit, the wanted kind first, then the nearest.</summary>
        public static Damageable[] Targets(string wanted = "") =>
            Units().Where(d => !d.isPlayer && !d.isDead && d.GetComponent<Renderer>().isVisible && d.GetComponent<Collider2D>().enabled
                    && d.transform.position.x > Ship.transform.position.x + 20f)
                .OrderBy(d => d.name.StartsWith(wanted) ? 0 : 1).ThenBy(d => d.transform.position.x).ToArray();

        /// <summary>Keeps level with the first target and fires until the condition holds.</summary>
        public static void Hunt(float seconds, Func<bool> until, string wanted = "") =>
            Steer(() => Targets(wanted).Select(d => (Vector3?)d.transform.position).FirstOrDefault(), seconds, true, true, until);

        /// <summary>Plays the conversation out: each line stays its time, until no dialog is showing.</summary>
        public static void WaitOutDialogs()
        {
            // At most 600 rounds of 0.1 seconds: a minute of game time.
            for (int i = 0; i < 600 && (Manager.showingDialogs || GameObject.Find("Dialog") != null); i++) Run("wait 0.1");
        }
    }
}
