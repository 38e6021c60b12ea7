/*
 * Stores a hair mesh and its placement values, and hands out recoloured copies through
 * GraphicsLibrary.
 */
using UnityEngine;

public class HairMesh : ScriptableObject
{
	public Mesh mesh;

	public Vector3 pos;

	public Vector3 rot;

	public Vector3 scale;

	public string visualName = "visualName";

	public Mesh InstanceRecolouredMesh(int recolourSteps)
	{
		return GraphicsLibrary.Get().InstanceRecolouredMesh(mesh, recolourSteps);
	}
}
