/*
 * Logs "Enable" and "Disable" whenever this component is enabled or disabled.
 */
using UnityEngine;

public class EnableDisableDebugger : MonoBehaviour
{

    void OnEnable()
    {
        Debug.Log("Enable");
    }

    void OnDisable()
    {
        Debug.Log("Disable");
    }
}
