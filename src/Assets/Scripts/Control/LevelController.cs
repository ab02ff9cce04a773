using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;

[RequireComponent(typeof(DeveloperTools))]
public class LevelController : MonoBehaviour {
	public Transform Scene; //Transform to keep permanent scene objects under.
	public Transform Temporary; //Transform to hold all temporary objects.
	public Transform PooledObjects; //Transform to hold all pooled objects.

	/// <summary>
	/// Set by the static initializer, so this holds the thread that first touches this class.
	/// </summary>
	[NonSerialized]
	public static System.Threading.Thread MainThread = Thread.CurrentThread;

	public System.Random random = new System.Random();

	public Camera ReflectionCamera; //Camera that draws the mirrored scene.
	public Camera DistortionCamera; //Camera that draws the distortion overlay to the current scene.
	public LayerMask StaticLayers; //Layermask of static objects in the scene. Reflections are not drawn to objects with these layers.
	public LayerMask CollidableLayers;
	[NonSerialized]
	public Transform MainCameraTransform; //Main Camera transform.

	[NonSerialized]
	public Camera MainCamera; //Main Camera camera componenet.

	[NonSerialized]
	public DeveloperTools DevTools; //object containing developer tools script.

	public UIManager uiManager; //object containing UIManager script.

	public Multiplayer multiplayer; //object containing Multiplayer script.

	private List<System.Action> OnScreenSizeChangedFunctions = new List<System.Action> ();

	private float LastScreenWidth;
	private float LastScreenHeight;

	/// <summary>
	/// Awake this instance. Can set references here, or script excution order.
	/// </summary>
	void Awake ()
	{
		// Needs a camera tagged MainCamera when Awake runs; Camera.main is null otherwise and this
		// line throws.
		MainCameraTransform = Camera.main.GetComponent<Transform> ();
		MainCamera = MainCameraTransform.GetComponent<Camera> ();
		DevTools = GetComponent<DeveloperTools> ();
		Logger.levelControl = this;
		MainThreadDispatcher.levelControl = this;
		NetData.Awake ();
		Logger.Awake ();
        if(!Directory.Exists(Application.dataPath + "/SaveData/"))
        {
            Directory.CreateDirectory(Application.dataPath + "/SaveData/");
        }
		// Added first, so the FOV update runs before any callback added through
		// RegisterOnScreenSizeChanged.
		OnScreenSizeChangedFunctions.Add (ApplyChangedFOV);
	}

	void Update ()
	{
		MainThreadDispatcher.Update ();
	}

	void LateUpdate ()
	{
		Logger.LateUpdate ();
		// The last sizes start at zero, so the first LateUpdate with a real screen runs every
		// callback once.
		if ((Screen.width != LastScreenWidth) || (Screen.height != LastScreenHeight)) {
			foreach (Action i in OnScreenSizeChangedFunctions) {
				i ();
			}
			// Stored only after all callbacks return; if one throws, the whole list runs again
			// next frame.
			LastScreenWidth = Screen.width;
			LastScreenHeight = Screen.height;
		}

	}

	void OnDestroy ()
	{
		Logger.OnDestroy ();
	}

	public void RegisterOnScreenSizeChanged (Action method)
	{
		OnScreenSizeChangedFunctions.Add (method);
	}

	public void ApplyChangedFOV ()
	{
		ReflectionCamera.fieldOfView = MainCamera.fieldOfView;
		// Resetting drops any custom projection, including RenderMirrored's flip, so its Start is
		// called to apply the flip again.
		ReflectionCamera.ResetProjectionMatrix ();
		if (ReflectionCamera.GetComponent<RenderMirrored> ()) {
			ReflectionCamera.GetComponent<RenderMirrored> ().Start ();
		}
		DistortionCamera.fieldOfView = MainCamera.fieldOfView;
		DistortionCamera.ResetProjectionMatrix ();
	}


}
