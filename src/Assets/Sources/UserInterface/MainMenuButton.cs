/*
 * A Button that enlarges its label from 72 to 100 points while selected and restores it on
 * deselect. targetText must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : Button
{
    public Text targetText;

    public override void Select()
    {
        targetText.fontSize = 100;
        base.Select();
    }

    public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        targetText.fontSize = 72;
        base.OnDeselect(eventData);
    }
}
