/*
 * Loads dialogue from an XML resource into a 9 by 9 table of ConversationProgression indexed by
 * two ally types. Each progression keeps its conversations in document order, and a conversation's
 * position is its stage number. One shared instance comes from getInstance, and LoadConversations
 * must run on it before any getter, because the tables are null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;

public class ConversationManager
{
    /// <summary>
    /// header holds the speaker's name key, portrait_name the sprite name and language_key the text
    /// key; bgType defaults to None.
    /// </summary>
    public struct ConversationLine
    {
        public string header;
        public string portrait_name;
        public string language_key;
        public DialogBox.ActiveBgType bgType;

        public ConversationLine(string _header, string _portrait_name, string _key, DialogBox.ActiveBgType dType = DialogBox.ActiveBgType.None)
        {
            header = _header;
            portrait_name = _portrait_name;
            language_key = _key;
            bgType = dType;
        }
    }

    public delegate void PostConvoCallback();

    public class Converastion
    {
        public List<ConversationLine> lines;
        public bool slowDown;
        public PostConvoCallback postCallback;
        public bool semiTransparent = true;
        /// <summary>
        /// A null contents array leaves the line list empty, which ReadConversations relies on
        /// before it adds lines one at a time.
        /// </summary>
        public Converastion(ConversationLine[] contents, bool _slowDown = false, PostConvoCallback _postcallback = null, bool _semiTransparent = true)
        {
            lines = new List<ConversationLine>();
            if (contents != null)
            {
                lines.AddRange(contents);
            }
            semiTransparent = _semiTransparent;
            slowDown = _slowDown;
            postCallback = _postcallback;
        }

        public void Add(ConversationLine line)
        {
            lines.Add(line);
        }
    }

    private static ConversationManager activeHandler = null;
    public ConversationProgression[][] plotConversations;
    private ConversationProgression[][] banterConversations;

    public class ConversationProgression
    {
        public List<Converastion> conversations;

        public ConversationProgression()
        {
            conversations = new List<Converastion>();
        }
    }

    public ConversationManager()
    {
        
    }

    public static ConversationManager getInstance()
    {
        if (activeHandler == null)
        {
            activeHandler = new ConversationManager();
        }
        return activeHandler;
    }

    /// <summary>
    /// Every conversation element below conversationList, at any depth, becomes one Converastion
    /// appended to progression. Every phrase element below it becomes a line whose text key is the
    /// phrase's inner value. A phrase without a portrait attribute makes Attribute return null, and
    /// reading Value then throws.
    /// </summary>
    public void ReadConversations(XElement conversationList, ref ConversationProgression progression)
    {
        foreach (XElement conversation in conversationList.Descendants("conversation"))
        {
            Converastion converastion = new Converastion(null);

            foreach (XElement phrase in conversation.Descendants("phrase"))
            {
                string portrait_name = phrase.Attribute("portrait").Value;
                string language_key = phrase.Value;

                converastion.Add(new ConversationManager.ConversationLine(
                    AllyDescriptor.getNameFromPortrait(portrait_name),
                    portrait_name,
                    language_key));
            }
            progression.conversations.Add(converastion);
        }
        
    }

    public void LoadConversations(string file)
    {
        // The size 9 matches AllyDescriptor.AType.Amount, so every AType value except Amount is a
        // valid index.
        plotConversations = new ConversationProgression[9][];
        banterConversations = new ConversationProgression[9][];

        for (int i = 0; i < 9; i++)
        {
            plotConversations[i] = new ConversationProgression[9];
            banterConversations[i] = new ConversationProgression[9];
        }

        // Loads from the Resources folder under "languages", so file is a name without an
        // extension; a missing asset leaves textAsset null, and the next line throws.
        TextAsset textAsset = Resources.Load<TextAsset>("languages/"+file);
        string text = textAsset.text;
        XDocument xmlDoc = XDocument.Parse(text);

        System.Type AType = typeof(AllyDescriptor.AType);

        if (xmlDoc != null)
        {
            XElement node = xmlDoc.Element("data");
            XElement plotNode = node.Element("plot");

            // Expects data/plot/conversations elements whose ally1 and ally2 attributes spell
            // AType names exactly, because Enum.Parse is case-sensitive and throws on unknown
            // names. The same progression is stored under both orderings, so lookups work with
            // either ally first. A repeated pair replaces the earlier one.
            foreach (XElement plotConversation in plotNode.Descendants("conversations"))
            {
                AllyDescriptor.AType ally1 = (AllyDescriptor.AType)System.Enum.Parse(AType, plotConversation.Attribute("ally1").Value);
                AllyDescriptor.AType ally2 = (AllyDescriptor.AType)System.Enum.Parse(AType, plotConversation.Attribute("ally2").Value);
                ConversationProgression progression = new ConversationProgression();
                ReadConversations(plotConversation,ref progression);
                plotConversations[(int)ally1][(int)ally2] = progression;
                plotConversations[(int)ally2][(int)ally1] = progression;
            }

            XElement banterNode = node.Element("banter");
            ConversationProgression bProgression = new ConversationProgression();
        }
    }

    /// <summary>
    /// stage is zero-based: with three conversations, stage 2 returns the third and stage 3 returns
    /// null. The pair must have an entry, because an empty cell throws NullReferenceException here,
    /// unlike in getMaxConversationLevel.
    /// </summary>
    public Converastion getCharProgressionConversation(AllyDescriptor.AType a1, AllyDescriptor.AType a2, int stage)
    {
        Debug.Log(a1 +":"+a2);
        Debug.Log(plotConversations[(int)a1][(int)a2].conversations);
        if (plotConversations[(int)a1][(int)a2].conversations.Count > stage)
        {
            return plotConversations[(int)a1][(int)a2].conversations[stage];
        }
        return null;
    }
    public int getMaxConversationLevel(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        if (plotConversations[(int)a1][(int)a2] != null)
        {
            return plotConversations[(int)a1][(int)a2].conversations.Count;
        }
        return 0;
    }

    /// <summary>
    /// Picks evenly among the pair's conversations, because Random.Range with int bounds excludes
    /// the upper bound.
    /// </summary>
    public Converastion getCharacterBanter(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        if (banterConversations[(int)a1][(int)a2] != null)
        {
            return banterConversations[(int)a1][(int)a2].conversations[Random.Range(0, banterConversations[(int)a1][(int)a2].conversations.Count)];
        }
        return null;
    }

    /// <summary>
    /// Counts conversations, not lines, across every partner in the character's row; for example,
    /// three conversations with the priest and two with the snake give PLAYER a total of 5.
    /// </summary>
    public int getCharacterTotalPhraseAmount(AllyDescriptor.AType character)
    {
        int amount = 0;
        for (int i = 0; i < plotConversations[(int)character].Length; i ++)
        {
            if (plotConversations[(int)character][i] != null)
            {
                if (plotConversations[(int)character][i].conversations != null)
                {
                    amount += plotConversations[(int)character][i].conversations.Count;
                }
            }
        }
        return amount;
    }
}
