/*
 * A text tooltip that follows a pickup's transform at a fixed offset and destroys itself once that
 * transform is gone. Init sets the target and text and starts hidden; ShowTooltip and HideTooltip
 * switch only the text object on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupTooltipUI : MonoBehaviour
{
    public Text tooltipText;
    public Vector3 offset = new Vector3(0f, 20f, 0f);

    private Transform target;

    public void Init(Transform _target, string text)
    {
        target = _target;
        tooltipText.text = text;
        HideTooltip();
    }

    public void ShowTooltip()
    {
        tooltipText.gameObject.SetActive(true);
        Follow();
    }

    public void HideTooltip()
    {
        tooltipText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (target == null)
        {
            // The pickup is gone
            Destroy(gameObject);
            return;
        }
        Follow();
    }

    void Follow()
    {
        if (target != null)
        {
            transform.position = target.position + offset;
        }
    }
}
