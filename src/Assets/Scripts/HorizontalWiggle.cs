/*
 * Adds a sine/cosine wobble to where the object is drawn without letting it build up. Update
 * pushes the transform by the offset and OnRenderObject pulls it back by the same offset, so the
 * position other scripts set is unchanged between frames. The offset is applied in world space or
 * in the object's local space, depending on independentFromDirection.
 */
using System;
using UnityEngine;

public class HorizontalWiggle : MonoBehaviour
{
    private float lifeTime;

    public float horizontalShift = 2f;

    public float wiggleSpeed = 1f;

    public float verticalShift;

    public float maxRandomValue;

    public bool independentFromDirection;

    private Vector3 artisticShiftVector;

    void OnEnable()
    {
        // A random starting phase keeps copies that are enabled together from wiggling in step.
        lifeTime = UnityEngine.Random.Range(0f, maxRandomValue);
    }

    void Start()
    {

    }

    void Update()
    {
        lifeTime += Time.deltaTime;
        // x oscillates at 2·wiggleSpeed and y at 3·wiggleSpeed; with verticalShift left at 0 the
        // wobble is purely horizontal.
        artisticShiftVector = new Vector3(horizontalShift * Mathf.Sin(lifeTime * 2f * wiggleSpeed), verticalShift * Mathf.Cos(lifeTime * 3f * wiggleSpeed));
        if (independentFromDirection)
        {
            transform.position += artisticShiftVector;
        } else
        {
            transform.Translate(artisticShiftVector);
        }

    }

    void OnRenderObject()
    {
        if (independentFromDirection)
        {
            transform.position -= artisticShiftVector;
        }
        else
        {
            transform.Translate(-artisticShiftVector);
        }
    }
}
