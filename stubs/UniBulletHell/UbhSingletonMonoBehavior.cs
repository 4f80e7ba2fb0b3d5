// Stand-in for Uni Bullet Hell: the one instance of a component in the scene, made on first use when missing.
using UnityEngine;

public class UbhSingletonMonoBehavior<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T instance
    {
        get
        {
            if (s_instance == null)
            {
                foreach (GameObject go in PlayerLoop.Objects())
                {
                    s_instance = go.GetComponent<T>();
                    if (s_instance != null)
                    {
                        return s_instance;
                    }
                }
                s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_instance;
        }
    }
}
