/*
 * Shows a floating label next to its object with its name, transform and layer, plus details from
 * any DamageComponent, RelRates, Renderer or MeshFilter present. Enabling the component creates a
 * TextMesh object under LevelController's Temporary transform. LateUpdate rewrites the text and
 * turns it to face the main camera, and disabling or destroying the component removes it.
 * DeveloperTools adds or toggles this component and sets Position as the label's offset from the
 * object.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DebugHelper : MonoBehaviour
{
	LoggerMessageInstance logMessage = new LoggerMessageInstance ();
	public Vector3 Position;
	public TAG tg;
	LevelController levelControl;

	void Awake ()
	{
		// Needs an object tagged LevelControl that carries a LevelController.
		levelControl = GameObject.FindWithTag ("LevelControl").GetComponent<LevelController> ();
		tg = GetComponent<TAG> ();
	}
	 
	 
	void OnEnable ()
	{
		// Any earlier label is cleared first so that repeated enables never leave two; in edit
		// mode no label is made.
		OnDisable ();
		if (!Application.isPlaying) {
			return;
		}
		   
		DebugTextParameters debP = new DebugTextParameters ();
		debP.colr = Color.white;
		// Position is an offset from the object, so the label starts at the hit point that
		// DeveloperTools recorded.
		debP.Position = Position + transform.position;
		debP.alignment = TextAlignment.Left;
		debP.anchor = TextAnchor.MiddleCenter;
		debP.fontSize = 18;
		DrawText (logMessage, debP);

		   
	} 
	
	void LateUpdate ()
	{
		   
		// A label exists only after an enable during play, so until then there is nothing to
		// update.
		if (logMessage.DrawnText == null) {
			return;
		}
		
		string s = "Name: " + gameObject.name + "\n";
		   
		if (GetComponent<DamageComponent> ()) {
			s += "Health: " + GetComponent<DamageComponent> ().HealthCore.health + "\n";
		}
		s += "Position: " + transform.position + "\n";
		s += "Rotation: " + transform.rotation + "\n";
		s += "Local Position: " + transform.localPosition + "\n";
		s += "Local Rotation: " + transform.localRotation + "\n";
		if (GetComponent<RelRates> ()) {
			s += "Velocity: " + GetComponent<RelRates> ().vel + "\n";
		}
		if (GetComponent<Renderer> ()) {
			s += "Material: " + GetComponent<Renderer> ().sharedMaterial.name + "\n";
			s += "Shader: " + GetComponent<Renderer> ().sharedMaterial.shader.name + "\n";
		}
		s += "Layer: " + LayerMask.LayerToName (gameObject.layer) + "\n";
		if (GetComponent<MeshFilter> ()) {
			s += "Verticies: " + GetComponent<MeshFilter> ().sharedMesh.vertexCount;
		}
		   
		   
		logMessage.textMesh.text = s;
		logMessage.transform.position = Position + transform.position;
		logMessage.transform.rotation = levelControl.MainCameraTransform.rotation;
		// Scaling the character size with distance keeps the text about the same size on screen:
		// at 500 units it is 18 * 500 / 1000 = 9.
		logMessage.textMesh.characterSize = 18 * (Vector3.Distance (logMessage.transform.position, levelControl.MainCameraTransform.position) / 1000);
		   

	}
	
	public void OnDestroy ()
	{
		OnDisable ();
	}

	public void OnDisable ()
	{
		   
		if (logMessage.DrawnText != null) {
			Destroy (logMessage.DrawnText);
		}
		logMessage.DrawnText = null;
	}
	   
	void DrawText (LoggerMessageInstance msg, DebugTextParameters param)
	{
		DrawText (msg, param, null);
	}

	void DrawText (LoggerMessageInstance msg, DebugTextParameters param, Font font)
	{
		msg.DrawnText = new GameObject ("LogMessage", typeof(TextMesh));

		msg.textMesh = msg.DrawnText.GetComponent<TextMesh> ();
		msg.transform = msg.DrawnText.transform;
		msg.textMesh.fontSize = param.fontSize;
		// A characterSize of zero means automatic sizing, using the same distance rule as
		// LateUpdate.
		if (param.characterSize == 0) {
			msg.textMesh.characterSize = param.fontSize * (Vector3.Distance (param.Position, levelControl.MainCameraTransform.position) / 1000);
		} else {
			msg.textMesh.characterSize = param.characterSize;
		}
		msg.textMesh.text = param.text;
		// When called through the two-argument overload, font is null here.
		msg.textMesh.font = font;
		msg.textMesh.alignment = param.alignment;
		msg.textMesh.anchor = param.anchor;
		msg.textMesh.color = param.colr;
		msg.transform.parent = levelControl.Temporary;
		msg.transform.position = param.Position;
		msg.transform.rotation = levelControl.MainCameraTransform.rotation;
	}
}
