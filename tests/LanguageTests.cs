/*
 * Checks the translations against every key the game can ask for: the keys in the English file,
 * the names and descriptions on the ship, ally, pickup and unlockable descriptors, and the
 * speakers of each plot conversation between two ally types. A key counts as missing when
 * Translate returns it unchanged, which is what an unknown key gets. The other tests compare the
 * English and Russian conversation files phrase by phrase and look up one ally pair's plot
 * conversation in both orders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Game.Tests
{
    public class LanguageTests
    {
        /// <summary>The English file's keys, those the code builds from its descriptors, and the speakers of every plot conversation.</summary>
        static IEnumerable<string> KeysInUse()
        {
            string english = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "languages", "en.xml");
            foreach (XElement line in XDocument.Load(english).Descendants("line")) yield return line.Attribute("key").Value;
            foreach (ShipDescriptor ship in ShipDescriptor.GAME_SHIPS.Values) { yield return ship.name; yield return ship.desc; }
            foreach (AllyDescriptor ally in AllyDescriptor.GAME_ALLIES.Values)
            {
                yield return ally.name; yield return ally.desc_basic; yield return ally.desc_medium; yield return ally.desc_full;
            }
            foreach (PickupDescriptor pickup in PickupDescriptor.BONUS_LIST.Values) { yield return pickup.name; yield return pickup.desc; }
            foreach (UnlockableDescriptor.Data unlockable in UnlockableDescriptor.UNLOCKABLE_DATA.Values) yield return unlockable.name;
            ConversationManager conversations = ConversationManager.getInstance();
            // Each unordered pair of ally types from PLAYER through UNKILLABLE_GIRL is visited
            // once, with b always after a, and each pair is read at every stage below its maximum.
            for (var a = AllyDescriptor.AType.PLAYER; a <= AllyDescriptor.AType.UNKILLABLE_GIRL; a++)
                for (var b = a + 1; b <= AllyDescriptor.AType.UNKILLABLE_GIRL; b++)
                    for (int stage = 0; stage < conversations.getMaxConversationLevel(a, b); stage++)
                        foreach (ConversationManager.ConversationLine line in conversations.getCharProgressionConversation(a, b, stage).lines)
                            yield return AllyDescriptor.getNameFromPortrait(line.portrait_name);
        }

        [Theory]
        [InlineData("en")]
        [InlineData("ru")]
        public void EveryKeyInUseIsTranslated(string language)
        {
            // A fresh restart deletes the saved files and clears the singletons, so no earlier
            // language setting carries over.
            Program.Restart(fresh: true);
            TranslationHandler.getInstance().SetLanguage(language);

            // Empty keys are skipped, and Distinct lists each missing key only once, even when a
            // name recurs across descriptors.
            List<string> missing = KeysInUse().Where(k => k.Length > 0 && TranslationHandler.Translate(k) == k).Distinct().ToList();

            Assert.Empty(missing);
            Assert.Equal("no_such_key", TranslationHandler.Translate("no_such_key"));
        }

        [Fact]
        public void TheConversationFilesHoldTheSameTalksEachInItsOwnLanguage()
        {
            XElement[][] phrases = new[] { "en", "ru" }.Select(language => XDocument.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory,
                "Resources", "languages", "conversations_" + language + ".xml")).Descendants("phrase").ToArray()).ToArray();

            // The portraits must match in order across the two files, and each phrase pair must
            // differ in text, so a phrase left untranslated fails.
            Assert.Equal(phrases[0].Select(p => p.Attribute("portrait").Value), phrases[1].Select(p => p.Attribute("portrait").Value));
            Assert.All(phrases[0].Zip(phrases[1]), pair => Assert.NotEqual(pair.First.Value, pair.Second.Value));
        }

        [Fact]
        public void APlotConversationReadsForAnAllyPairEitherWayRound()
        {
            Program.Restart(fresh: true);
            TranslationHandler.getInstance().SetLanguage("en");
            ConversationManager conversations = ConversationManager.getInstance();

            var first = conversations.getCharProgressionConversation(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.ALLIGATOR_PRIEST, 0);

            Assert.NotEmpty(first.lines);
            // Swapping the pair returns the same object. The stage equal to the maximum lies past
            // the last one and gives null.
            Assert.Same(first, conversations.getCharProgressionConversation(AllyDescriptor.AType.ALLIGATOR_PRIEST, AllyDescriptor.AType.PLAYER, 0));
            Assert.Null(conversations.getCharProgressionConversation(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.ALLIGATOR_PRIEST,
                conversations.getMaxConversationLevel(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.ALLIGATOR_PRIEST)));
        }
    }
}
