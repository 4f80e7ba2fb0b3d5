/*
 * Sets up a character status tile once, in Awake, from the Session. For an unlocked ally it fills
 * the progress bar with the unlock percentage and picks a sprite by unlock level. Otherwise it
 * hides the status image and the progress bar's parent. Nothing here updates the tile later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainScreenCharacterStatusButton : MonoBehaviour{

    public AllyDescriptor.AType currentAlly;
    public Image progressBar;
    public Image statusImage;
    public Sprite charBasicUnlocked;
    public Sprite charMiddleUnlocked;
    public Sprite charFullyUnlocked;

    private static MainScreenCharacterStatusButton active = null;
    // Use this for initialization


    void Awake()
    {
         if (Session.getInstance().isAllyUnlocked(currentAlly))
        {
            progressBar.fillAmount = Session.getInstance().getCharacterUnlockPercentage(currentAlly);
            // Statuses other than these three leave statusImage's sprite unchanged.
            switch (Session.getInstance().allyUnlockStatus[(int) currentAlly])
            {
                case AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC:
                    statusImage.sprite = charBasicUnlocked;
                    break;
                case AllyDescriptor.AllyUnlockStatus.KNOW_MORE:
                    statusImage.sprite = charMiddleUnlocked;
                    break;
                case AllyDescriptor.AllyUnlockStatus.KNOW_ALL:
                    statusImage.sprite = charFullyUnlocked;
                    break;
            }
        } else
        {
            statusImage.gameObject.SetActive(false);
            progressBar.transform.parent.gameObject.SetActive(false);
        }
    }

    void Start () {
		
	}


}
