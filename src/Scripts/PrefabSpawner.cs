/*
 * Instantiates each listed prefab as a child of this object during Awake, in array order.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    public GameObject[] prefabsToSpawn;

    private void Awake()
    {
        for (int i = 0; i < prefabsToSpawn.Length; i++)
        {
            Instantiate(prefabsToSpawn[i], gameObject.transform);
        }
    }
}
