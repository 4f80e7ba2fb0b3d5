/*
 * A two-answer question panel, reached through the static currentBox, which Awake sets before
 * hiding the panel. Show fills in the texts and actions. Unless the caller handles menus, Show
 * also turns off the gamepad menu that holds the selected item. Answering hides the panel, runs
 * the chosen action, then turns that menu back on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModalQuestionPanel : MonoBehaviour
{
    public static ModalQuestionPanel currentBox;

    public GamepadMenu menu;
    public Text questionText;
    public Text firstAnswerText;
    public Text secondAnswerText;

    private Action firstAction;
    private Action secondAction;
    // The menu the question came from, kept off until it is answered
    private GamepadMenu blockedMenu;

    void Awake()
    {
        currentBox = this;
        gameObject.SetActive(false);
    }

    public void Show(string question, string firstAnswer, string secondAnswer, Action _firstAction, Action _secondAction = null, bool callerHandlesMenus = false)
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (!gameObject.activeSelf && !callerHandlesMenus && selected != null && selected.transform.parent != null)
        {
            GamepadMenu origin = selected.transform.parent.GetComponent<GamepadMenu>();
            // The panel's own answer menu is never the one blocked.
            if (origin != null && origin != menu)
            {
                blockedMenu = origin;
                blockedMenu.TurnOff();
            }
        }
        questionText.text = question;
        firstAnswerText.text = firstAnswer;
        secondAnswerText.text = secondAnswer;
        firstAction = _firstAction;
        secondAction = _secondAction;
        gameObject.SetActive(true);
    }

    // Wired to the first button
    public void ChooseFirst()
    {
        Answer(firstAction);
    }

    // Wired to the second button
    public void ChooseSecond()
    {
        Answer(secondAction);
    }

    void Answer(Action action)
    {
        gameObject.SetActive(false);
        GamepadMenu toRestore = blockedMenu;
        blockedMenu = null;
        if (action != null)
        {
            action();
        }
        // If the action called Show again, the panel is active, so the menu from the first
        // question stays off for the next one instead of being turned on underneath it.
        if (gameObject.activeSelf)
        {
            // The answer asked another question
            blockedMenu = toRestore;
        }
        else if (toRestore != null)
        {
            toRestore.TurnOn();
        }
    }
}
