/*
 * Returns the world rectangle an orthographic camera sees at the current screen aspect, centred on
 * the camera and widened by bufferSize.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static Bounds OrthographicBounds(this Camera camera, int bufferSize = 0)
    
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float cameraHeight = camera.orthographicSize * 2;
        Bounds bounds = new Bounds(camera.transform.position, new Vector3(cameraHeight * screenAspect + bufferSize, cameraHeight + bufferSize, 0));
        return bounds;
    }
}
