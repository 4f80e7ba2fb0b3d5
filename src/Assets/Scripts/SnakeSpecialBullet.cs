/*
 * Grows a special bullet from zero to full scale while pinned to a parent transform, then sets it
 * flying along its local up axis until it passes x 700, where it goes back to the pool. Init must
 * run first to set the parent and start the Prepare coroutine; the SNAKE_FASTER_SPECIAL_BULLET
 * pickup doubles speed and halves growth time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UBlockhead;

public class SnakeSpecialBullet : MonoBehaviour
{
    float SCALE_TIME = 2.5f;

    bool flying;
    float speed;
    Transform parentTransform;

    public void Init(Transform _parentTransform, int pnum)
    {
        this.transform.localScale = Vector3.zero;
        this.parentTransform = _parentTransform;
        flying = false;
        StartCoroutine(Prepare(pnum));
    }

    public IEnumerator Prepare(int pnum)
    {
        speed = 600f;
        // Reset on each call, so halving for the pickup never compounds across reuses.
        SCALE_TIME = 2.5f; 

        if (Session.getInstance().players[pnum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET))
        {
            speed = 1200f;
            SCALE_TIME /= 2f;

        }
        float t = 0f;
        while (t < SCALE_TIME)
        {
            t += Time.deltaTime;
            // SmoothStep eases the growth; e.g. with 2.5 s, at t = 1.25 the scale is 0.5.
            transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0f, 1f, t / SCALE_TIME));
            transform.position = parentTransform.position;
            yield return null;
        }
        flying = true;
    }

    public void Update()
    {
        if (flying)
        {
            transform.Translate(Vector3.up * speed * Time.deltaTime);
        }
        if(transform.position.x > 700f)
        {
            IxnenexPoolManager.Return(this.gameObject);
        }
        
    }



}
