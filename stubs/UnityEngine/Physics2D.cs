// Stand-in for Unity's 2D physics: colliders, the layer table, raycasts.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }

    public static class LayerMask
    {
        public static int GetMask(params string[] layerNames) => 0;
    }
}
