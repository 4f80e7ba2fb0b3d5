/*
 * A flip-book animation for a UI Image. It advances one sprite in animationParts each time more
 * than animTime seconds of scaled time have passed. Without loop it stops on the last sprite. With
 * shuffle, each enable starts at a random frame and timer offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedImage : MonoBehaviour {

    public bool loop = true;
    public float animTime;
    private int index = 0;
    private float time = 0;
    public bool shuffle;

    private Image targetImage;

    public Sprite[] animationParts;

    // Use this for initialization
    void OnEnable () {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
        }
        if (shuffle)
        {
            // The integer Random.Range excludes its maximum, so the frame is valid as long as
            // animationParts isn't empty.
            index = Random.Range(0, animationParts.Length);
            time = Random.Range(0, animTime);
        } else
        {
            index = 0;
            time = 0;
        }
        targetImage.sprite = animationParts[index];
    }
	
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        if (time > animTime)
        {
            time = 0;
            index++;
            // When not looping, index keeps growing past the end and the last sprite stays shown.
            if (animationParts.Length <= index)
            {
                if (loop)
                {
                    index = 0;
                    targetImage.sprite = animationParts[index];
                }
            }
            else
            {
                targetImage.sprite = animationParts[index];
            }
        }
    }

    /// <summary>
    /// If the object was inactive, reactivating it runs OnEnable first, which may shuffle; the
    /// lines after it then force frame 0 anyway.
    /// </summary>
    public void Restart()
    {
        gameObject.SetActive(true);
        index = 0;
        time = 0;
        targetImage.sprite = animationParts[index];
    }
}
