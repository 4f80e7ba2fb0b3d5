/*
 * Gives the ship a shield special that needs more than 9.9 charges. The special clears the
 * charges, notifies MasterLevelManager, plays a sound and runs ShowShield. Separately, every 2
 * seconds the ship deals 0.2 damage to each ally of this player whose health percentage is above
 * 0.1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SixthPlayerShip : MonoBehaviour

{
    private ShipControls sc;
    public GameObject shield;
    public AudioClip specialAudio;
    private MasterLevelManager lm;

    private float lastPing = 0;
    private float SHIELD_APPEAR_TIME = 0.3f;

    private void Awake()
    {
        shield.gameObject.SetActive(false);
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    // Use this for initialization
    void Start()
    {
        sc = GetComponent<ShipControls>(); 
        sc.onSpecialButtonPressed = new ShipControls.OnSpecial(OnSpecialUsed);                                 
    }
    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1,1,1);
            lm.specialCharges[sc.playerNum] = 0;
            lm.SpecialUsed(sc.playerNum);
            StartCoroutine(ShowShield());
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Time past 2 s is dropped on reset. For example, with 0.5 s frames the tick comes at 2.5
        // s, and the count then restarts from 0.
        lastPing += Time.deltaTime;

        if (lastPing > 2.0f)
        {
            for (int i = 0; i < lm.allies[sc.playerNum].Count; i++)
            {
                if (lm.allies[sc.playerNum][i].getHpPercentage() > 0.1f)
                {
                    lm.allies[sc.playerNum][i].GetComponent<Damageable>().TakeDamage(0.2f,false,true);
                }
            }
            lastPing = 0;
        }
    }

    /// <summary>
    /// The shield grows over SHIELD_APPEAR_TIME, holds for 1 s and shrinks over the same time.
    /// SmoothStep(1, 0, x) runs from 1 down to 0, so the second loop shrinks the shield. The scale
    /// is set exactly after each loop, because the loops stop before reaching their end value.
    /// </summary>
    private IEnumerator ShowShield()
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

        shield.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1.0f);
        t = 0;
        while (t < SHIELD_APPEAR_TIME)
        {
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(1, 0, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        shield.transform.localScale = Vector3.zero;
        shield.gameObject.SetActive(false);
    }
}
