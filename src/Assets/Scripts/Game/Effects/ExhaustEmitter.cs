/*
 * Emits one particle each time the accumulated frame time reaches emitInterval, then restarts the
 * count from zero.
 */
using UnityEngine;

public class ExhaustEmitter: MonoBehaviour
{
    public ParticleSystem ps;
    public float emitInterval = 0.25f;
    private float lastEmit;

    void Start()
    {

    }

    void Update()
    {
        lastEmit += Time.deltaTime;

        if (lastEmit >= emitInterval)
        {
            ps.Emit(1);
            lastEmit = 0;
        }
    }
}
