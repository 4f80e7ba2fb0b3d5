/*
 * Holds the scene's shared effect prefabs and battle camera behind a static reference set in
 * Awake. CreateExplosion spawns a pooled explosion and a pooled smoke effect at the same spot.
 */
using UnityEngine;

public class EffectDirector : MonoBehaviour
{
    /// <summary>
    /// The last director to run Awake wins. Bosses and weapons read this directly, so it must be
    /// set before they use it.
    /// </summary>
    public static EffectDirector activeDirector;
    public AmplifyColorEffect amplifyEffect;
    public GameObject explosionPrefab;

    public GameObject silentExplosionPrefab;

    public GameObject smokePrefab;

    public GameObject comboEffect;

    public GameObject flamePrefab;

    public GameObject healthbarPrefab;

    public GameObject pickupEffectPrefab;

    public GameObject uiEffectLayer;

    public GameObject specialChargedEffect;

    public GameObject healedEffect;

    public GameObject enragedEffect;

    public GameObject shieldEffect;

    public GameObject postJumpEffect;

    public BattleCamera camera;

    void Awake()
    {
        activeDirector = this;
    }

    public void CreateExplosion(Vector3 position, Quaternion rotation)
    {
        IxnenexPoolManager.Create(explosionPrefab, position, rotation);
        IxnenexPoolManager.Create(smokePrefab, position, rotation);
    }
}
