/*
 * Drives a single-column UI menu from one Rewired player's gamepad. Vertical stick input moves an
 * index through the buttons array and wraps at both ends. Horizontal input nudges a focused
 * Slider. The fire, pause and special buttons click a Button, flip a Toggle or raise the
 * UnityEvents. RepositionIndicator is where the current Selectable gets selected and the indicator
 * is moved and resized, and navigation, SetIndex and mouse selection all go through it. Enabling
 * the component or calling TurnOn only arms the menu; the next Update makes it interactable, so
 * input is read starting the frame after that.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.Events;

public class GamepadMenu : MonoBehaviour
{
    /// <summary>
    /// Used for the Rewired player lookup and for every PlayerInputAxes name lookup. Nothing in
    /// this class assigns it, so it stays 0.
    /// </summary>
    private int pNum;
    [HideInInspector]
    public bool interactable = false;
    /// <summary>
    /// A pending request to become interactable, which the next Update consumes.
    /// </summary>
    private bool turnOn = false;
    private Player inputHandler;
    public Selector selector;
    public Selectable[] buttons;
    private int index = 0;

    public RectTransform selectionIndicator;
    public UnityEvent onPauseButton;
    public UnityEvent onBackButton;

    private int reposition = 2;

    /// <summary>
    /// Selects buttons[index] through the UI event system, snaps the indicator to that button's
    /// position and has the Selector fit the button's width. index must be a valid position in
    /// buttons.
    /// </summary>
    public void RepositionIndicator(bool playSound)
    {
        if (playSound)
        {
            MusicHolder.instance.PlayButtonConfirm();
        }
        Debug.Log("Trying to select index " + index + " at " + this.gameObject.name);
        buttons[index].Select();
        Debug.Log("Trying to reposition indicator at index " + index + " at " + this.gameObject.name);
        selectionIndicator.position = (buttons[index].transform as RectTransform).position;
        selector.Adjust((buttons[index].transform as RectTransform).rect.width);
    }

    /// <summary>
    /// Re-arms on every enable. Clearing interactable keeps a press in this frame from firing an
    /// item, and turnOn makes the next Update reselect the current index.
    /// </summary>
    private void OnEnable()
    {
        interactable = false;
        turnOn = true;
        inputHandler = ReInput.players.GetPlayer(pNum);
        reposition = 2;
    }

    // Use this for initialization
    void Start()
    {
    }

    private bool axisBusyUp = false;
    private bool axisBusyDown = false;

    public void SetIndex(int newIndex)
    {
        index = newIndex;
        RepositionIndicator(false);
    }

    /// <summary>
    /// A countdown in unscaled seconds. The stick is read only once it reaches about zero, which
    /// paces repeats while a direction is held.
    /// </summary>
    float buttonPressDelay = 0;

    private const float BUTTON_SENSITIVITY_DELAY = 0.25f;
    private const float SLIDER_SENSITIVITY_DELAY = 0.2f;

    // Update is called once per frame
    void Update()
    {
        // The first Update after OnEnable or TurnOn consumes turnOn, enables input and reselects
        // the current item silently. It then returns, so no input is handled in that frame.
        if (!interactable)
        {
            if (turnOn)
            {
                turnOn = false;
                interactable = true;
                RepositionIndicator(false);
            }
            return;
        }
        // Unscaled time keeps navigation running while timeScale is 0.
        buttonPressDelay -= Time.unscaledDeltaTime;
        if (buttonPressDelay <= 0.01f)
        {
            float axisValueV = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(pNum));
            // Stick up (positive) goes to the previous item, and from index 0 it wraps to the last
            // one: with 4 buttons, 0 becomes 3.
            if (axisValueV > 0.1f)
            {
                if (!axisBusyUp)
                {
                    index = index - 1;
                    if (index < 0)
                    {
                        index = buttons.Length - 1;
                    }

                    RepositionIndicator(true);
                }
                // Set even when the move is skipped, so a held direction repeats every 0.25 s.
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
            }
            else if (axisValueV < -0.1f)
            {
                if (!axisBusyDown)
                {
                    index = index + 1;
                    if (index >= buttons.Length)
                    {
                        index = 0;
                    }
                    RepositionIndicator(true);
                }
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
            }

            // Read in the same pass as the vertical axis, so a diagonal can both move the cursor
            // and change a slider.
            float axisValueH = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(pNum));
            if (axisValueH > 0.1f)
            {
                if (buttons[index] is Slider)
                {
                    Slider tempSlider = (buttons[index] as Slider);
                    // The step is a tenth of the slider's range: a 0..1 slider moves 0.1 per tick,
                    // and a whole-number slider moves 1. The Slider clamps the result to its
                    // range.
                    float incr = (tempSlider.maxValue - tempSlider.minValue) / 10;
                    if (tempSlider.wholeNumbers)
                    {
                        incr = 1;
                    }
                    tempSlider.value += incr;
                }
                // Replaces the 0.25 s set by a vertical move in the same pass, and is applied even
                // when the item isn't a slider.
                buttonPressDelay = SLIDER_SENSITIVITY_DELAY;
            }
            else if (axisValueH < -0.1f)
            {
                if (buttons[index] is Slider)
                {
                    Slider tempSlider = (buttons[index] as Slider);
                    float decr = (tempSlider.maxValue - tempSlider.minValue) / 10;
                    if (tempSlider.wholeNumbers)
                    {
                        decr = 1;
                    }
                    tempSlider.value -= decr;
                }
                buttonPressDelay = SLIDER_SENSITIVITY_DELAY;
            }
        }
        if (interactable)
        {
            // Fire, pause and special are checked in that order, and only one is handled per
            // frame. Fire clicks a Button or flips a Toggle; other Selectables are ignored.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFireButtonName(pNum)))
            {
                Debug.Log("Invoking button " + index + " name: " + this.gameObject.name + " bname:" + buttons[index].name);

                if (buttons[index] is Button)
                {
                    (buttons[index] as Button).onClick.Invoke();
                }
                else if (buttons[index] is Toggle)
                {
                    (buttons[index] as Toggle).isOn = !(buttons[index] as Toggle).isOn;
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
                    MusicHolder.instance.PlayButtonConfirm();
                    onBackButton.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Takes the index as given and plays the confirm sound, unlike SetIndex.
    /// </summary>
    public void SelectedByMouse(int _index)
    {
        index = _index;
        RepositionIndicator(true);
    }

    /// <summary>
    /// Only requests activation; interactable turns true on the next Update.
    /// </summary>
    public void TurnOn()
    {
        turnOn = true;
    }

    /// <summary>
    /// Clears both flags, so Update stays idle until TurnOn is called or the component is
    /// re-enabled.
    /// </summary>
    public void TurnOff()
    {
        turnOn = false;
        interactable = false;
    }
}
