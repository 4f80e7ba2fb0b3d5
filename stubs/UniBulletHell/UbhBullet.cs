// Stand-in for Uni Bullet Hell: a fired bullet. Flies along its angle (0 = up, counter-clockwise), speeding up,
// waving sideways for the sine-wave shots, and goes back to the pool once its renderer has left the camera's
// view (or, never seen, after a while).
// p_playerNum and p_allyType (added by the project) name the side that fired it.
using UBlockhead;
using UnityEngine;

public class UbhBullet : MonoBehaviour
{
    private const float UNSEEN_LIFETIME = 10f;

    public int p_playerNum = -1;
    public BulletAllyType p_allyType = BulletAllyType.None;

    private bool m_isActive;
    private float m_speed;
    private float m_accelerationSpeed;
    private float m_waveSpeed;
    private float m_waveRangeSize;
    private float m_time;
    private bool m_seen;
    private Vector3 m_direction;
    private Vector3 m_linePosition;
    private Renderer m_renderer;

    public bool isActive
    {
        get { return m_isActive; }
    }

    public void Shot(float angle, float speed, float accelerationSpeed, float waveSpeed = 0f, float waveRangeSize = 0f)
    {
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
        m_direction = transform.up;
        m_linePosition = transform.position;
        m_speed = speed;
        m_accelerationSpeed = accelerationSpeed;
        m_waveSpeed = waveSpeed;
        m_waveRangeSize = waveRangeSize;
        m_time = 0f;
        m_seen = false;
        m_renderer = GetComponentInChildren<Renderer>();
        m_isActive = true;
    }

    public void OnFinishedShot()
    {
        m_isActive = false;
    }

    void Update()
    {
        if (!m_isActive)
        {
            return;
        }
        m_time += Time.deltaTime;
        m_speed += m_accelerationSpeed * Time.deltaTime;
        m_linePosition += m_direction * m_speed * Time.deltaTime;
        Vector3 side = new Vector3(-m_direction.y, m_direction.x);
        transform.position = m_linePosition + side * (Mathf.Sin(m_time * m_waveSpeed) * m_waveRangeSize);

        bool inView = m_renderer != null && m_renderer.isVisible;
        m_seen |= inView;
        if (!inView && (m_seen || m_time > UNSEEN_LIFETIME))
        {
            UbhObjectPool.instance.ReleaseBullet(this);
        }
    }
}
