// Stand-in for Unity's culling: Renderer.isVisible and the OnBecameVisible / OnBecameInvisible messages, from the
// renderers' bounds against Camera.main's orthographic view at the end of each frame.
namespace UnityEngine
{
    static class Visibility
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => PlayerLoop.FrameEnd += Update;

        /// <summary>A renderer becomes visible when its bounds touch the view; an inactive or disabled one turns
        /// invisible without a message, as its object's scripts do not run.</summary>
        static void Update()
        {
            Camera camera = Camera.main;
            Plane[] planes = camera != null ? GeometryUtility.CalculateFrustumPlanes(camera) : null;
            foreach (GameObject go in PlayerLoop.Objects())
                foreach (Renderer r in go.GetComponents<Renderer>())
                {
                    if (!r.isActiveAndEnabled)
                    {
                        r.isVisible = false;
                        continue;
                    }
                    bool seen = planes != null && GeometryUtility.TestPlanesAABB(planes, r.bounds);
                    if (seen == r.isVisible) continue;
                    r.isVisible = seen;
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        if (go.activeInHierarchy) PlayerLoop.Send(mb, seen ? "OnBecameVisible" : "OnBecameInvisible");
                }
        }
    }
}
