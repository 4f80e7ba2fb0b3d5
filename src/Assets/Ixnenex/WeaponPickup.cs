/*
 * Controls a pickup in the level. Init resets it for reuse, hooks up the tooltip and the callback
 * that decides whether a ship may take it, and grows it in from zero scale. Ship colliders
 * entering the trigger receive this pickup and open the animation and tooltip. When the last
 * overlap leaves, it closes and clears the pickup from every ship that marked it active. Finite
 * pickups drift left after 3 seconds, fade over their last 2, and go back to the pool at 17.5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

/// <summary>
/// Контроллер пикапов.
/// </summary>
public class WeaponPickup : MonoBehaviour {
    [HideInInspector]
    public GameObject pickupPrefab;

    public delegate bool OnObjectPickup(GameObject pickupPrefab, ShipControls pickingPlayerControls);

    public AudioClip[] pickupSounds;

    public BasicAnimation openAnimation;
    public BasicAnimation closeAnimation;
    public BonusShine activeShine;

    SpriteRenderer sr;
    OnObjectPickup pickupCallback;
    public PickupTooltipUI pickupUI;
    List<ShipControls> activePickupHolders = new List<ShipControls>();

    bool isActivePickup = false;
    /// <summary>
    /// Holders are tracked so OnTriggerExit2D can clear the pickup from each of them. List.Add
    /// doesn't check for duplicates, and Remove takes out only the first match.
    /// </summary>
    public void MarkPickupAsActive(ShipControls sc, bool isActive) {
        isActivePickup = isActive;
        if (isActive) {
            activePickupHolders.Add(sc);
        } else {
            activePickupHolders.Remove(sc);
        }
    }

	void Awake() {
	}

    void Start() {
    }

    public bool finite;
    float lifeTime = 0f;

    const float TOTAL_LIFETIME_FOR_FINITE_PICKUPS = 17.5f;

    void Update() {
        if (finite) {
            lifeTime += Time.deltaTime;
            // Fade example: at lifeTime 16.5 the alpha is SmoothStep(0, 1, 0.5), which is 0.5, and
            // it reaches 0 at 17.5.
            if (lifeTime > TOTAL_LIFETIME_FOR_FINITE_PICKUPS -2f && sr != null) {
                sr.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, (TOTAL_LIFETIME_FOR_FINITE_PICKUPS - lifeTime) / 2f));
            }
            if (lifeTime > 3f) {
                transform.Translate(-30f * Time.deltaTime, 0f, 0f);
            }
            if (lifeTime > TOTAL_LIFETIME_FOR_FINITE_PICKUPS) {
                IxnenexPoolManager.Return(gameObject);
            }
        }
    }

    IEnumerator Grow() {
        float t = 0f;
        while(t < 0.5f) {
            // Scale rises linearly from 0 to 1 over 0.5 seconds, with z left at 0. The assignment
            // after the loop sets the exact final scale, including z of 1.
            float lScale = (t / 0.5f);
            transform.localScale = new Vector3(lScale, lScale);
            t += Time.deltaTime;
            yield return null;
        }
        transform.localScale = Vector3.one;
    }

    bool alwaysShow = false;
    public void Init(OnObjectPickup _pickupCallback, GameObject _pickupPrefab, PickupTooltipUI _pickupUI, string _name, 
                     bool _finite, bool _alwaysShow) {
		alwaysShow = _alwaysShow;
        sr = GetComponent<SpriteRenderer>();
        if (sr != null) {
            // Restores full alpha, since an earlier finite lifetime of a pooled instance may have
            // faded it.
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1f);
        }
        finite = _finite;
        lifeTime = 0f;
        pickupUI = _pickupUI;
        pickupUI.Init(transform, _name);
        transform.localScale = Vector3.zero;
        StartCoroutine(Grow());
        pickupCallback = _pickupCallback;
        pickupPrefab = _pickupPrefab;
        // Enabling the close animation and resetting the overlap count puts a reused pickup back
        // in its closed state.
        if (openAnimation != null && closeAnimation != null) {
            openAnimation.enabled = false;
            closeAnimation.enabled = true;
        }
        triggersEntered = 0;

        if (alwaysShow) {
            if (pickupUI != null) {
                pickupUI.ShowTooltip();
            }
        }
    }

    public bool OnPickupApproved(ShipControls c) {
        // The callback decides acceptance. A false result leaves the pickup in place, and a null
        // callback always refuses.
        if (pickupCallback != null && pickupCallback.Invoke(pickupPrefab, c)) {
            IxnenexPoolManager.Create(EffectDirector.activeDirector.pickupEffectPrefab, transform.position, Quaternion.identity);
            MusicHandler.currentHandler.PlayRandomizedAudio(pickupSounds, 0.9f, 1f, 1f);
            Debug.Log("Picked it up successfully");
            if (pickupUI != null) {
                Destroy(pickupUI.gameObject);
            }
            Destroy(gameObject);
            return true;
        }
        return false;
    }

    int triggersEntered = 0;
    /// <summary>
    /// triggersEntered counts overlapping colliders, so the pickup closes only when the last one
    /// leaves.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider) {
        Debug.Log("Trigger entered");
        triggersEntered++;
        if (openAnimation != null && closeAnimation != null) {
            Debug.Log("Open animation enabled");
            closeAnimation.enabled = false;
            openAnimation.enabled = true;
            Debug.Log("?" + openAnimation.enabled);
            if (activeShine != null) {
                activeShine.Open();
            }
        }

        // The entering collider must carry ShipVisuals, and its ShipControls receives this pickup.
        collider.GetComponent<ShipVisuals>().sc.SetPickup(this);
        if (!alwaysShow) {
            if (pickupUI != null) {
                pickupUI.ShowTooltip();
            }
        }
    }

    void OnTriggerExit2D(Collider2D collider) {
        Debug.Log("Trigger exited");
        triggersEntered--;
        if (triggersEntered <= 0) 
        {
            if (openAnimation != null && closeAnimation != null) {
                Debug.Log("Open animation disabled");
                openAnimation.enabled = false;
                closeAnimation.enabled = true;
                if (activeShine != null) {
                    activeShine.Close();
                }
            }
            // Iterating backwards keeps indices valid should SetPickup remove entries from
            // activePickupHolders during the loop.
            for (int i = activePickupHolders.Count - 1; i >= 0; i--) {
                activePickupHolders[i].SetPickup(null);
            }

            // Tooltips of alwaysShow pickups stay visible, since Init already showed them.
            if (!alwaysShow) {
                if (pickupUI != null) {
                    pickupUI.HideTooltip();
                }
            }
        }
    }
}
