/*
 * Points an arrow at this object while it is outside the main orthographic camera's view, with the
 * arrow kept margin units inside each edge. Once the object comes into view, the arrow is hidden
 * and updates stop until Init is called again.
 */
using UnityEngine;

public class EnemyArrowWarning : MonoBehaviour
{
    public Transform arrow;
    // How far inside the screen edge the arrow stands
    public float margin = 10f;

    private bool warning;

    public void Init()
    {
        warning = true;
        UpdateArrow();
    }

    void Update()
    {
        if (warning)
        {
            UpdateArrow();
        }
    }

    void UpdateArrow()
    {
        Camera cam = Camera.main;
        Vector3 center = cam.transform.position;
        float halfH = cam.orthographicSize;
        // The half width comes from the half height and the screen's aspect. For example, size 5
        // at 1920x1080 gives about 8.9.
        float halfW = halfH * Screen.width / Screen.height;
        Vector3 d = transform.position - center;
        if (Mathf.Abs(d.x) <= halfW && Mathf.Abs(d.y) <= halfH)
        {
            // In view: the enemy speaks for itself
            warning = false;
            arrow.gameObject.SetActive(false);
            return;
        }
        arrow.gameObject.SetActive(true);
        arrow.position = new Vector3(center.x + Mathf.Clamp(d.x, -halfW + margin, halfW - margin),
            center.y + Mathf.Clamp(d.y, -halfH + margin, halfH - margin), transform.position.z);
        arrow.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
    }
}
