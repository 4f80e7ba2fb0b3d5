/*
 * A two-step recordings browser. OnEnable shows the top ally menu. Choosing an unlocked first ally
 * hides that menu, turns on the right-hand menu and fills characterButtons with the other allies
 * and their heart progress. Choosing a second ally pages through the conversations the pair has
 * unlocked, LINES_PER_PAGE per page, and NextPage cycles through the pages. firstAlly, secondAlly
 * and page are the state DrawCurrentPage reads, so both choices must happen before it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordingWindow : MonoBehaviour {

    public GamepadMultiRowMenu topCharMenu;
    public GamepadMultiRowMenu rightCharMenu;
    public Text descriptionText;
    public CharacterRelationButton[] characterButtons;
    public DialogBox db;

    private int firstAlly;
    private int secondAlly;

    /// <summary>
    /// The portrait key for each ally type, passed to DialogBox.getPortrait. Any ally placed on a
    /// characterButtons slot needs an entry, or the dictionary lookup throws.
    /// </summary>
    private static readonly Dictionary<AllyDescriptor.AType, string> DEFAULT_PORTRAITS = new Dictionary<AllyDescriptor.AType, string>{
        {AllyDescriptor.AType.PLAYER, "robo_normal" },
        {AllyDescriptor.AType.ALLIGATOR_PRIEST, "priest_normal" },
        {AllyDescriptor.AType.GENTLEMAN_SNAKE, "snake_normal" },
        {AllyDescriptor.AType.HUMAN_VETERAN, "veteran_normal" },
        {AllyDescriptor.AType.OXELG_SAMURAI, "samurai_normal" },
        {AllyDescriptor.AType.OWL_BRUTE, "owl_normal" },
        {AllyDescriptor.AType.UNKILLABLE_GIRL, "girl_normal" }

    };


    // Use this for initialization

    void OnEnable()
    {
        GoToAllyChoice();
    }

    /// <summary>
    /// Resets every top tile to normal scale and reselects firstAlly, so coming back from the
    /// second step keeps the earlier choice. firstAlly is 0 the first time.
    /// </summary>
    public void GoToAllyChoice()
    {
        rightCharMenu.TurnOff();
        rightCharMenu.gameObject.SetActive(false);
        topCharMenu.TurnOn();
        for (int i = 0; i < topCharMenu.rows[0].buttons.Length; i++)
        {
            topCharMenu.rows[0].buttons[i].transform.localScale = Vector3.one;
        }
        topCharMenu.rows[0].buttons[firstAlly].Select();
        descriptionText.text = TranslationHandler.Translate("choose_ally_recordings");
    }
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The hover text: the ally's description for its unlock status, or an unavailable message if
    /// the ally is locked.
    /// </summary>
    public void SelectFirstAlly(int idx)
    {
        if (Session.getInstance().isAllyUnlocked((AllyDescriptor.AType)idx))
        {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") + "\n\n" +
                TranslationHandler.TranslateRichText(AllyDescriptor.GetRelevantDescription((AllyDescriptor.AType)idx, Session.getInstance().allyUnlockStatus[idx]));
        } else
        {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") + "\n\n" +
                TranslationHandler.Translate("character_unavailable");
        }
    }

    public void ChooseFirstAlly(int idx)
    {
        // A locked ally only triggers a toast, and the window stays on the first step.
        if (Session.getInstance().allyUnlockStatus[idx] == AllyDescriptor.AllyUnlockStatus.LOCKED)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("character_unavailable"), false, false);
            return;
        }
        topCharMenu.TurnOff();
        rightCharMenu.gameObject.SetActive(true);
        rightCharMenu.TurnOn();
        descriptionText.text = string.Empty;
        firstAlly = idx;
        // otherAlly walks the ally indices and skips idx. With idx 2, the buttons get allies 0, 1,
        // 3, 4 and so on.
        int otherAlly = 0;
        for (int i = 0; i < characterButtons.Length; i++)
        {
            if (otherAlly == idx)
            {
                otherAlly++;
            }
            int maxConversationLevel = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)otherAlly);
            // The heart fill is the progress with that ally divided by the pair's maximum
            // conversation level: 3 of 6 gives 0.5.
            characterButtons[i].SetAlly((AllyDescriptor.AType)otherAlly, db, DEFAULT_PORTRAITS[(AllyDescriptor.AType)otherAlly], ChooseSecondAlly, 
                ((float)Session.getInstance().allyProgress[idx][otherAlly])/maxConversationLevel);
            otherAlly++;
        }
    }

    public const int LINES_PER_PAGE = 2;

    private int page = 0;
    /// <summary>
    /// Starts on the first page. The progress count written to descriptionText here is overwritten
    /// right away by DrawCurrentPage.
    /// </summary>
    public void ChooseSecondAlly(int idx)
    {
        page = 0;
        secondAlly = idx;
        Debug.Log(Session.getInstance().allyProgress[firstAlly][secondAlly] +":" + Session.getInstance().allyProgress[secondAlly][firstAlly] +  "[" + firstAlly + "," + secondAlly + "]");

        descriptionText.text =
            Session.getInstance().allyProgress[firstAlly][secondAlly].ToString();
        DrawCurrentPage();
    }

    public void AllySelect()
    {

    }

    /// <summary>
    /// Fills LINES_PER_PAGE slots for the current page. A slot whose conversation index is below
    /// the pair's progress gets a header "n/max" (max only once everything is known, "?" otherwise)
    /// and lists each line's speaker name and language key with "$" removed. Otherwise an empty
    /// first slot shows the no-conversations message, and later slots add "all known" or "talk
    /// more". With progress 3 and max 4, page 1 shows "3/?" and then "talk more".
    /// </summary>
    private void DrawCurrentPage()
    {

        string curText = string.Empty;
        int maxConversationLevel = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)secondAlly);
        for (int i = 0; i < LINES_PER_PAGE; i++)
        {
            if (page * LINES_PER_PAGE + i < Session.getInstance().allyProgress[firstAlly][secondAlly])
            {
                curText += "<color=red>" + ((page * LINES_PER_PAGE) + i + 1) + "/" +
                    (maxConversationLevel == Session.getInstance().allyProgress[firstAlly][secondAlly] ? maxConversationLevel.ToString() : "?") +
                    ":</color>\n";
                ConversationManager.Converastion conv =
                    ConversationManager.getInstance().getCharProgressionConversation((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)secondAlly, (page * LINES_PER_PAGE) + i);
                foreach (ConversationManager.ConversationLine dl in conv.lines)
                {
                    curText += TranslationHandler.Translate(AllyDescriptor.getNameFromPortrait(dl.portrait_name))
                        + ":" + dl.language_key.Replace("$", string.Empty) + "\n";
                }
            } else
            {
                if (i == 0)
                {
                    curText = TranslationHandler.Translate("no_conversations_talk_more");
                } else
                {
                    if (((page * LINES_PER_PAGE) + i) >= maxConversationLevel)
                    {
                        curText += "\n" + TranslationHandler.Translate("all_known");
                    } else
                    {
                        curText += "\n" + TranslationHandler.Translate("talk_more");
                    }
                }
            }
            curText += "\n";
        }
        // The scroll hint appears only when there is more than one page. The page count is
        // ceil(progress / 2): 5 gives (5 - 1) / 2 + 1 = 3.
        if (Session.getInstance().allyProgress[firstAlly][secondAlly] > LINES_PER_PAGE)
        {
            curText += "\n<color=red>" + string.Format(TranslationHandler.Translate("press_key_to_scroll"), page + 1, (((Session.getInstance().allyProgress[firstAlly][secondAlly] - 1) / LINES_PER_PAGE) + 1)) + "</color>";
        }

        descriptionText.text = curText;
    }

    public void NextPage()
    {

        // Cycles through ceil(progress / LINES_PER_PAGE) pages and wraps to 0. With progress 0, (0
        // - 1) / 2 truncates to 0, the count becomes 1 and the page stays 0.
        page++;
        int maxPageTurns = (Session.getInstance().allyProgress[firstAlly][secondAlly] - 1)/ LINES_PER_PAGE;
        ++maxPageTurns;
        if (page >= maxPageTurns)
        {
            page = 0;
        }
        DrawCurrentPage();
    }
}
