/*
 * The portrait button for one ally in the relation view. SetAlly sets the portrait, stores the
 * ally index and a selection callback, and either blacks out a locked ally or spreads
 * heartFillPercentage across the heart images. OnSelect enlarges the button and reports charIndex
 * through the callback; OnDeselect restores the scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterRelationButton : MonoBehaviour {
    public int charIndex;
    public Image charImage;
    public delegate void OnAllySelect(int allyIdx);

    OnAllySelect activeCallback = null;

    public Image[] heartFills;
    
	public void OnSelect () {
        transform.localScale = Vector3.one * 1.2f;
        if (activeCallback != null)
        {
            activeCallback(charIndex);
        }
    }

    public void SetAlly(AllyDescriptor.AType aType, DialogBox db, string portraitName, OnAllySelect _onAllySelect, float heartFillPercentage)
    {
        activeCallback = _onAllySelect;
        charImage.sprite = db.getPortrait(portraitName);
        charIndex = (int)aType;
        // A locked ally shows as a black silhouette with no hearts.
        if (Session.getInstance().allyUnlockStatus[(int)aType] == AllyDescriptor.AllyUnlockStatus.LOCKED)
        {
            charImage.color = Color.black;
            for (int i = 0; i < heartFills.Length; i++)
            {
                heartFills[i].gameObject.SetActive(false);
            }
        } else
        {
            charImage.color = Color.white;
            // Each heart covers an equal share of the range. With 3 hearts and 0.5, the fills are
            // 1, 0.5 and 0: the second heart covers 1/3..2/3, and (0.5 - 0.333) / 0.333 = 0.5.
            float fillUnit = 1.0f / heartFills.Length;
            for (int i = 0; i < heartFills.Length; i++)
            {
                
                if (heartFillPercentage > (float)(i + 1) / heartFills.Length)
                {
                    heartFills[i].fillAmount = 1.0f;
                }
                else if (heartFillPercentage > fillUnit * i)
                {
                    heartFills[i].fillAmount = (heartFillPercentage - (fillUnit * i))/fillUnit;

                } else
                {
                    heartFills[i].fillAmount = 0.0f;
                }
            }
        }
    }

    public void OnDeselect () {
        transform.localScale = Vector3.one;
	}
}
