/*
 * An ally tile for the recordings screen. The ally comes from the indexX of the
 * GamepadMultirowMenuButton on the same object, so that component must be present. A static field
 * tracks the single enlarged tile shared across all instances. Gamepad selection changes scale
 * only while the parent menu is interactable, but a pointer press always does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecordingCharacterSelectionButton : MonoBehaviour , IPointerDownHandler{

    /// <summary>
    /// The tile most recently enlarged, across all instances. Each select or pointer press replaces
    /// it.
    /// </summary>
    private static RecordingCharacterSelectionButton active = null;
    public Image progressBar;
    public Image mainImage;
    // Use this for initialization
    void Awake()
    {
        AllyDescriptor.AType allyType = (AllyDescriptor.AType)GetComponent<GamepadMultirowMenuButton>().indexX;
        if (Session.getInstance().isAllyUnlocked(allyType))
        {
            Debug.Log("UNLOCK %: " + Session.getInstance().getCharacterUnlockPercentage(allyType));
            progressBar.fillAmount = Session.getInstance().getCharacterUnlockPercentage(allyType);
        } else
        {
            mainImage.color = Color.black;
            progressBar.transform.parent.gameObject.SetActive(false);
        }
    }

    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnSelect()
    {
        if (GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable) {
            transform.localScale = Vector3.one * 1.2f;
            if (active != null)
            {
                // Not forced, so the previous tile shrinks only while the menu is interactable.
                active.Deselect(false);
            }
            active = this;
        }
    }

    public void Deselect(bool force)
    {

        if (force ||GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable)
        {
            transform.localScale = Vector3.one;
        }
    }

    public void OnDeselect()
    {
    }

    /// <summary>
    /// A pointer press skips the interactable check and forces the previous tile back to normal
    /// size.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.2f;
        if (active != null)
        {
            active.Deselect(true);
        }
        active = this;
    }
}
