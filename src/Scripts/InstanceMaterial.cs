/*
 * Applies tint, shininess and parallax height to the renderer's materials on wake. It then sets
 * texture tiling scaled by the object's local scale. Tiling uses either one shared scale over a
 * list of known texture properties, or separate scales for five specific properties. With
 * StayTheSameSize set, tiling is recomputed every frame so that it follows scale changes.
 */
using UnityEngine;

public class InstanceMaterial : MonoBehaviour {
	public bool StayTheSameSize;
	public bool KeepTheSameOffset;
	public bool ScaleIndividualy;

	/// <summary>
	/// Index-matched with Scales: entry i of this list takes entry i of the scale array.
	/// </summary>
	private string[] IndividualProperties = new string[]{"_MainTex","_DecalTex","_BumpMap","_ParallaxMap","_Illum"};
	private Vector2[] Scales;

	public Vector2 AllScale = new Vector2(1,1);
	public float Height = .02f;
	public float Shininess = .5f;
	public Color color = Color.white;
	public Vector2 MainScale = new Vector2(1,1);
	public Vector2 DecalScale = new Vector2(1,1);
	public Vector2 NormalScale = new Vector2(1,1);
	public Vector2 ParallaxScale = new Vector2(1,1);
	public Vector2 IlluminScale = new Vector2(1,1);

	private string[] KnownProperties = new string[] {
		"_BackTex",
		"_BumpMap",
		"_BumpSpecMap",
		"_Control",
		"_DecalTex",
		"_Detail",
		"_DownTex",
		"_FrontTex",
		"_GlossMap",
		"_Illum",
		"_LeftTex",
		"_LightMap",
		"_LightTextureB0",
		"_MainTex",
		"_ParallaxMap",
		"_RightTex",
		"_ShadowScale",
		"_Splat0",
		"_Splat1",
		"_Splat2",
		"_Splat3",
		"_TranslucencyMap",
		"_UpTex",
		"_Tex",
		"_Cube",
		"_CubeTex",
		"_AlphaTex"
	};

	void Awake () {
		// Copies the five scale fields once here, so later edits to those fields are ignored.
		Scales = new [] {MainScale,DecalScale,NormalScale,ParallaxScale,IlluminScale};
		foreach (Material mat in GetComponent<Renderer> ().materials) {
			if (mat.HasProperty ("_Parallax")) {
				mat.SetFloat ("_Parallax", Height);
			}
			if (mat.HasProperty ("_Shininess")) {
				mat.SetFloat ("_Shininess", Shininess);
			}
			mat.SetColor ("_Color", color);
			mat.SetColor ("_TintColor", color);
		}
		RecalculateTexScale ();
	}

	void Update(){
		if (StayTheSameSize) {
			RecalculateTexScale ();
		}
	}

	private void RecalculateTexScale(){
		if (ScaleIndividualy) {
			for (int i = 0; i < Scales.Length; i++) {
				// Individual mode pairs texture y with local z scale. For example, MainScale (2,1)
				// on local scale (3,1,4) gives tiling (6,4).
				Vector2 TransformedScale = new Vector2 (Scales [i].x * transform.localScale.x, Scales [i].y * transform.localScale.z);
				foreach (Material mat in GetComponent<Renderer> ().sharedMaterials) {
					if (mat.HasProperty (IndividualProperties [i])) {
						mat.SetTextureScale (IndividualProperties [i], TransformedScale);
						if (KeepTheSameOffset) {
							// The offset is minus half the tiling, so tiling (6,4) gives offset
							// (-3,-2).
							mat.SetTextureOffset (IndividualProperties [i], -TransformedScale / 2);
						}
					}
				}
			}
		} else {
			// Shared mode uses local y instead of z.
			Vector2 TransformedScale = new Vector2 (AllScale.x * transform.localScale.x, AllScale.y * transform.localScale.y);
			foreach (Material mat in GetComponent<Renderer> ().sharedMaterials) {
				foreach (string property in KnownProperties) {
					if (mat.HasProperty (property)) {
						mat.SetTextureScale (property, TransformedScale);
						if (KeepTheSameOffset) {
							mat.SetTextureOffset (property, -TransformedScale / 2);
						}
					}
				}
			}
		}
	}
}
