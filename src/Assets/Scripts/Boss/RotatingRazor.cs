/*
 * Moves a razor hazard from a start point to a target on an eased path, then sends it along its
 * facing direction while its top part spins. Both speeds ramp up, and every change of heading cuts
 * them back. Death creates an explosion and returns the object to the pool.
 */
using UnityEngine;

public class RotatingRazor : MonoBehaviour {

    public GameObject razorTop;
    public Damageable damageable;

    private bool razorTopRotating;
    private const float MAX_ROTATING_SPEED = 360f;
    private const float MAX_MOVE_SPEED = 600f;
    private float rotatingSpeed;
    private float moveSpeed;
    private const float SPEED_CHANGE_PER_SECOND = 150f;
    private Quaternion direction;
    
    private Vector3 startPos;
    private Vector3 targetPos;
    private float lifeTime;
    private float takePositionTime;

    
    void Start () {
		
	}

    /// <summary>
    /// Init does not zero the speeds. The random heading lowers them by 150 and 45, floored at
    /// zero, so values left from an earlier use carry over reduced.
    /// </summary>
    public void Init(float startx, float starty, float targetx, float targety, float _takePositionTime = 2f) {
        startPos = new Vector3(startx, starty);
        targetPos = new Vector3(targetx, targety);
        razorTopRotating = false;
        generateDirection();
        damageable.Init();
        damageable.deathCallbacks.Add(HandleDeath);
        lifeTime = 0f;
        takePositionTime = _takePositionTime;
        transform.localScale = Vector3.one;
    }
	
	// Update is called once per frame
	void Update () {
        if (lifeTime < takePositionTime) {
            // Once lifeTime passes takePositionTime, the razor snaps to the target and starts
            // spinning.
            transform.position = Vector3.Lerp(startPos, targetPos, Mathf.SmoothStep(0f, 1f, lifeTime / takePositionTime));
            lifeTime += Time.deltaTime;
            if (lifeTime > takePositionTime) {
                razorTopRotating = true;
                transform.position = targetPos;
            }
        }
        
        if (razorTopRotating) {
            Vector3 lastPos = transform.position;
            // Spin gains 90°/s per second, reaching 360°/s in about 4 s; movement gains 150 per
            // second, reaching 600 in 4 s.
            if (rotatingSpeed < MAX_ROTATING_SPEED)
                rotatingSpeed += Time.deltaTime * (MAX_ROTATING_SPEED / 4f);
            if (moveSpeed < MAX_MOVE_SPEED)
                moveSpeed += Time.deltaTime * (SPEED_CHANGE_PER_SECOND);
            razorTop.transform.Rotate(0f, 0f, rotatingSpeed * Time.deltaTime);
            bool generateNewDirection = false;
            transform.Translate(moveSpeed * Time.deltaTime, 0f, 0f);
            // Leaving the ±300 by ±165 box undoes this frame's move and turns the razor 45°,
            // cutting movement by 75 and spin by 22.5.
            if (transform.position.x < -300f || transform.position.x > 300f
                || transform.position.y > 165f || transform.position.y < -165f) {
                transform.position = lastPos;
                generateNewDirection = true;
            }
            if (generateNewDirection)
                generateDirection(false);
        }
	}

    private void generateDirection(bool random = true) {
        if (random) {
            direction = UIUtil.RandomAngle();
            transform.rotation = direction;
            moveSpeed = Mathf.Max(0f, moveSpeed - SPEED_CHANGE_PER_SECOND);
            rotatingSpeed = Mathf.Max(0f, rotatingSpeed - (MAX_ROTATING_SPEED / 8f));
        }
        else {
            transform.Rotate(0f, 0f, 45f);
            moveSpeed = Mathf.Max(0f, moveSpeed - (MAX_MOVE_SPEED / 8f));
            rotatingSpeed = Mathf.Max(0f, rotatingSpeed - (MAX_ROTATING_SPEED / 16f));
        }
    }

    public void HandleDeath(GameObject deadObject) {
        EffectDirector.activeDirector.CreateExplosion(transform.position, UIUtil.RandomAngle());

        IxnenexPoolManager.Return(gameObject);
    }
}
