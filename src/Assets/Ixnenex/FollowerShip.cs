/*
 * Makes this object trail a target at the offset it had when Refresh last ran. The motion is
 * smoothly damped and wobbles by up to 2 units on a sine and cosine path. RegisterTarget has to
 * set the target before Start, because Refresh reads its position. Once the main target is
 * destroyed or inactive, Update switches to the backup.
 */
using UnityEngine;

public class FollowerShip : MonoBehaviour {

    Transform target;
	private Transform backupTarget;
    private Vector3 velocity = Vector3.zero;
    private Vector3 initialDifference;
    private float lifeTime;

    void Awake () {
	}

    void Start() {
        Refresh();
    }

    void Update () {
        lifeTime += Time.deltaTime;
        if (target == null || target.transform == null || !target.gameObject.activeInHierarchy) {
            Debug.Log("Switching to backup target");
            Debug.Log(target);
            if (target != null) {
                Debug.Log(target.transform);
                Debug.Log(target.gameObject.activeInHierarchy);
            }
            target = backupTarget;
        }
        // The x wobble runs at twice the lifeTime rate and the y wobble at four times, with a
        // damping time of 0.025 seconds.
        transform.position = Vector3.SmoothDamp(transform.position, 
                                                target.position - initialDifference + new Vector3(2f * Mathf.Sin(lifeTime * 2f), 
                                                2f * Mathf.Cos(lifeTime * 4f)), ref velocity, 0.025f);
	}

    public void Refresh() {
        initialDifference = target.position - transform.position;
        // Random.Range with ints returns 10 to 19, so followers wobble out of phase with each
        // other.
        lifeTime += Random.Range(10, 20);
    }

    public void RegisterTarget(Transform _mainTarget, Transform _backupTarget) {
        target = _mainTarget;
		backupTarget = _backupTarget;
    }
}
