/*
 * A grid version of the gamepad menu: rows of Selectables addressed by indexY (row) and indexX
 * (column), driven by one Rewired player. Each paced pass handles at most one stick direction,
 * with vertical first, and the column is clamped when the cursor enters a shorter row. Fire clicks
 * the focused Button, or plays a cancel sound if it isn't interactable. The pause, special and
 * pickup buttons raise their UnityEvents. TurnOn and TurnOff also show and hide the indicator, and
 * RepositionIndicator is forced during the first two Updates after each enable.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.Events;

public class GamepadMultiRowMenu : MonoBehaviour {
    /// <summary>
    /// Selects both the Rewired player and the PlayerInputAxes names, so each player's menu needs
    /// its own value.
    /// </summary>
    public int pNum;
    [HideInInspector]
    public bool interactable = false;
    [HideInInspector]
    public bool turnOn = false;
    private Player inputHandler;
    public Text title;
    public ButtonRow[] rows;
    private int indexX = 0;
    private int indexY = 0;

    public RectTransform selectionIndicator;
    public UnityEvent onPauseButton;
    public UnityEvent onBackButton;
    public UnityEvent onPickupButton;
    /// <summary>
    /// TurnOff reads this flag and TurnOn reads resetChoiceOnEnable; OnEnable reads neither.
    /// </summary>
    public bool hideIndicatorOnDisable = true;
    public bool resetChoiceOnEnable = true;

    /// <summary>
    /// The number of Updates left in which RepositionIndicator runs unconditionally. OnEnable sets
    /// it to 2.
    /// </summary>
    private int reposition = 2;                                   

    /// <summary>
    /// Serializable so the rows can be filled in the Inspector. Rows may differ in length, and
    /// navigation clamps or wraps per row.
    /// </summary>
    [System.Serializable]
    public class ButtonRow
    {
        public Selectable[] buttons;
    }

    private enum AXIS_ID
    {
        RIGHT = 0,
        LEFT = 1,
        UP = 2,
        DOWN = 3,
        NONE = 4,
    }

    /// <summary>
    /// Selects rows[indexY].buttons[indexX]. If an indicator is assigned, it is resized through its
    /// Selector component using the button's sizeDelta.x, then moved onto the button. Both indices
    /// must be valid.
    /// </summary>
    private void RepositionIndicator()
    {
        rows[indexY].buttons[indexX].Select();
        if (selectionIndicator != null)
        {
            selectionIndicator.GetComponent<Selector>().Adjust((rows[indexY].buttons[indexX].transform as RectTransform).sizeDelta.x);
            selectionIndicator.position = (rows[indexY].buttons[indexX].transform as RectTransform).position;
        }
    }

    private void OnEnable()
    {
        interactable = false;
        turnOn = true;
        inputHandler = ReInput.players.GetPlayer(pNum);
        reposition = 2;
    }

    // Use this for initialization
    void Start () {
    }
    

    float buttonPressDelay = 0;


    private const float BUTTON_SENSITIVITY_DELAY = 0.25f;
    private const float SLIDER_SENSITIVITY_DELAY = 0.2f;

    // Update is called once per frame
    void Update()
    {
        // Runs even while the menu isn't interactable, so the selection is reapplied during the
        // first two frames after OnEnable.
        if (reposition > 0)
        {
            RepositionIndicator();
            reposition--;
        }
        if (!interactable)
        {
            if (turnOn)
            {
                turnOn = false;
                interactable = true;
                RepositionIndicator();
            }
            return;
        }
        buttonPressDelay -= Time.unscaledDeltaTime;
        if (buttonPressDelay <= 0.01f)
        {
            float axisValueV = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(pNum));
            float axisValueH = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(pNum));
            // In this else-if chain up beats down, down beats right and right beats left, so a
            // diagonal moves only vertically.
            if (axisValueV > 0.1f)
            {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexY = indexY - 1;
                if (indexY < 0)
                {
                     indexY = rows.Length - 1;
                }

                // Clamps the column when the new row is shorter: at indexX 3, moving into a
                // 2-button row lands on column 1. indexX is kept when the new row is long enough.
                if (rows[indexY].buttons.Length <= indexX)
                {
                    indexX = rows[indexY].buttons.Length - 1;
                }

                RepositionIndicator();
            }
            else if (axisValueV < -0.1f)
            {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexY = indexY + 1;
                if (indexY >= rows.Length)
                {
                    indexY = 0;
                }

                if (rows[indexY].buttons.Length <= indexX)
                {
                    indexX = rows[indexY].buttons.Length - 1;
                }

                RepositionIndicator();
            }
            else if (axisValueH > 0.1f)
            {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                // Horizontal moves wrap within the current row only.
                indexX = indexX + 1;
                if (indexX >= rows[indexY].buttons.Length)
                {
                    indexX = 0;
                }
                RepositionIndicator();
            }
            else if (axisValueH < -0.1f)
            {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexX = indexX - 1;
                if (indexX < 0)
                {
                    indexX = rows[indexY].buttons.Length - 1;
                }
                RepositionIndicator();
            }
            
        }
        if (interactable)
        {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFireButtonName(pNum)))
            {
                // Treats the focused item as a Button. A non-interactable one gets a cancel sound
                // instead of a click.
                if ((rows[indexY].buttons[indexX] as Button).interactable)
                {
                    (rows[indexY].buttons[indexX] as Button).onClick.Invoke();
                }
                else
                {
                    MusicHolder.instance.PlayButtonCancel();
                }
            }
            else
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName(pNum)))
            {
                if (onPauseButton != null)
                {
                    MusicHolder.instance.PlayButtonConfirm();
                    onPauseButton.Invoke();
                }
            }
            else
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetSpecialButtonName(pNum)))
            {
                if (onBackButton != null)
                {
                    Debug.Log("Back button pressed by " + pNum + ": " + gameObject.name);
                    MusicHolder.instance.PlayButtonConfirm();
                    onBackButton.Invoke();
                }
            }
            else
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetPickupButton(pNum)))
            {
                if (onPickupButton != null)
                {
                    MusicHolder.instance.PlayButtonConfirm();
                    onPickupButton.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Called by GamepadMultirowMenuButton on pointer selection. Unlike the single-column menu, no
    /// sound plays here.
    /// </summary>
    public void SelectedByMouse(int _indexX, int _indexY)
    {
        indexX = _indexX;
        indexY = _indexY;
        RepositionIndicator();
    }

    /// <summary>
    /// Requests activation for the next Update and shows the indicator. With resetChoiceOnEnable
    /// the cursor returns to the top-left item, which that Update then selects.
    /// </summary>
    public void TurnOn()
    {
        turnOn = true;
        if (selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(true);
        }
        if (resetChoiceOnEnable)
        {
            indexX = 0;
            indexY = 0;
        }
    }

    /// <summary>
    /// Stops input at once. The indicator is hidden only when hideIndicatorOnDisable is set.
    /// </summary>
    public void TurnOff()
    {
        turnOn = false;
        interactable = false;
        if (hideIndicatorOnDisable && selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(false);
        }
    }
}
