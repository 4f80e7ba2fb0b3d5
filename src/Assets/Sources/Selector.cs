using UnityEngine;

public class Selector : MonoBehaviour
{
    // Room the cursor leaves around the selected item
    public float padding = 20f;

    public void Adjust(float width)
    {
        RectTransform rt = transform as RectTransform;
        rt.sizeDelta = new Vector2(width + padding, rt.sizeDelta.y);
    }
}
