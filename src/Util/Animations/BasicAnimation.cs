/*
 * Flip-book sprite animation that shows each sprite in animationParts for animTime seconds. After
 * the last sprite it returns the object to the pool if returnOnFinish is set, otherwise it loops
 * or deactivates; returnOnFinish takes priority over loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicAnimation : MonoBehaviour
{
    public Sprite[] animationParts;
    public float animTime;
    public bool loop = true;
    public bool returnOnFinish = true;

    private int index;
    private float time;

    public bool shuffle;

    private SpriteRenderer sr;

    void OnEnable()
    {
        if(sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }

        if (shuffle)
        {
            // The integer Range excludes the upper bound, so the index is always valid. The random
            // start keeps copies out of step.
            index = UnityEngine.Random.Range(0, animationParts.Length);
            time = UnityEngine.Random.Range(0, animTime);
        }
        else
        {
            index = 0;
            time = 0;
        }
        sr.sprite = animationParts[index];
    }

    void Update()
    {
        time += Time.deltaTime;

        // Leftover time is dropped when the timer resets. Five sprites at animTime 0.1 take about
        // 0.5 s per pass.
        if (time > animTime)
        {
            time = 0;
            ++index;
            if (animationParts.Length <= index)
            {
                if (returnOnFinish)
                {
                    IxnenexPoolManager.Return(gameObject);
                }
                else if (loop)
                {
                    index = 0;
                    sr.sprite = animationParts[index];
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                sr.sprite = animationParts[index];
            }
        }
    }

    /// <summary>
    /// Reactivates the object and shows the first sprite again. sr must already have been set by an
    /// earlier OnEnable.
    /// </summary>
    public void Restart()
    {
        gameObject.SetActive(true);
        index = 0;
        time = 0;
        sr.sprite = animationParts[index];
    }
}
