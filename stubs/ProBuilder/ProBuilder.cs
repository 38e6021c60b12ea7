// Stand-in for the old ProBuilder 2 API (ProBuilder2.Common): editable meshes as faces over a vertex list; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace ProBuilder2.Common
{
	public enum Axis { Right, Left, Up, Down, Forward, Backward }

	[System.Flags]
	public enum RefreshMask { UV = 1, Colors = 2, Normals = 4, Tangents = 8, Collisions = 16, All = UV | Colors | Normals | Tangents | Collisions }

	public class pb_Face
	{
		public int[] indices;
		public int[] distinctIndices;
		public Material material;

		public pb_Face(int[] indices)
		{
			this.indices = indices;
			List<int> d = new List<int>();
			foreach (int i in indices)
				if (!d.Contains(i))
					d.Add(i);
			distinctIndices = d.ToArray();
		}
	}

	public class pb_Object : MonoBehaviour
	{
		public pb_Face[] faces = new pb_Face[0];
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];

		public void SetFaceMaterial(pb_Face[] faces, Material material)
		{
			foreach (pb_Face f in faces)
				f.material = material;
		}

		public void SetFaceColor(pb_Face face, Color color)
		{
			foreach (int i in face.distinctIndices)
				colors[i] = color;
		}

		// Mesh rebuilds have nothing to draw here: faces, vertices and colors are the state.
		public void ToMesh() { }

		public void Refresh(RefreshMask mask) { }

		public void RefreshColors() { }
	}

	public static class pb_Constant
	{
		static Material defaultMaterial;

		public static Material DefaultMaterial
		{
			get
			{
				if (defaultMaterial == null)
					defaultMaterial = new Material { name = "Default_Prototype" };
				return defaultMaterial;
			}
		}
	}

	public static class pb_ShapeGenerator
	{
		// A width x height plane centred on its object, cut into (widthCuts+1) x (heightCuts+1) quads,
		// each quad a face with its own four vertices, facing `axis`.
		public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
		{
			int cols = Mathf.Max(0, widthCuts) + 1, rows = Mathf.Max(0, heightCuts) + 1;
			float cw = width / cols, ch = height / rows;
			List<Vector3> verts = new List<Vector3>();
			List<pb_Face> faces = new List<pb_Face>();
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					float x0 = -width / 2f + c * cw, y0 = -height / 2f + r * ch;
					int b = verts.Count;
					verts.Add(Place(x0, y0, axis));
					verts.Add(Place(x0 + cw, y0, axis));
					verts.Add(Place(x0, y0 + ch, axis));
					verts.Add(Place(x0 + cw, y0 + ch, axis));
					faces.Add(new pb_Face(new[] { b, b + 1, b + 2, b + 1, b + 3, b + 2 }));
				}
			}
			pb_Object pb = new GameObject("Plane").AddComponent<pb_Object>();
			pb.vertices = verts.ToArray();
			pb.faces = faces.ToArray();
			pb.colors = new Color[verts.Count];
			for (int i = 0; i < pb.colors.Length; i++)
				pb.colors[i] = Color.white;
			return pb;
		}

		static Vector3 Place(float u, float v, Axis axis)
		{
			switch (axis)
			{
				case Axis.Right: case Axis.Left: return new Vector3(0f, v, u);
				case Axis.Forward: case Axis.Backward: return new Vector3(u, v, 0f);
				default: return new Vector3(u, 0f, v);
			}
		}
	}
}
