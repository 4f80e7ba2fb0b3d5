/*
 * Swaps the ship sprite when ShipControls raises turn events, and rescales the engine exhausts
 * every frame from ShipControls.
 */
using UnityEngine;

public class ShipVisuals : MonoBehaviour
{
    public int pNum;
    public Sprite normalSprite;
    public Sprite leftTurnSprite;
    public Sprite rightTurnSprite;
    public GameObject[] exhausts;
    public ShipControls sc;

    private SpriteRenderer sr;
    void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        // sc must be set in the Inspector before Start runs. These handlers are added to lists, so
        // other listeners stay subscribed.
        sc.onLeftTurn.Add(new ShipControls.OnDirectionChange(OnLeftTurn));
        sc.onNoTurn.Add(new ShipControls.OnDirectionChange(OnNormalize));
        sc.onRightTurn.Add(new ShipControls.OnDirectionChange(OnRightTurn));
    }

    public void OnLeftTurn ()
    {
        sr.sprite = leftTurnSprite;
	}
    public void OnRightTurn()
    {
        sr.sprite = rightTurnSprite;
    }
    public void OnNormalize()
    {
        sr.sprite = normalSprite;
    }
    void Update()
    {
        // Every exhaust receives the same scale from getEngineScale.
        for (int i = 0; i < exhausts.Length; i ++)
        {
            exhausts[i].transform.localScale = sc.getEngineScale();
        }
    }
}
