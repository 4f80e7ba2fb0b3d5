/*
 * Drives one player's ship each frame from Rewired input; Init must run first to set the session,
 * input player, reposition callback and starting formation stage. Update refreshes the camera
 * bounds roughly every two seconds and stops for a dead or uncontrolled ship. When the game is
 * unpaused, it applies a small wobble, builds the movement vector, and moves the ship along each
 * axis with optional acceleration. It then clamps the ship to the shrunken camera bounds and sets
 * the engine scale from speedSum. The fire, formation, pickup and special buttons then dispatch to
 * registered callbacks. OnRenderObject removes the wobble again so it does not accumulate.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class ShipControls : MonoBehaviour {

    public delegate void OnDirectionChange();

    private const float BASE_PLAYER_ROTATION = -90;

    /// <summary>
    /// Last held direction per axis, -1, 0 or 1; a value near zero restarts the acceleration ramp.
    /// </summary>
    private float accelerationDX;
    private float accelerationDY;

    /// <summary>
    /// Phase of the wobble; Start seeds it with a whole number from 1 to 6, so ships begin at
    /// different phases.
    /// </summary>
    private float lifetime;

    public OnSpecial onSpecialButtonPressed;
    Session session;

    public int playerNum;
    public Player inputHandler;
    public WeaponPickup activePickup;

    private Vector3 engineScale;

    public float maxSpeed = 300f;
    /// <summary>
    /// Seconds that a held direction takes to ramp from zero to full speed when acceleration is
    /// enabled.
    /// </summary>
    public float ACCELERATION_TIME = .5f;

    public enum RepositionStage { ARRANGED_IN_HORIZONTAL_LINE, MIDDLE_POSITION, ARRANGED_IN_VERTICAL_LINE };

    /// <summary>
    /// Init sets MIDDLE_POSITION; RepositionFleet advances it.
    /// </summary>
    private RepositionStage currentStage;

    private OnReposition repositionCallback;

    public bool repositionInProgress;

    [HideInInspector]
    public bool canControl = true;

    const float MIN_ENGINE_SCALE = 0.3f;

    public List<OnDirectionChange> onLeftTurn = new List<OnDirectionChange>();
    public List<OnDirectionChange> onRightTurn = new List<OnDirectionChange>();
    public List<OnDirectionChange> onNoTurn = new List<OnDirectionChange>();
    private List<onShipFire> fireControls = new List<onShipFire>();

    Damageable mainShipComponent;

    /// <summary>
    /// Orthographic camera bounds shrunk by 15 units on each side, refreshed by RefreshBounds.
    /// </summary>
    Bounds cameraBounds;

    public Vector3 getEngineScale()
    {
        // A ship without control reports full engine scale regardless of its last speed.
        if (canControl)
        {
            return engineScale;
        }
        else
        {
            return Vector3.one;
        }
    }

    Vector3 artisticShiftVector = Vector3.zero;
    float lastBoundCheck = 10f;

    public void Init(int playerNum, OnReposition _repositionCallback) {
        session = Session.getInstance();
        // The engine starts at the minimum scale until Update computes a speed.
        engineScale = new Vector3(MIN_ENGINE_SCALE, MIN_ENGINE_SCALE, 1);
        inputHandler = ReInput.players.GetPlayer(playerNum);
        currentStage = RepositionStage.MIDDLE_POSITION;
        this.playerNum = playerNum;
        repositionCallback = _repositionCallback;
    }

    public void SetPickup(WeaponPickup _currentPickup)
    {
        Debug.Log("SetPickup call");
        // The previous pickup is unmarked before being replaced; passing null just clears the
        // active pickup.
        if (activePickup != null) {
            activePickup.MarkPickupAsActive(this, false);
        }
        activePickup = _currentPickup;
        if (activePickup != null && activePickup.gameObject != null && activePickup.transform != null)
        {
            activePickup.MarkPickupAsActive(this, true);
        }
    }

    public void ClearWeapons() {
        // Only the first WeaponRegistrator found among the children is removed per call.
        if (transform.GetComponentInChildren<WeaponRegistrator>() != null) {
            WeaponRegistrator previousGun = transform.GetComponentInChildren<WeaponRegistrator>();
            // Destroy is deferred until the end of the frame, so deactivating first stops the gun
            // immediately.
            previousGun.gameObject.SetActive(false);
            Destroy(previousGun.gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        RefreshBounds();
        inputHandler = ReInput.players.GetPlayer(playerNum);
        mainShipComponent = GetComponent<Damageable>();
        lifetime = Random.Range(1, 7);
    }

    private void RefreshBounds()
    {
        cameraBounds = UnityEngine.Camera.main.OrthographicBounds();
        cameraBounds.min += new Vector3(15, 15);
        cameraBounds.max -= new Vector3(15, 15);
        // Resetting the timer makes Update wait another two seconds before the next refresh.
        lastBoundCheck = 0;
    }

    private Vector3 movementVector = Vector3.zero;

    /// <summary>
    /// Each axis becomes 0 inside the dead zone, otherwise 1 or the stick's absolute value,
    /// depending on gamepadStickLimitsMovement. The sign is dropped here; direction is taken again
    /// in the Process methods.
    /// </summary>
    void CreateMovementVector() {
        float HStick = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(playerNum));
        if (Mathf.Abs(HStick) > PlayerInputAxes.DEAD_ZONE) {
            if (!session.settings.gamepadStickLimitsMovement[playerNum])
            {
                HStick = 1;
            } else
            {
                HStick = Mathf.Abs(HStick);
            }
        } else {
            HStick = 0;
        }

        float VStick = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(playerNum));
        if (Mathf.Abs(VStick) > PlayerInputAxes.DEAD_ZONE)
        {
            if (!session.settings.gamepadStickLimitsMovement[playerNum])
            {
                VStick = 1;
            }
            else
            {
                VStick = Mathf.Abs(VStick);
            }
        }
        else
        {
            VStick = 0;
        }
        movementVector = new Vector3(HStick, VStick);
        // Full input on both axes gives (1,1), magnitude 1.414, clamped to 1, so each axis is
        // about 0.707 and diagonals are not faster. An input of (0.3,0) caps at 0.3 and is
        // unchanged.
        movementVector = Vector3.ClampMagnitude(movementVector, Mathf.Min((HStick + VStick), 1));
    }

    public delegate void onShipFire();

    void Update () {

        // This runs before the early returns, so bounds keep refreshing while the ship is dead or
        // has no control.
        lastBoundCheck += Time.deltaTime;
        if (lastBoundCheck > 2 ) {
            RefreshBounds();
        }

        if (mainShipComponent.isDead) {
            return;
        }

        if (!canControl) {
            return;
        }

        if (!MasterLevelManager.activeManager.paused)
        {
            lifetime += Time.deltaTime;
            // The wobble is 0.5 units on x and 0.25 on y, on different frequencies.
            artisticShiftVector = new Vector3(0.5f * Mathf.Sin(lifetime * 2), 0.25f * Mathf.Cos(lifetime * 3));
            transform.position += artisticShiftVector;

            // speedSum collects one unit per axis at full speed, so it ranges from 0 to 2.
            speedSum = 0;
            CreateMovementVector();
            ProcessHorizontalMovement(Time.deltaTime);
            ProcessVerticalMovement(Time.deltaTime);
            CheckBorders();

            // For example, both axes at full speed give 2, clamped to 1, and no input gives the
            // floor of 0.3.
            float speedScale = Mathf.Max(MIN_ENGINE_SCALE, Mathf.Min(1f, speedSum));
            engineScale = new Vector3(speedScale, speedScale);

            // GetButton stays true while the button is held, so every fire callback runs each
            // frame; the other buttons react only on press.
            if (inputHandler.GetButton(PlayerInputAxes.GetFireButtonName(playerNum)))
            {
                for (int i = 0; i < fireControls.Count; i++)
                {
                    fireControls[i]();
                }
            }

            // A formation change is ignored while a reposition is in progress or when Init
            // received no callback.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFormationChangeButton(playerNum)) && !repositionInProgress && repositionCallback != null)
            {
                RepositionFleet();
            }

            if (inputHandler.GetButtonDown(PlayerInputAxes.GetPickupButton(playerNum)) && activePickup != null && activePickup.gameObject != null)
            {
                activePickup.OnPickupApproved(this);
            }

            if (inputHandler.GetButtonDown(PlayerInputAxes.GetSpecialButtonName(playerNum)))
            {
                if (onSpecialButtonPressed != null)
                {
                    onSpecialButtonPressed();
                }
            }
        }
        else {
            artisticShiftVector = Vector3.zero;
        }

        // Pause is checked outside the paused branch, so the same button can also unpause; it is
        // still skipped for dead or uncontrolled ships.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName(playerNum)))
        {
            MasterLevelManager.activeManager.togglePause(playerNum);
        }
    }

    private void RepositionFleet()
    {
        // Stages alternate MIDDLE_POSITION to ARRANGED_IN_HORIZONTAL_LINE and back.
        // ARRANGED_IN_VERTICAL_LINE also leads to the horizontal line, but this method never sets
        // it.
        if (currentStage == RepositionStage.MIDDLE_POSITION)
        {
            currentStage = RepositionStage.ARRANGED_IN_HORIZONTAL_LINE;
        }
        else if (currentStage == RepositionStage.ARRANGED_IN_VERTICAL_LINE)
        {
            currentStage = RepositionStage.ARRANGED_IN_HORIZONTAL_LINE;
        }
        else if (currentStage == RepositionStage.ARRANGED_IN_HORIZONTAL_LINE)
        {
            currentStage = RepositionStage.MIDDLE_POSITION;
        }
        repositionCallback(currentStage, this);
    }

    void FixedUpdate() {

    }

    float accelerationXStart;

    float speedSum;

    /// <summary>
    /// With acceleration enabled, speed scales by the held time divided by ACCELERATION_TIME,
    /// capped at 1. For example, holding for 0.25 seconds with 0.5 gives half speed.
    /// </summary>
    private void ProcessHorizontalMovement(float delta)
    {
        float Hstick = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(playerNum));
        if (session.settings.controlAcceleration[playerNum])
        {
            if (Mathf.Abs(Hstick) > PlayerInputAxes.DEAD_ZONE) // X
            {
                float direction = Mathf.Sign(Hstick);
                // The ramp restarts when there was no direction before or the stick has reversed
                // sign.
                if (Mathf.Abs(accelerationDX) < 0.1f || (accelerationDX < -0.1f && direction > 0.1f) || (accelerationDX > 0.1f && direction < -0.1f))
                {
                    accelerationXStart = 0;
                }

                accelerationDX = direction;
                accelerationXStart += delta;
            }
            else
            {
                accelerationXStart = 0;
                accelerationDX = 0;
            }

            if (Mathf.Abs(accelerationDX) > 0.1)
            {
                float timeScale = Mathf.Min(accelerationXStart / ACCELERATION_TIME, 1f);
                speedSum += timeScale;
                // movementVector.x supplies the magnitude and accelerationDX the sign.
                transform.position += new Vector3((getMaxSpeed() * delta * movementVector.x * accelerationDX * timeScale), 0, 0);
            }
        }
        else
        {
            if (Mathf.Abs(Hstick) > PlayerInputAxes.DEAD_ZONE) // X
            {
                if (!session.settings.gamepadStickLimitsMovement[playerNum])
                {
                    // With stick limiting on, the signed raw value multiplies the absolute value
                    // in movementVector.x. For example, a half-tilted stick gives 0.5 * 0.5 = 0.25
                    // of the maximum speed.
                    Hstick = Mathf.Sign(Hstick);
                }
                speedSum += 1;
                transform.position += new Vector3((getMaxSpeed() * Hstick * movementVector.x) * delta, 0, 0);
            }
        }
    }

    float accelerationYStart;

    private void ProcessVerticalMovement(float delta) {
        float Vstick = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(playerNum));
        if (session.settings.controlAcceleration[playerNum])
        {
            if (Mathf.Abs(Vstick) > PlayerInputAxes.DEAD_ZONE) // Y
            {
                float direction = Mathf.Sign(Vstick);
                if (Mathf.Abs(accelerationDY) < 0.1f || (accelerationDY < 0.1f && direction > 0.1f) || (accelerationDY > 0.1f && direction < -0.1f))
                {
                    accelerationYStart = 0;
                }

                accelerationDY = direction;
                accelerationYStart += delta;

                // In acceleration mode, positive vertical input calls onLeftTurn and negative
                // input calls onRightTurn on every held frame. No input calls onNoTurn each frame.
                if (direction > 0 && (onLeftTurn.Count > 0)) {
                    foreach (OnDirectionChange callback in onLeftTurn) {
                        callback();
                    }
                }
                else if (direction < 0 && (onRightTurn.Count > 0)) {
                    foreach (OnDirectionChange callback in onRightTurn) {
                        callback();
                    }
                }
            }
            else
            {
                if (onNoTurn.Count > 0) {
                    foreach (OnDirectionChange callback in onNoTurn) {
                        callback();
                    }
                }
                accelerationYStart = 0;
                accelerationDY = 0;
            }

            if (Mathf.Abs(accelerationDY) > 0.1f)
            {
                float timeScale = Mathf.Min(accelerationYStart / ACCELERATION_TIME, 1f);
                speedSum += timeScale;
                transform.position += new Vector3(0, getMaxSpeed() * delta * movementVector.y * accelerationDY * timeScale, 0);
            }

        }
        else
        {
            if (Mathf.Abs(Vstick) > PlayerInputAxes.DEAD_ZONE) // Y
            {
                if (!session.settings.gamepadStickLimitsMovement[playerNum])
                {
                    Vstick = Mathf.Sign(Vstick);
                }
                speedSum += 1;
                transform.position += new Vector3(0, getMaxSpeed() * movementVector.y * Vstick * delta, 0);
            }
        }
        
    }
    /// <summary>
    /// Effects apply in list order. MOVESPEED_CHANGE multiplies by 1 - value * time / maxtime; for
    /// example, value 0.5 with half its time left gives 0.75. MOVESPEED_CHANGE_ASSASSIN multiplies
    /// by 1 + value, and HEAVILY_ARMORED then takes 0.9 of the result.
    /// </summary>
    public float getMaxSpeed() {
        float currentMaxSpeed = maxSpeed;
        for (int i = 0; i < mainShipComponent.activeEffects.Count; i++) {
            if (mainShipComponent.activeEffects[i].buffType == BuffDebuff.TYPE.MOVESPEED_CHANGE) {
                currentMaxSpeed *= (1 - ((float)mainShipComponent.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY] * mainShipComponent.activeEffects[i].time / mainShipComponent.activeEffects[i].maxtime));
            }

            if (mainShipComponent.activeEffects[i].buffType == BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN) {
                currentMaxSpeed = (1+(float)mainShipComponent.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY]) * currentMaxSpeed;
            }
        }

        if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED)) {
            currentMaxSpeed *= 0.9f;
        }

        return currentMaxSpeed;
    }

    private void OnRenderObject() {
        if (canControl) {
            // This subtracts the offset added in Update, so the wobble shows only at render time.
            transform.position -= artisticShiftVector;
        }
    }

    public void DisableControls() {
        canControl = false;
        // Clears the last movement vector along with control.
        movementVector = Vector3.zero;
    }

    private void CheckBorders() {
        if (canControl) {
            // Clamping only happens while canControl is true, so uncontrolled ships may leave the
            // bounds.
            if (transform.position.x < cameraBounds.min.x) {
                transform.position = new Vector3(cameraBounds.min.x, transform.position.y, transform.position.z);
            }

            if (transform.position.x > cameraBounds.max.x) {
                transform.position = new Vector3(cameraBounds.max.x, transform.position.y, transform.position.z);
            }

            if (transform.position.y > cameraBounds.max.y) {
                transform.position = new Vector3(transform.position.x, cameraBounds.max.y, transform.position.z);
            }

            if (transform.position.y < cameraBounds.min.y) {
                transform.position = new Vector3(transform.position.x, cameraBounds.min.y, transform.position.z);
            }
        }
    }

    /// <summary>
    /// Each registered callback runs every frame the fire button is held; adding the same callback
    /// twice makes it run twice.
    /// </summary>
    public void AddFiringWeapon(onShipFire fireCallback)
    {
        fireControls.Add(fireCallback);
    }


    public void RemoveFiringWeapon(onShipFire fireCallback) {
        fireControls.Remove(fireCallback);
    }

    public void Weapon() {

    }

    public void EnableControl() {
        // Bounds are refreshed first, so clamping uses the current camera as soon as control
        // returns.
        RefreshBounds();
        canControl = true;
    }

    public delegate void OnReposition(RepositionStage stage, ShipControls controls);
    public delegate void OnSpecial();
}
