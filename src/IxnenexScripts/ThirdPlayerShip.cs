/*
 * On a special press with more than 9.9 charges, clears the charges, notifies MasterLevelManager,
 * plays a sound and calls HealAll(1); with fewer charges nothing happens.
 */
using UnityEngine;

public class ThirdPlayerShip : MonoBehaviour
{
    private ShipControls sc;
    private MasterLevelManager lm;
    public AudioClip specialAudio;

    private void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    // Use this for initialization
    void Start()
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
            lm.HealAll(1);
        }
    }
}
