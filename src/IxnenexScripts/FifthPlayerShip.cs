/*
 * Binds the ship's special button to OnSpecialUsed at Start. At the same time it gives the
 * player's allies an INVULNERABLE buff and attaches a pooled shield visual to each one. Using the
 * special needs more than 9.9 charge and spends 7.5 of it. It then notifies the level manager,
 * plays audio and a jump effect, and fires five shield projectiles in a fan.
 */
using UnityEngine;

public class FifthPlayerShip : MonoBehaviour
{

    ShipControls sc;
    MasterLevelManager lm;

    public AudioClip specialAudio;

    public GameObject shieldPrefab;

    public GameObject specialShieldEffect;

    private void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    private void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = new ShipControls.OnSpecial(OnSpecialUsed);

        // Starts at index 1, so the first entry of this player's ally list gets no buff or shield.
        for (int i = 1; i < lm.allies[sc.playerNum].Count; i++ ) {
            lm.allies[sc.playerNum][i].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, string.Empty, -1, null));

            GameObject shieldVisual = IxnenexPoolManager.Create(specialShieldEffect, transform.position, Quaternion.identity);
            shieldVisual.transform.SetParent(lm.allies[sc.playerNum][i].transform);
            // The shield keeps the ally's own local z so it layers with that ally.
            shieldVisual.transform.localPosition = new Vector3(0, 0, lm.allies[sc.playerNum][i].transform.localPosition.z);
            shieldVisual.transform.localScale = Vector3.one;
        }
    }

    public void OnSpecialUsed() {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            // For example, a charge of 10 leaves 2.5, so the next use needs the charge rebuilt
            // past 9.9.
            lm.specialCharges[sc.playerNum] -= 7.5f;
            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);
            IxnenexPoolManager.Create(EffectDirector.activeDirector.postJumpEffect, transform.position, Quaternion.identity);
            for (int i = 0; i < 5; i++)
            {
                // Angles step down by 22.5 from 45: 45, 22.5, 0, -22.5, -45, a fan symmetric
                // around zero.
                IxnenexPoolManager.Create(shieldPrefab, transform.position, Quaternion.Euler(0, 0, 45 - 22.5f * i));
            }
        }
    }
}
