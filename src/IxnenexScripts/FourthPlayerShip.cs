/*
 * Gives the ship a special that costs 5 charges. It plays a sound, leaves a jump effect at the old
 * spot, moves the ship 100 units along x and drops a damaging explosion at the new spot. It also
 * makes every ally of this player invulnerable for FLAMESHIELD_DURATION and animates the flame
 * shield. A press with fewer than 5 charges does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FourthPlayerShip : MonoBehaviour

{
    private const float FLAMESHIELD_DURATION = 1f;
    private ShipControls sc;
    private MasterLevelManager lm;
    public GameObject flameShield;
    public GameObject damagingExplosionPrefab;
    public AudioClip specialAudio;

    private void Awake()
    {
        // Needs a scene object named EventSystem that carries a MasterLevelManager.
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        flameShield.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {
        sc = GetComponent<ShipControls>();
        // This assignment replaces any handler already set on ShipControls.
        sc.onSpecialButtonPressed = new ShipControls.OnSpecial(OnSpecialUsed);
	}

    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] >= 5)
        {
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1);
            lm.specialCharges[sc.playerNum] -= 5;
            lm.SpecialUsed(sc.playerNum);
            IxnenexPoolManager.Create(EffectDirector.activeDirector.postJumpEffect, transform.position, Quaternion.identity);
            // sc sits on this same object, so this line moves this transform. The jump effect
            // above used the old position, and the explosion below reads the new one.
            sc.transform.position += new Vector3(100f, 0);
            GameObject newBullet = IxnenexPoolManager.Create(damagingExplosionPrefab, transform.position, UIUtil.RandomAngle());
            // The damage is 3, scaled by the session's PLAYER modifiers for this player.
            newBullet.GetComponent<DamagingBullet>().damage = 3f * Session.getInstance().getDamageModifiers(sc.playerNum, AllyDescriptor.AType.PLAYER);
            
            for (int i = 0; i < lm.allies[sc.playerNum].Count; i++)
            {
                lm.allies[sc.playerNum][i].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE,
                    new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, string.Empty, FLAMESHIELD_DURATION, null));
            }

            StartCoroutine(ShowFlameShield());
        }
    }
    /// <summary>
    /// The shield grows over 0.25 s, holds for 0.5 s and shrinks over 0.25 s, about the 1 s of
    /// FLAMESHIELD_DURATION. Mathf.SmoothStep clamps its input, so a last frame that pushes t past
    /// 0.25 still ends at full or zero scale.
    /// </summary>
    private IEnumerator ShowFlameShield()
    {
        flameShield.gameObject.SetActive(true);
        flameShield.transform.localScale = Vector3.zero;
        float t = 0;
        while (t<0.25f)
        {
            t += Time.deltaTime;
            flameShield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t/0.25f));
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        t = 0;
        while (t < 0.25f)
        {
            t += Time.deltaTime;
            flameShield.transform.localScale = Vector3.Lerp(Vector3.one,Vector3.zero, Mathf.SmoothStep(0, 1, t / 0.25f));
            yield return null;
        }
        flameShield.gameObject.SetActive(false); 
    }
}
