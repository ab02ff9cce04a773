/*
 * Builds and draws a flat mesh from a 2D polygon outline placed at a fixed depth. The points are
 * triangulated as a fan from the first vertex, with the winding set by Clockwise, and the UVs are
 * stretched over the outline's bounding box. Redraw renders the mesh at once with every pass of
 * the material, so FormMesh2D must have built the mesh first. ApplyOffset then shifts the vertices
 * without rebuilding the triangles.
 */
using UnityEngine;

[System.Serializable]
public class FlatPolygon {
	public bool Clockwise;
	public Vector2[] verts;
	public LayerMask layers;
	public Material mat;
	public Matrix4x4 matrix;
	[System.NonSerialized]
	public Mesh mesh;
	public float Depth;
	public Vector3[] vertCopy;

	public FlatPolygon() {
		Clockwise = true;
		matrix = Matrix4x4.identity;
		mat = null;
		layers = 1;
		Depth = 0;
		verts = null;
	}

	public FlatPolygon(Material m) {
		Clockwise = true;
		matrix = Matrix4x4.identity;
		mat = m;
		layers = 1;
		Depth = 0;
		verts = null;
	}
	public FlatPolygon(FlatPolygon other) {
		Clockwise = other.Clockwise;
		matrix = other.matrix;
		mat = other.mat;
		layers = other.layers;
		Depth = other.Depth;
		// Copies the points so that the two polygons do not share one array.
		verts = new Vector2[other.verts.Length];
		for(int i = 0; i < other.verts.Length;i++){
			verts[i] = other.verts[i];
		}
		FormMesh2D(verts);
	}
	public FlatPolygon(Material mt, Matrix4x4 mtrx, float depth, Vector2 pos) {
		Clockwise = true;
		matrix = mtrx;
		mat = mt;
		layers = 1;
		Depth = depth;
		verts = null;
	}
	public FlatPolygon(Material mt, Matrix4x4 mtrx, float depth, Vector2 pos, Vector2[] vrts) {
		Clockwise = true;
		matrix = mtrx;
		mat = mt;
		layers = 1;
		Depth = depth;
		verts = new Vector2[vrts.Length];
		for(int i = 0; i < vrts.Length;i++){
			verts[i] = vrts[i];
		}
		FormMesh2D(verts);
	}

	public void Redraw() {
		for(int i = 0; i < mat.passCount;i++){
			mat.SetPass(i);
			Graphics.DrawMeshNow(mesh, matrix);
		}
	}

	public void FormMesh2D(){
		FormMesh2D (verts);
	}

	public void FormMesh2D(Vector2[] vertsPositions) {
		if (mat == null) {
			Shader defaultShader = Shader.Find ("Unlit/TextureColoredNoFog");
			mat = new Material (defaultShader);
			mat.color = Random.ColorHSV ();
		}

		// Fewer than three points cannot form a triangle, so the existing mesh is left untouched.
		if (vertsPositions.Length < 3) {
			return;
		}

		if (!mesh) {
			mesh = new Mesh ();
		}

		// Keeps the given array itself rather than a copy.
		verts = vertsPositions;

		Vector2[] uvs = new Vector2[verts.Length];

		float maxX, maxY;
		maxY = maxX = Mathf.NegativeInfinity;
		float minX, minY;
		minX = minY = Mathf.Infinity;

		for (int i = 0; i < verts.Length; i++) {
			if (verts [i].x > maxX)
				maxX = verts [i].x;
			if (verts [i].x < minX)
				minX = verts [i].x;
			if (verts [i].y > maxY)
				maxY = verts [i].y;
			if (verts [i].y < minY)
				minY = verts [i].y;
		}

		for (int i = 0; i < verts.Length; i++) {
			// Maps each point into 0..1 over the bounding box. For example, x=3 in a box from 1 to
			// 5 gives (3-1)/(5-1)=0.5.
			uvs [i] = verts [i] - new Vector2 (minX, minY);
			uvs [i].Scale (new Vector2 (1 / (maxX - minX), 1 / (maxY - minY)));
		}

		// A fan over n points yields n-2 triangles, so 5 points give 3 triangles and 9 indices.
		int[] trigs = new int[3 * (verts.Length - 2)];

		int vertsDrawn, v1, v2;
		if (Clockwise) {
			vertsDrawn = 0;
			v1 = 1;
			v2 = 2;
			// For 4 points this emits (0,1,2) and then (0,2,3).
			for (int i = 0; i < trigs.Length; i += 3) {
				trigs [i] = vertsDrawn;
				trigs [i + 1] = v1;
				trigs [i + 2] = v2;
				v1++;
				v2++;
			}
		} else {
			vertsDrawn = 0;
			// Walks the fan backwards to flip the winding. For 4 points this emits (0,3,2) and
			// then (0,2,1).
			v1 = verts.Length - 1;
			v2 = verts.Length - 2;
			for (int i = 0; i < trigs.Length; i += 3) {
				trigs [i] = vertsDrawn;
				trigs [i + 1] = v1;
				trigs [i + 2] = v2;
				v1--;
				v2--;
			}
		}

		mesh.vertices = Convert2DTo3D (verts);
		mesh.uv = uvs;
		mesh.triangles = trigs;

		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
	}

	public Vector3[] Convert2DTo3D() {
		return Convert2DTo3D (verts);
	}

	public Vector3[] Convert2DTo3D(Vector2[] V) {
		Vector3[] Vector3Array = new Vector3[V.Length];
		for (int i = 0; i < V.Length; i++) {
			// Depth is stored negated on z.
			Vector3Array [i] = new Vector3 (V [i].x, V [i].y, -Depth);
		}
		return Vector3Array;
	}

	public void ApplyOffset(Vector2 offset){
		// Reuses the scratch buffer while the vertex count is unchanged.
		if (vertCopy == null || vertCopy.Length != verts.Length) {
			vertCopy = new Vector3 [verts.Length];
		}
		for (int i = 0;i < verts.Length; i++){
			vertCopy [i] = verts [i] + offset;
			vertCopy [i].z = -Depth;
		}
		mesh.vertices = vertCopy;
	}
}
