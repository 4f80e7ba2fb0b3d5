/*
 * On a special press with more than 9.9 charges, clears the charges, notifies MasterLevelManager,
 * plays a sound and starts the counter-measure shot routine; with fewer charges nothing happens.
 */
using UnityEngine;

public class SecondPlayerShip : MonoBehaviour
{
    private ShipControls sc;
    public AudioClip specialAudio;
    private MasterLevelManager lm;
    public UbhShotCtrl counterMeasureDispenser;

    private void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    private void Start()
    {
        sc = GetComponent<ShipControls>();
        // Replaces any earlier special handler on ShipControls.
        sc.onSpecialButtonPressed = new ShipControls.OnSpecial(OnSpecialUsed);
    }

    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            lm.specialCharges[sc.playerNum] = 0;
            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1);
            counterMeasureDispenser.StartShotRoutine();
        }
    }
}
