using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>What a new start of the program gives: fresh engine and singletons, the save file kept or not.</summary>
    static class Program
    {
        /// <summary>
        /// Fresh deletes every file in the data folder, save included. The singletons are dropped
        /// either way, so the next getInstance builds anew.
        /// </summary>
        public static void Restart(bool fresh)
        {
            if (fresh)
                foreach (string file in Directory.GetFiles(Application.persistentDataPath)) File.Delete(file);
            Forget(typeof(Session), "sessionInstance");
            Forget(typeof(TranslationHandler), "activeHandler");
            Forget(typeof(ConversationManager), "activeHandler");
            PlayerLoop.Reset();
        }

        /// <summary>
        /// A renamed field makes GetField return null, and this line then throws.
        /// </summary>
        static void Forget(System.Type type, string field) =>
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
