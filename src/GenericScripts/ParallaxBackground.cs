/*
 * Drives every BackgroundLayerBase under this object. On enable it takes the main camera and
 * initializes each layer with it; then, every frame, it passes the camera and the scaled frame
 * time to each layer.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour {
    private BackgroundLayerBase[] layers;
    private Camera activeCamera;

    void OnEnable() {
        activeCamera = Camera.main;
        // The layer list is rebuilt on each enable, so layers that were added or activated while
        // this object was disabled are picked up.
        layers = GetComponentsInChildren<BackgroundLayerBase>();
        for (int i = 0; i < layers.Length; i++) {
            layers[i].InitLayer(activeCamera);
        }
    }

    void Update() {
        for (int i = 0; i < layers.Length; i++) {
            layers[i].UpdateLayer(activeCamera, Time.deltaTime);
        }
    }
}
