using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Awake also runs in edit mode, so the cached references exist there too.
/// </summary>
[ExecuteInEditMode]
public class TAG : MonoBehaviour {

	public string ChangeTag = string.Empty;
	public List<string> TAGS = new List<string> ();
	
	public bool Add;
	public bool Remove;
	
	//Hold a ref to all values to keep from having to call expensive Component functions like GetComponent and FindObjectOfType
	Transform transfrm;
	Collider col;
	DamageComponent damageComponent;
	AutoLevel autolevel;
	Health health;
	Rigidbody rigidBody;
	RelRates relrates;
	SelectiveDrag selectivedrag;

	void Awake () 
	{
		//Initialize our member vals to remove some of the overhead from Component functions
		transfrm = GetComponent<Transform>();
		col = GetComponent<Collider>();
		damageComponent = GetComponent<DamageComponent>();
		health = GetComponent<Health>();
		rigidBody = GetComponent<Rigidbody>();
		relrates = GetComponent<RelRates>();
		selectivedrag = GetComponent<SelectiveDrag>();
		autolevel = GetComponent<AutoLevel>();

		//Get ref to the RelRates attached to the DamageComponent (the HealthCore)
		if(relrates == false && damageComponent != false && damageComponent.HealthCore != false)
		{
			// Without its own RelRates, this object uses the one on the DamageComponent's
			// HealthCore.
			relrates = damageComponent.HealthCore.GetComponent<RelRates>();
		}
	}

	void Update () 
	{
	}

	public void UpdateTags()
	{
		//Change all tages to lower case to prevent ToLower() calls when comparing
		int i = 0;
		// Iterates a copy, since assigning through the list's indexer during a foreach over the
		// list itself throws.
		foreach(string s in TAGS.ToArray())
		{
			TAGS[i] = s.ToLower();
			++i;
		}
		
		//Add Unity scripting wrapper tags
		string tmp = LayerMask.LayerToName(this.gameObject.layer).ToLower();
		// Layer name and Unity tag are added lowercased and only once each.
		if(!Cmp(tmp))
		{
			TAGS.Add(tmp);
		}
		tmp = this.gameObject.tag.ToLower();
		if(!Cmp(tmp))
		{
			TAGS.Add(tmp);
		}

		//No need for Default or Untagged
		TAGS.Remove("default");
		// List.Remove drops only the first match, so a duplicate entry would stay.
		TAGS.Remove("untagged");
	}

	//Update methods for the TAG component because I always to it from the Inspector
	public void AddForce(int X, int Y, int Z)
	{
		AddForce(new Vector3 (X, Y, Z));
	}
	public void AddForce(Vector3 force)
	{
		// Force goes to this object's Rigidbody first, otherwise to the HealthCore's; with
		// neither, nothing happens.
		if(rigidBody != null)
		{
			rigidBody.AddForce(force);
		}
		else if(damageComponent != null && damageComponent.HealthCore.GetComponent<Rigidbody>() != null)
		{
			damageComponent.HealthCore.GetComponent<Rigidbody>().AddForce(force);
		}
	}

	public void AddTorque(int X, int Y, int Z)
	{
		AddTorque(new Vector3 (X, Y, Z));
	}
	public void AddTorque(Vector3 torque)
	{
		// Same fallback order as AddForce.
		if(rigidBody != null)
		{
			rigidBody.AddTorque(torque);
		}
		else if(damageComponent != null && damageComponent.HealthCore.GetComponent<Rigidbody>() != null)
		{
			damageComponent.HealthCore.GetComponent<Rigidbody>().AddTorque(torque);
		}
	}

	//If I were to *always* use HealthCores, this would be pretty pointless because I could just call .compareTag for any TAG
	//However, running Unity, I need to still support tags added to *just* this object, and not the Core
	public bool Cmp(string comparetag)
	{
		// Exact, case-sensitive match, so callers must pass lowercase and UpdateTags must have
		// run.
		return TAGS.Contains(comparetag);
	}
	//Additional compare function for checking objects
	public bool Cmp(Transform from)
	{
		// True only when from is this object's HealthCore transform.
		return damageComponent != false && damageComponent.HealthCore.transform == from;
	}

	public void Damage(int sender, float damage)
	{
		// Without a DamageComponent the damage is ignored.
		if(damageComponent != null)
		{
			damageComponent.Damage(sender, damage);
		}
	}

	//Return ref to Components
	public Transform Transform()
	{
		return transfrm;
	}
	public Collider Collider()
	{
		return col;
	}
	public Health Health()
	{
		return health;
	}
	public DamageComponent DamageComponent()
	{
		return damageComponent;
	}
	public AutoLevel AutoLevel()
	{
		return autolevel;
	}
	public RelRates RelRates()
	{
		return relrates;
	}
	public Rigidbody Rigidbody()
	{
		return rigidBody;
	}
	/// <summary>
	/// Unlike Rigidbody(), falls back to the HealthCore's body, which can still be null.
	/// </summary>
	public Rigidbody SourceRigidbody()
	{
		//give us priority to our own rigidbody
		if(rigidBody != null)
		{
			return rigidBody;
		}
		//Second priority goes to our DamageComponent's core
		else if(damageComponent != null)
		{
			return damageComponent.HealthCore.GetComponent<Rigidbody>();
		}
		//Otherwise we didn't have either of those two, Unity's script wrapper tag system does not have a fallback since it is only used in 
		//Editor testing
		return null;
	}
	public SelectiveDrag SelectiveDrag()
	{
		return selectivedrag;
	}

}
