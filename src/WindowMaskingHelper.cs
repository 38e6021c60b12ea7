/*
 * Splits rendering between the main camera and an extra camera that draws only the sky layer. It
 * moves the cloud generator's renderers onto that layer and keeps the two cameras' fields of view
 * matched every frame.
 */
using UnityEngine;

// renders the sky layer through a separate camera placed behind the default camera
public class WindowMaskingHelper : MonoBehaviour
{
    public LayerMask skyMask;
    public LayerMask everythingExceptSkyMask;

    public int skyLayer;
    public CloudGenerator cloudGenerator;

    public Mesh reversedSphere;
    public Material blackMaterial;

    [System.NonSerialized]
    Camera defaultCamera;
    [System.NonSerialized]
    Camera skyCamera;

	private void Start()
	{
		defaultCamera = Camera.main;
        skyCamera = new GameObject().AddComponent<Camera>();
        // Parenting with worldPositionStays false puts the new camera at the main camera's exact
        // pose, so it follows that camera.
        skyCamera.transform.SetParent(defaultCamera.transform, false);
        defaultCamera.cullingMask = everythingExceptSkyMask;
        skyCamera.cullingMask = skyMask;
        foreach (var item in cloudGenerator.GetComponentsInChildren<Renderer>())
        {
            item.gameObject.layer = skyLayer;
        }
        skyCamera.depth = defaultCamera.depth - 1f;

        HelperMonkey.MakeMesh_CustomMaterial(reversedSphere, blackMaterial).transform.position = transform.position;
	}

	void Update()
	{
        skyCamera.fieldOfView = defaultCamera.fieldOfView;
	}
}
