/*
 * Drives a pooled shield's parent object. On enable the parent grows from zero to full scale over
 * 0.75 seconds. Each frame the parent moves along local x at 50 units per second while this
 * transform spins. It shrinks after 7 seconds and goes back to the pool after 8.
 */
using UnityEngine;

public class FifthShipShield : MonoBehaviour {

    private float lifetime;

    void OnEnable() {
        // Pooled objects are re-enabled rather than rebuilt, so the timer has to be reset here.
        lifetime = 0f;
        transform.parent.localScale = Vector3.zero;
        StartCoroutine(UIUtil.Rescale(transform.parent.gameObject, Vector3.one, 0.75f));
    } void Start () {
	}

	void Update () {
        transform.parent.Translate(50f * Time.deltaTime, 0f, 0f);
        transform.Rotate(0f, 0f, 25f * Time.deltaTime);
        lifetime += Time.deltaTime;
        if (lifetime > 7f) {
            StartCoroutine(UIUtil.Rescale(transform.parent.gameObject, Vector3.zero, 0.9f));
        }
        if (lifetime > 8f) {
            IxnenexPoolManager.Return(transform.parent.gameObject);
        }
	}
}
