/*
 * Binds the ship's special button to OnSpecialUsed. When this player's charge exceeds 9.9, the
 * charge is reset to zero and a shield child is shown by a coroutine. ShowShield grows the shield
 * from zero to full scale over SHIELD_APPEAR_TIME with smoothstep easing, holds it for one second,
 * then shrinks it back and deactivates it. Awake hides the shield so it starts invisible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirstPlayerShip : MonoBehaviour
{

    ShipControls sc;
    public GameObject shield;
    MasterLevelManager lm;

    public AudioClip specialAudio;

    float SHIELD_APPEAR_TIME = 0.3f;

    private void Awake()
    {
        shield.gameObject.SetActive(false);
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    private void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = new ShipControls.OnSpecial(OnSpecialUsed);
    }

    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            // The whole charge is cleared, not just the 9.9 threshold.
            lm.specialCharges[sc.playerNum] = 0f;
            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);
            StartCoroutine(ShowShield());
        }
    }

    IEnumerator ShowShield()
    {
        shield.gameObject.SetActive(true);
        shield.transform.localScale = Vector3.zero;
        float t = 0;
        while (t < SHIELD_APPEAR_TIME)
        {
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        // t is sampled before it is advanced, so the last loop frame can stop short of full size;
        // this snaps the scale to one.
        shield.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1);
        t = 0;
        while (t < SHIELD_APPEAR_TIME)
        {
            // SmoothStep from 1 to 0 runs the same Lerp backwards, shrinking the shield over
            // another 0.3 seconds.
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(1, 0, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        shield.transform.localScale = Vector3.zero;
        shield.gameObject.SetActive(false);

    }

}
