/*
 * Base for background layers: each is set up once from a camera, then updated with the camera and
 * a time step.
 */
using UnityEngine;

public abstract class BackgroundLayerBase : MonoBehaviour {

	public abstract void InitLayer(Camera camera);

	public abstract void UpdateLayer(Camera camera, float deltaTime);
}
