/*
 * Each physics step, this applies a restoring torque to the attached Rigidbody that pushes the two
 * local Euler angles other than the chosen Axis back toward zero. Unity reports each angle in the
 * 0–360 range, so the code maps it to a signed correction: small tilts on either side of zero get
 * torques in opposite directions. AddForce does the same correction once, using a gain the caller
 * passes in place of ForceScale. Torques added with AddRelativeTorque accumulate within a step, so
 * a call to AddForce adds to the one from FixedUpdate.
 */
using UnityEngine;

public class AutoLevel : MonoBehaviour {
    public enum ChooseAxis
    {
        X,Y,Z
    }

    /// <summary>
    /// The chosen axis is left free; torque is applied only about the other two local axes.
    /// </summary>
    public ChooseAxis Axis = ChooseAxis.Y;
    /// <summary>
    /// This gain multiplies the tilt in degrees, so the torque grows linearly with the tilt: with
    /// ForceScale 1, a 10 degree tilt gives a torque of magnitude 10.
    /// </summary>
    public float ForceScale = 1;

    /// <summary>
    /// The object must carry a Rigidbody, and GetComponent looks it up again on every call. Running
    /// in FixedUpdate applies the torque once per fixed timestep, whatever the frame rate.
    /// </summary>
    void FixedUpdate()
    {
        if(Axis == ChooseAxis.Y)
        {
            // A reading of 350 is a tilt of −10 degrees, so it gets a positive torque of
            // ForceScale*(360−350)=10. A reading of 10 gets −10. A reading of exactly 180 matches
            // neither branch and adds no torque.
            if (this.transform.localRotation.eulerAngles.x > 180) 
                this.GetComponent<Rigidbody>().AddRelativeTorque(ForceScale * (360-this.transform.localRotation.eulerAngles.x), 0, 0);
            else if (this.transform.localRotation.eulerAngles.x<180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(ForceScale * -this.transform.localRotation.eulerAngles.x, 0, 0);
            // The z correction is a separate torque call, and it sums with the x correction in the
            // same step.
            if (this.transform.localRotation.eulerAngles.z > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, ForceScale * (360 - this.transform.localRotation.eulerAngles.z));
            else if (this.transform.localRotation.eulerAngles.z < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, ForceScale * -this.transform.localRotation.eulerAngles.z);
        }
        else if (Axis == ChooseAxis.Z)
        {
            // In Z mode, x and y are corrected and z is left free.
            if (this.transform.localRotation.eulerAngles.x > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(ForceScale * (360 - this.transform.localRotation.eulerAngles.x), 0, 0);
            else if (this.transform.localRotation.eulerAngles.x < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(ForceScale * -this.transform.localRotation.eulerAngles.x, 0, 0);
            if (this.transform.localRotation.eulerAngles.y > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, ForceScale * (360 -this.transform.localRotation.eulerAngles.y), 0);
            else if (this.transform.localRotation.eulerAngles.y < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, ForceScale * -this.transform.localRotation.eulerAngles.y, 0);
        }
        else if (Axis == ChooseAxis.X)
        {
            // In X mode, z and y are corrected and x is left free.
            if (this.transform.localRotation.eulerAngles.z > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, ForceScale * (360 - this.transform.localRotation.eulerAngles.z));
            else if (this.transform.localRotation.eulerAngles.z < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, ForceScale * -this.transform.localRotation.eulerAngles.z);
            if (this.transform.localRotation.eulerAngles.y > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, ForceScale * (360 - this.transform.localRotation.eulerAngles.y), 0);
            else if (this.transform.localRotation.eulerAngles.y < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, ForceScale * -this.transform.localRotation.eulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Force replaces ForceScale as the gain, so a Force of 0 adds nothing and a negative Force
    /// pushes the body away from level.
    /// </summary>
    public void AddForce(float Force)
    {
        if (Axis == ChooseAxis.Y)
        {
            if (this.transform.localRotation.eulerAngles.x > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(Force * (360 - this.transform.localRotation.eulerAngles.x), 0, 0);
            else if (this.transform.localRotation.eulerAngles.x < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(Force * -this.transform.localRotation.eulerAngles.x, 0, 0);
            if (this.transform.localRotation.eulerAngles.z > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, Force * (360 - this.transform.localRotation.eulerAngles.z));
            else if (this.transform.localRotation.eulerAngles.z < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, Force * -this.transform.localRotation.eulerAngles.z);
        }
        else if(Axis == ChooseAxis.Z)
        {
            if (this.transform.localRotation.eulerAngles.x > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(Force * (360 - this.transform.localRotation.eulerAngles.x), 0, 0);
            else if (this.transform.localRotation.eulerAngles.x < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(Force * -this.transform.localRotation.eulerAngles.x, 0, 0);
            if (this.transform.localRotation.eulerAngles.y > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, Force * (360 - this.transform.localRotation.eulerAngles.y), 0);
            else if (this.transform.localRotation.eulerAngles.y < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, Force * -this.transform.localRotation.eulerAngles.y, 0);
        }
        else if (Axis == ChooseAxis.X)
        {
            if (this.transform.localRotation.eulerAngles.z > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, Force * (360 - this.transform.localRotation.eulerAngles.z));
            else if (this.transform.localRotation.eulerAngles.z < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, Force * -this.transform.localRotation.eulerAngles.z);
            if (this.transform.localRotation.eulerAngles.y > 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, Force * (360 - this.transform.localRotation.eulerAngles.y), 0);
            else if (this.transform.localRotation.eulerAngles.y < 180)
                this.GetComponent<Rigidbody>().AddRelativeTorque(0, Force * -this.transform.localRotation.eulerAngles.y, 0);
        }
    }
}
