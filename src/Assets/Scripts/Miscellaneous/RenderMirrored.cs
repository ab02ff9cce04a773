/*
 * Flips this camera's image by scaling its projection, and inverts face culling only while this
 * camera renders, because a mirrored projection reverses the triangle winding.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class RenderMirrored : MonoBehaviour{
	public bool FlipHorizontally;
	public bool FlipVertically;
	
	/// <summary>
	/// LevelController calls this again after resetting the projection on a field-of-view change,
	/// which reapplies the flips.
	/// </summary>
	public void Start (){
		if (FlipHorizontally){
			GetComponent<Camera>().projectionMatrix *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
		}
		if (FlipVertically){
			GetComponent<Camera>().projectionMatrix *= Matrix4x4.Scale(new Vector3(1, -1, 1));
		}
	}
	
	void OnPreRender (){
		GL.invertCulling = true;
	}
	void OnPostRender (){
		GL.invertCulling = false;
	}
}
