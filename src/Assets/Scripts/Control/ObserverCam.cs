/*
 * Free-flying camera. Each frame it turns with the mouse, rolls by an accumulated angle and moves
 * along its own axes from input, and a right click pushes away the rigidbody behind any hit
 * DamageComponent. Move speed is the base input times either mainSpeed or a sprint factor that
 * grows while Sprint is held, then scaled by a scroll-wheel multiplier and frame time.
 */
using UnityEngine;
using System;

public class ObserverCam : MonoBehaviour
{
	public float mainSpeed = 100.0f; //regular speed
	public float shiftAdd = 250.0f; //multiplied by how long shift is held.  Basically running
	public float maxShift = 1000.0f; //Maximum speed when holdin gshift
	public float camSens = 5.0f; //How sensitive it with mouse
	private Vector3 lastMouse = new Vector3 (255, 255, 255); //kind of in the middle of the screen, rather than at the top (play)
	private float totalRun = 1.0f;
	private float amt = 0f;
    private float Scrollmult = 1f;
	public PlayerData playerData;
	private Picker picker;

	void Awake(){
		picker = GetComponent<Picker>();
	}



	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Minus)) {
			// amt is applied as a roll on every frame, so each press changes the spin rate by 15
			// degrees per frame instead of setting an angle once.
			amt -= 15f;
		}
		if (Input.GetKeyDown (KeyCode.Equals)) {
			amt += 15f;
		}
		if (Input.GetKeyDown (KeyCode.P)) {//Toggle object picker.
			picker.ToggleEnabled ();
		}
        
        // Each scroll step nudges the multiplier by a tenth of the axis value, and the clamp to
        // 0.05–4 keeps movement from stopping or reversing.
        Scrollmult = Mathf.Clamp(Scrollmult + Input.GetAxis("Mouse ScrollWheel") / 10, .05f, 4f);
       
		lastMouse = new Vector3 (Input.GetAxis ("Mouse X"), Input.GetAxis ("Mouse Y"), 0); //mouse position
		lastMouse = lastMouse * Time.deltaTime; //everything in the right amount of time.
		// Mouse Y becomes pitch, negated so that pushing up looks up, and mouse X becomes yaw;
		// roll is lost because the result is written back as absolute euler angles with z set to
		// 0.
		lastMouse = new Vector3 (-lastMouse.y * camSens, lastMouse.x * camSens, 0); //transfrom to screen
		lastMouse = new Vector3 (transform.eulerAngles.x + lastMouse.x, transform.eulerAngles.y + lastMouse.y, 0); //angle adds up

		transform.eulerAngles = lastMouse;
        
		if (Input.GetMouseButtonDown (1)) {
			RaycastHit hit;
			
			// No maximum distance is passed, so the *100 only scales the direction and hits at any
			// range count.
			if (Physics.Raycast (transform.position, transform.forward * 100, out hit)) {
				DamageComponent damageable = hit.collider.GetComponent<DamageComponent> ();
				if (damageable) {
					Rigidbody rgd = damageable.HealthCore.GetComponent<Rigidbody> ();
					if (rgd) {
						// The push points from the camera toward the body's centre with a fixed
						// force of 10000.
						rgd.AddForce ((rgd.position - transform.position).normalized * 10000);
					}
				}
			}

		}
		Vector3 p = GetBaseInput ();

		if (Input.GetButton ("Sprint")) {
			totalRun += Time.deltaTime;
			// For example, holding Sprint for 2 seconds raises totalRun to about 3, so a forward
			// input of 1 gives 750, and maxShift then caps each axis at 1000.
			p = p * totalRun * shiftAdd;
			p.x = Mathf.Clamp (p.x, -maxShift, maxShift);
			p.y = Mathf.Clamp (p.y, -maxShift, maxShift);
			p.z = Mathf.Clamp (p.z, -maxShift, maxShift);
		} else {
			// Halving with a floor of 1 lets the sprint build-up decay once Sprint is released: 8
			// becomes 4, then 2, then 1 over three frames.
			totalRun = Mathf.Clamp (totalRun * 0.5f, 1f, 1000f); 
			p = p * mainSpeed; 
		}
        p *= Scrollmult;
		p = p * Time.deltaTime;  

        
        
        
		if (Input.GetButton ("Jump")) {
			transform.Translate (p);
		} else {
			transform.Translate (p);
		}
        
		transform.Rotate (0f, 0f, amt);

	}
    
	private Vector3 GetBaseInput ()
	{ 
		Vector3 direction = new Vector3 ();

		direction += Vector3.forward * Input.GetAxis ("Vertical Movement");
		direction += Vector3.right * Input.GetAxis ("Horizontal Movement");

		if (Input.GetButton ("UseItem"))
			direction += Vector3.up;
		if (Input.GetButton ("Zoom"))
			direction += Vector3.down;

		return direction;
	}

	public void SetPlayerData (PlayerData playerdata)
	{
		playerData = playerdata;
	}
}
