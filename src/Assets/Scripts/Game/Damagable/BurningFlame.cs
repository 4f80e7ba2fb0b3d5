/*
 * Attaches a flame sprite to a parent renderer, copying the parent's scale and sorting layer and
 * drawing one order above it.
 */
using UnityEngine;

public class BurningFlame : MonoBehaviour
{
    private SpriteRenderer sr;

    public void Init(SpriteRenderer parentRenderer)
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }

        transform.parent = parentRenderer.transform;
        transform.localScale = transform.parent.localScale;

        sr.sortingLayerID = parentRenderer.sortingLayerID;
        sr.sortingOrder = parentRenderer.sortingOrder + 1;
    }
}
