// Part of the plain stand-in for the Unity engine (not Unity's code): rendering members keep the values they
// are given and draw nothing. Camera matrices and ScreenToWorldPoint are computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAlignment
	{
		Left, Center, Right
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		bool customProjection;
		Matrix4x4 projection;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.All<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>
		/// The aspect here always follows the screen size and cannot be set, unlike Unity, where it
		/// follows the camera's pixel rect and has a setter.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Matrix4x4 projectionMatrix
		{
			get { return customProjection ? projection : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { projection = value; customProjection = true; }
		}
		public void ResetProjectionMatrix() { customProjection = false; }
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; } }

		// A screen point (pixels, z = distance from the camera) to the world point it shows.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
			Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * h * aspect, (2f * position.y / Screen.height - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			// An unknown name gives a new shader in this stub, so Find never returns null, unlike
			// Unity, which returns null for a shader it cannot find.
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	// A material keeps its properties; a new one has the _Color and _MainTex that Unity's common shaders declare.
	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
			properties["_Color"] = Color.white;
			properties["_MainTex"] = new Vector4(1f, 1f, 0f, 0f);
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// The pass count is fixed at one and SetPass draws nothing, whereas in Unity both depend
		/// on the material's shader.
		/// </summary>
		public int passCount { get { return 1; } }
		public bool SetPass(int pass) { return pass == 0; }
		public bool HasProperty(string name) { return properties.ContainsKey(name); }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) && v is Color c ? c : default(Color); }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) && v is float f ? f : 0f; }
		Vector4 Texture(string name) { object v; return properties.TryGetValue(name, out v) && v is Vector4 st ? st : new Vector4(1f, 1f, 0f, 0f); }
		public void SetTextureScale(string name, Vector2 value) { Vector4 st = Texture(name); properties[name] = new Vector4(value.x, value.y, st.z, st.w); }
		public Vector2 GetTextureScale(string name) { Vector4 st = Texture(name); return new Vector2(st.x, st.y); }
		public void SetTextureOffset(string name, Vector2 value) { Vector4 st = Texture(name); properties[name] = new Vector4(st.x, st.y, value.x, value.y); }
		public Vector2 GetTextureOffset(string name) { Vector4 st = Texture(name); return new Vector2(st.z, st.w); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[1];
		bool instanced;

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new Material[] { value }; instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }
		public Material material { get { return materials.Length > 0 ? shared[0] : null; } set { sharedMaterial = value; } }

		// As in Unity, the renderer's own copies of its materials, made at the first call.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public float startWidth = 1f;
		public float endWidth = 1f;

		public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, value); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		int[] tris = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public int vertexCount { get { return verts.Length; } }

		// Each vertex normal is the normalized sum of its triangles' normals (clockwise triangles face the viewer).
		public void RecalculateNormals()
		{
			norms = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 n = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
				for (int k = 0; k < 3; k++) norms[tris[i + k]] += n;
			}
			for (int i = 0; i < norms.Length; i++) norms[i] = norms[i].normalized;
		}

		public void RecalculateBounds()
		{
			bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts) bounds.Encapsulate(v);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class TextMesh : Component
	{
		public string text;
		public int fontSize;
		public float characterSize = 1f;
		public Font font;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public Color color = Color.white;
	}

	public class Font : Object
	{
	}

	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
	}

	public static class GL
	{
		public static bool invertCulling;
	}
}
