/*
 * Small shared helpers: a random rotation about the Z axis, a coroutine that eases an object's
 * scale to a target over a given time, and an in-place Fisher-Yates shuffle driven by
 * UnityEngine.Random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UIUtil
{
    public static Quaternion RandomAngle()
    {
        return Quaternion.Euler(0, 0, Random.Range(0f, 360f));
    }

    public static IEnumerator Rescale(GameObject target, Vector3 targetScale, float time = 0.5f)
    {
        Vector3 startScale = target.transform.localScale;
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            // SmoothStep eases in and out; halfway through the time, SmoothStep(0, 1, 0.5) is 0.5,
            // so the scale is exactly midway.
            target.transform.localScale = Vector3.Lerp(startScale, targetScale, Mathf.SmoothStep(0, 1, t / time));
            yield return null;
        }
        // Sets the target scale exactly, including when time is 0 and the loop never runs.
        target.transform.localScale = targetScale;
    }

    public static void ShuffleList<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The upper bound i + 1 is exclusive, so j falls in 0..i and the element may stay
            // where it is, which gives every ordering equal odds.
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
