/*
 * Drives a background layer of two scrolling streams, large objects and clouds. UpdateLayer spawns
 * a random prefab from a stream's array each time that stream's timer reaches its interval. It
 * then shifts every spawned object along x by speed times deltaTime, which is leftward with the
 * negative defaults. An object is destroyed once it has fully left the view on the left. Spawn
 * points come from the camera bounds taken in InitLayer. SpawnCloud shares the cloud timer with
 * UpdateLayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class LargeLevelParallaxHolder : BackgroundLayerBase
{
    public GameObject[] largePrefabs;
    public GameObject[] cloudPrefabs;

    public float largePrefabSpeed = -20f;
    public float cloudSpeed = -40f;
    public float largePrefabInterval = 20f;
    public float cloudInterval = 6f;

    public bool largePrefabsEnabled = true;
    public bool cloudsEnabled = true;

    private List<GameObject> largeObjects = new List<GameObject>();
    private List<GameObject> clouds = new List<GameObject>();
    private Bounds cameraBounds;
    private bool isInit;
    private float largeTimer;
    private float cloudTimer;

    public override void InitLayer(Camera camera)
    {
        cameraBounds = camera.OrthographicBounds(5);
        largeTimer = 0f;
        cloudTimer = 0f;
        isInit = true;
    }

    public override void UpdateLayer(Camera camera, float deltaTime)
    {
        largeTimer += deltaTime;
        // The timer keeps running while a stream is disabled, so re-enabling it spawns at once if
        // the interval has already passed.
        if (largePrefabsEnabled && largePrefabs.Length > 0 && largeTimer >= largePrefabInterval)
        {
            largeTimer = 0f;
            largeObjects.Add(Spawn(largePrefabs[Random.Range(0, largePrefabs.Length)], false));
        }

        cloudTimer += deltaTime;
        if (cloudsEnabled && cloudPrefabs.Length > 0 && cloudTimer >= cloudInterval)
        {
            // SpawnCloud resets cloudTimer itself.
            SpawnCloud(false);
        }

        MoveObjects(largeObjects, largePrefabSpeed * deltaTime);
        MoveObjects(clouds, cloudSpeed * deltaTime);
    }

    // A cloud from cloudPrefabs: in view when immediate, else just past the right edge of the view.
    public GameObject SpawnCloud(bool immediate)
    {
        // Called before InitLayer, for example to fill the sky at start, it takes its bounds from
        // Camera.main instead.
        if (!isInit)
        {
            cameraBounds = Camera.main.OrthographicBounds(5);
        }
        cloudTimer = 0f;
        GameObject cloud = Spawn(cloudPrefabs[Random.Range(0, cloudPrefabs.Length)], immediate);
        clouds.Add(cloud);
        return cloud;
    }

    private GameObject Spawn(GameObject prefab, bool inView)
    {
        GameObject obj = Instantiate(prefab, transform);
        Vector3 extents = Extents(obj);
        // Off-view spawns put the centre extents.x past the right edge, so the sprite starts just
        // outside. For example, max.x 10 and extents.x 3 give x = 13.
        obj.transform.position = new Vector3(
            inView ? Random.Range(cameraBounds.min.x, cameraBounds.max.x) : cameraBounds.max.x + extents.x,
            Random.Range(cameraBounds.min.y, cameraBounds.max.y),
            obj.transform.position.z);
        return obj;
    }

    private void MoveObjects(List<GameObject> objects, float dx)
    {
        // Walks backwards so that RemoveAt does not skip entries; objects destroyed elsewhere
        // compare equal to null and are dropped.
        for (int i = objects.Count - 1; i > -1; i--)
        {
            if (objects[i] == null)
            {
                objects.RemoveAt(i);
                continue;
            }
            objects[i].transform.Translate(new Vector3(dx, 0f, 0f));
            // Only once the sprite's right edge, x + extents.x, is left of the view does it go.
            if (objects[i].transform.position.x + Extents(objects[i]).x < cameraBounds.min.x)
            {
                Destroy(objects[i]);
                objects.RemoveAt(i);
            }
        }
    }

    private Vector3 Extents(GameObject obj)
    {
        SpriteRenderer sprite = obj.GetComponentInChildren<SpriteRenderer>();
        // Without a SpriteRenderer the extents are zero, so the object spawns on the edge and goes
        // as soon as its centre passes.
        return sprite != null ? sprite.bounds.extents : Vector3.zero;
    }
}
