/// <summary>
/// Maps player controls to named input actions and turns an action name into display text for the
/// controller each player last used. The per-player getters return the same action name whatever
/// player number is passed, so ShipControls separates players only through the Rewired Player it
/// queries. GetButtonIconName picks keyboard key names, translated movement labels or Xbox sprite
/// tags by controller type. With several players it concatenates their entries, putting a slash
/// only after the first.
/// </summary>
public class PlayerInputAxes {

    public static readonly string AXIS_SUBMIT = "Submit";

    /// <summary>
    /// Two blocks of six names, one block per player, in the order of the HORIZONTAL to PICKUP
    /// indices below.
    /// </summary>
    public static readonly string[] AXIS_NAMES = new string[]{
        "P1_Horizontal",
        "P1_Vertical",
        "P1_Fire",
        "P1_Speacial",
        "P1_Reposition",
        "P1_Pickup",
        "P2_Horizontal",
        "P2_Vertical",
        "P2_Fire",
        "P2_Speacial",
        "P2_Reposition",
        "P2_Pickup"
    };

    public const int TOTAL_CONTROLS = 6;
    public const int HORIZONTAL = 0;
    public const int VERTICAL = 1;
    public const int FIRE = 2;
    public const int SPECIAL = 3;
    public const int REPOSITION = 4;
    public const int PICKUP = 5;
    /// <summary>
    /// ShipControls treats stick values whose absolute value is at or below 0.1 as no input.
    /// </summary>
    public const float DEAD_ZONE = 0.1f;

    /// <summary>
    /// playerNum is not used; each getter returns a fixed action name.
    /// </summary>
    public static string GetHMovementAxis(int playerNum) {
        return "Move Horizontal";
    }

    public static string GetVMovementAxis(int playerNum) {
        return "Move Vertical";
    }

    public static string GetFireButtonName(int playerNum) {
        return "Attack";
    }

    public static string GetSpecialButtonName(int playerNum) {
        return "Special";
    }

    public static string GetPauseButtonName(int playerNum) {
        return "Pause";
    }

    public static string GetPickupButton(int playerNum) {
        return "Pickup";
    }

    public static string GetFormationChangeButton(int playerNum) {
        return "Formation Change";
    }

    /// <summary>
    /// Only these five names get text; "Move Vertical", "Pause" and any other name give an empty
    /// string.
    /// </summary>
    private static string GetXboxKeyNames(string keyName) {
        if (keyName == "Move Horizontal") {
            return TranslationHandler.Translate("d_pad");
        }
        if (keyName == "Attack") {
            return "<sprite name=\"xbox_a\">";
        }
        if (keyName == "Special") {
            return "<sprite name=\"xbox_b\">";
        }
        if (keyName == "Pickup") {
            return "<sprite name=\"xbox_y\">";
        }
        if (keyName == "Formation Change") {
            return "<sprite name=\"xbox_x\">";
        }
        return string.Empty;
    }

    /// <summary>
    /// Expects at least one player; the single-player branch reads index 0 directly.
    /// </summary>
    public static string GetButtonIconName(string keyName, Rewired.Player[] playerInputs) {
        if (playerInputs.Length > 1) {
            string iconNames = string.Empty;
            for (int j = 0; j < playerInputs.Length; j++) {
                Rewired.Controller currentController = playerInputs[j].controllers.GetLastActiveController();
                if (currentController == null) {
                    // With no last active controller, player j falls back to the keyboard looked
                    // up with id j + 1.
                    currentController = playerInputs[j].controllers.GetController<Rewired.Keyboard>(j + 1); //hack

                }
                switch (currentController.type) {
                    case Rewired.ControllerType.Mouse:
                    case Rewired.ControllerType.Keyboard:
                        // Keyboard movement is labelled per player: the first player gets the WASD
                        // text, later players the arrow-keys text.
                        if (keyName == "Move Horizontal") {
                            if (j == 0) {
                                iconNames += TranslationHandler.Translate("wasd");
                            } else {
                                iconNames += TranslationHandler.Translate("arrow_keys");
                            }
                        } else {
                            // Shows the enum name of the key bound to the action in the first
                            // category-0 map of this controller.
                            Rewired.KeyboardKeyCode code = playerInputs[j].controllers.maps.GetFirstMapInCategory(currentController, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode;
                            iconNames += code.ToString();
                        }
                        break;
                    case Rewired.ControllerType.Joystick:
                        iconNames += GetXboxKeyNames(keyName);
                        break;
                    default:
                        break;
                }
                // For example, a keyboard first player and a joystick second produce the key name,
                // a slash, then the Xbox sprite tag.
                if (j == 0) {
                    iconNames += "/";
                }
            }
            return iconNames;
        } else {
            Rewired.Controller currentController = playerInputs[0].controllers.GetLastActiveController();
            if (currentController == null) {
                currentController = playerInputs[0].controllers.GetController<Rewired.Keyboard>(0);
            }
            switch (currentController.type) {
                case Rewired.ControllerType.Mouse:
                case Rewired.ControllerType.Keyboard:
                    if (keyName == "Move Horizontal") {
                        // A single keyboard player is shown both movement schemes, joined by a
                        // slash.
                        return TranslationHandler.Translate("wasd") + "/" + TranslationHandler.Translate("arrow_keys");
                    } else {
                        Rewired.KeyboardKeyCode code = playerInputs[0].controllers.maps.GetFirstMapInCategory(currentController, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode;
                        return code.ToString();
                    }
                case Rewired.ControllerType.Joystick:
                    return GetXboxKeyNames(keyName);
                // Controller types other than mouse, keyboard and joystick fall through to the
                // empty string.
                default:
                    break;
            }
        }
        return string.Empty;
    }
}
