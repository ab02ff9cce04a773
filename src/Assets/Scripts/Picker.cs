/*
 * Draws a wireframe of the world-aligned bounds of the collider straight ahead of this object,
 * plus three lines along that collider's forward, right and up axes. Start builds fifteen
 * LineRenderers under the level's Temporary transform and sets HasBeenActivated. Update re-aims
 * them each frame, ToggleEnabled flips their visibility, and OnDestroy removes them, but only once
 * Start has run.
 */
using UnityEngine;
using System.Collections;

public class Picker : MonoBehaviour {

	public Material mat;
	LevelController levelRuler;
	RaycastHit hit;

	LineRenderer[] lines;
	LineRenderer[] Axis;

	/// <summary>
	/// Set only at the end of Start; it guards the methods that touch the renderer arrays, which
	/// are null before then.
	/// </summary>
	bool HasBeenActivated = false;

	void Start () {
		levelRuler = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();

		lines = new LineRenderer[12];
		for(int i = 0; i < 12; i++)
		{
			GameObject tmp = new GameObject("Picker_" + i.ToString(),typeof(LineRenderer));
			tmp.transform.parent = levelRuler.Temporary;
			lines[i] = tmp.GetComponent<LineRenderer>();
			// All twelve edges share mat, so this tints the material asset itself cyan rather than
			// a copy.
			lines[i].sharedMaterial = mat;
			lines[i].sharedMaterial.SetColor("_Color",Color.cyan);
			lines[i].positionCount = 2;
		}

		Axis = new LineRenderer[3];
		Axis[0] = (new GameObject("Picker_Forward", typeof(LineRenderer))).GetComponent<LineRenderer>();
		Axis[0].transform.parent = levelRuler.Temporary;
		// Reading .material gives each axis its own material instance, so the colors set here
		// don't overwrite one another or the cyan edges.
		Axis[0].material = mat;
		Axis[0].material.SetColor("_Color",Color.blue);
		Axis[0].positionCount = 2;
		Axis[1] = (new GameObject("Picker_Right", typeof(LineRenderer))).GetComponent<LineRenderer>();
		Axis[1].transform.parent = levelRuler.Temporary;
		Axis[1].material = mat;
		Axis[1].material.SetColor("_Color",Color.red);
		Axis[1].positionCount = 2;
		Axis[2] = (new GameObject("Picker_Up", typeof(LineRenderer))).GetComponent<LineRenderer>();
		Axis[2].transform.parent = levelRuler.Temporary;
		Axis[2].material = mat;
		Axis[2].material.SetColor("_Color",Color.green);
		Axis[2].positionCount = 2;

		HasBeenActivated = true;
	}

	public void ToggleEnabled()
	{
		//Need to turn us back on to know if we should run any code
		this.enabled = true;
		// Before Start runs the renderers don't exist, so only the enabled flag is set.
		if(HasBeenActivated)
		{
			StartCoroutine(Toggle());
		}
	}

	IEnumerator Toggle()
	{
		yield return new WaitForEndOfFrame();
		foreach(LineRenderer lr in lines)
		{
			// Flips rather than sets, so two calls restore the earlier visibility.
			lr.enabled =!lr.enabled;
		}
		foreach(LineRenderer lr in Axis)
		{
			lr.enabled =!lr.enabled;
		}
	}

	/// <summary>
	/// Fraction of the bounds' half-diagonal used as line width.
	/// </summary>
	public float Thickness = 0.01f;
	
	Transform t;
	Vector3 b;
	Vector3 p;
	float m;

	void Update () {

		// When nothing on CollidableLayers is hit, the lines keep their last positions.
		if(Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity, levelRuler.CollidableLayers))
		{

			/*
			 *                      g --------- h
			 *                     /|          /|
			 *                    / |         / |
			 *                   c --------- d  |
			 *                   |  |        |  |
			 *                   |  e ____ --|- f 
			 *                   | /         | /
			 *                   |/          |/
			 *                   a ---------b
			 *--NOTES--
			 *coordinates relative to local coordinates
			 *
			 */


			t = hit.collider.transform;
			
			// Bounds are world-space and axis-aligned, so the box doesn't rotate with the object;
			// only the axis lines follow t.
			b = hit.collider.bounds.extents;
			p = hit.collider.bounds.center;
			
			m = b.magnitude;

			// Example: extents (1,2,2) give m = 3, so with Thickness 0.01 every line is 0.03 wide
			// and each axis line is 3 long.
			float _Thickness = m * Thickness;

			foreach(LineRenderer lr in lines)
			{
				lr.endWidth = lr.startWidth = _Thickness;
			}

			foreach(LineRenderer lr in Axis)
			{
				lr.endWidth = lr.startWidth = _Thickness;
			}

			Vector3[] vertices = new Vector3[]
			{
				new Vector3( p.x - b.x, p.y - b.y, p.z - b.z),// 0, a
				new Vector3( p.x - b.x, p.y - b.y, p.z + b.z),// 1, e
				new Vector3( p.x - b.x, p.y + b.y, p.z + b.z),// 2, c
				new Vector3( p.x - b.x, p.y + b.y, p.z - b.z),// 3, g
				new Vector3( p.x + b.x, p.y + b.y, p.z - b.z),// 4, h
				new Vector3( p.x + b.x, p.y + b.y, p.z + b.z),// 5, d
				new Vector3( p.x + b.x, p.y - b.y, p.z + b.z),// 6, f
				new Vector3( p.x + b.x, p.y - b.y, p.z - b.z)// 7, b
			};



			// Edges 0 to 7 walk the corners in a closed loop; edges 8 to 11 add the four the loop
			// skips, giving each of the box's twelve edges once.
			lines[0].SetPosition(0, vertices[0]);
			lines[0].SetPosition(1, vertices[1]);
			lines[1].SetPosition(0, vertices[1]);
			lines[1].SetPosition(1, vertices[2]);
			lines[2].SetPosition(0, vertices[2]);
			lines[2].SetPosition(1, vertices[3]);
			lines[3].SetPosition(0, vertices[3]);
			lines[3].SetPosition(1, vertices[4]);
			lines[4].SetPosition(0, vertices[4]);
			lines[4].SetPosition(1, vertices[5]);
			lines[5].SetPosition(0, vertices[5]);
			lines[5].SetPosition(1, vertices[6]);
			lines[6].SetPosition(0, vertices[6]);
			lines[6].SetPosition(1, vertices[7]);
			lines[7].SetPosition(0, vertices[7]);
			lines[7].SetPosition(1, vertices[0]);
			lines[8].SetPosition(0, vertices[0]);
			lines[8].SetPosition(1, vertices[3]);
			lines[9].SetPosition(0, vertices[1]);
			lines[9].SetPosition(1, vertices[6]);
			lines[10].SetPosition(0, vertices[2]);
			lines[10].SetPosition(1, vertices[5]);
			lines[11].SetPosition(0, vertices[4]);
			lines[11].SetPosition(1, vertices[7]);
 

			Axis[0].SetPosition(0, p);
			Axis[0].SetPosition(1, p + t.forward * m);

			Axis[1].SetPosition(0, p);
			Axis[1].SetPosition(1, p + t.right * m);
			
			Axis[2].SetPosition(0, p);
			Axis[2].SetPosition(1, p + t.up * m);
		}
	}

	void OnDestroy()
	{
		// The arrays are null if Start never ran.
		if(HasBeenActivated)
		{
			foreach(LineRenderer l in lines)
			{
				if(l.gameObject)
				{
					Destroy(l.gameObject);
				}
			}
			foreach(LineRenderer l in Axis)
			{
				if(l.gameObject)
				{
					Destroy(l.gameObject);
				}
			}
		}
	}
}
