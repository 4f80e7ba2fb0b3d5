using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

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
            ShipDescriptor.SHIP_TYPE ship = ShipDescriptor.SHIP_TYPE.BASIC, int players = 1, params AllyDescriptor.AType[] allies)
        {
            Program.Restart(fresh: true);
            Host.Launcher.Start();
            Session session = Session;
            session.PrepareForGame(players, 0, false, false);
            session.difficultyMode = difficulty;
            for (int p = 0; p < players; p++) session.players[p].SelectShip(ship);
            for (int i = 0; i < allies.Length; i++)
            {
                session.allyUnlockStatus[(int)allies[i]] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                session.players[players == 1 ? 0 : i].SelectAlly(players == 1 ? i : 0, allies[i]);
            }
            session.settings.playTutorial = tutorial;
            SceneManager.LoadScene(Host.BattleScene.Name);
            PlayerLoop.RunFrame();
        }

        public static void Run(string command) => Host.Commands.Run(command, TextWriter.Null);

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
        }

        public static string Screen()
        {
            var output = new StringWriter();
            Host.Commands.Run("screen", output);
            return output.ToString();
        }

        /// <summary>An enemy of that prefab standing at a point, as the managers spawn straight-flying ones.</summary>
        public static Damageable Enemy(GameObject prefab, float x, float y, float speed = 0f)
        {
            Damageable[] before = Units();
            Manager.SpawnStraightMovingShip(prefab, x, y, speed, Quaternion.Euler(0f, 0f, 90f));
            return Units().Except(before).Single();
        }

        public static Damageable[] Units() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Damageable>()).Where(d => d != null).ToArray();

        public static UbhBullet[] Bullets() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<UbhBullet>()).Where(b => b != null && b.isActive).ToArray();

        /// <summary>Plays the conversation out: each line closed with Attack until no dialog is showing.</summary>
        public static void SkipDialogs()
        {
            for (int i = 0; i < 40 && (Manager.showingDialogs || GameObject.Find("Dialog") != null); i++)
            {
                Run("press Attack");
                Run("wait 0.1");
            }
        }
    }
}
