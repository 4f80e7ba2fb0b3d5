/*
 * Pools GameObjects per prefab behind static methods that use the instance that last ran Awake or
 * Reset. OnDestroy clears that reference, so the static calls need a live instance. Create takes a
 * queued copy and activates it, or instantiates a new one under the pool, and records which prefab
 * the copy belongs to. Return uses that record to deactivate the object and queue it for the next
 * Create. TurnOff makes Create return null.
 */
using System.Collections.Generic;
using UnityEngine;

public class IxnenexPoolManager : MonoBehaviour
{
    private static IxnenexPoolManager activePool;

    bool turnedOn = true;

    void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        activePool = this;
    }

    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T : MonoBehaviour
    {
        if (prefab.gameObject != null)
        {
            var createdGo = Create(prefab.gameObject, position, rotation);
            return createdGo.GetComponent<T>();
        }
        return null;
    }

    public static void TurnOff()
    {
        activePool.turnedOn = false;
    }

    Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();

    Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();

    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (!activePool.turnedOn)
        {
            return null;
        }

        // The prefab's instance ID keys its queue, so copies of different prefabs never mix.
        int key = prefab.GetInstanceID();

        GameObject retrievedObj = null;
        if (activePool.pooledObjects.ContainsKey(key))
        {
            Queue<GameObject> foundPool = activePool.pooledObjects[key];
            if (foundPool.Count > 0)
            {
                retrievedObj = foundPool.Dequeue();
                retrievedObj.SetActive(true);
            }
            else
            {
                // With the queue empty a new copy is made; it joins the queue only when returned.
                retrievedObj = Instantiate(prefab, activePool.transform);
            }

        }
        else
        {
            activePool.pooledObjects.Add(key, new Queue<GameObject>());
            retrievedObj = Instantiate(prefab, activePool.transform);
        }

        // Return removes this entry, so a reused object can be recorded again; an object already
        // out cannot come from Create twice.
        activePool.retrievedObjectKeys.Add(retrievedObj.GetInstanceID(), key);

        retrievedObj.transform.position = position;
        retrievedObj.transform.rotation = rotation;
        return retrievedObj;
    }

    public static bool Return(GameObject obj)
    {
        int retrievedObjKey = obj.GetInstanceID();
        // Objects not made by Create, or already returned, have no entry and are refused.
        if (activePool.retrievedObjectKeys.ContainsKey(retrievedObjKey))
        {
            int poolKey = activePool.retrievedObjectKeys[retrievedObjKey];
            activePool.retrievedObjectKeys.Remove(retrievedObjKey);
            // The queue exists, since Create adds it before recording any copy of that prefab.
            activePool.pooledObjects[poolKey].Enqueue(obj);
            obj.SetActive(false);
            return true;
        }
        else
        {
            Debug.Log("Object key missing" + obj.name);
        }


        return false;
    }

    private static void Clear()
    {
        foreach (KeyValuePair<int, Queue<GameObject>> entry in activePool.pooledObjects)
        {
            entry.Value.Clear();
        }
        activePool.pooledObjects.Clear();
    }

    void OnDestroy()
    {
        activePool = null;
    }
}
