/*
 * Forwards hits on this part to a Health, scaling them by a per-part multiplier. For example, 100
 * damage at multiplier 1.5 becomes 150.
 */
using UnityEngine;

public class DamageComponent : MonoBehaviour {
    public Health HealthCore;
	[System.NonSerialized]
	public Transform CoreTransform;
	public float DamageMultiplier = 1;
    // Use this for initialization
    void Awake () {
        // When no Health is assigned, it falls back to one on the same object.
        if (!HealthCore)
        {
            HealthCore = GetComponent<Health>();
        }
		CoreTransform = HealthCore.GetComponent<Transform>();
    }

    public void Damage(int Sender, float amount)
    {
        HealthCore.Damage(Sender, amount*DamageMultiplier);
    }

    public long GetPlayerID()
    {
        return HealthCore.GetPlayerID();
    }
}
