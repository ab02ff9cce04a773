// Part of the plain stand-in for the Unity engine (not Unity's code): plain physics. Rigidbodies are integrated
// each fixed step with no contact response; colliders are their world bounds; when two colliders' bounds start
// to overlap, OnCollisionEnter goes to both objects' scripts; raycasts test the bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		Vector3 force, torque;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f) { force += f; }
		public void AddRelativeForce(Vector3 f) { force += transform.TransformDirection(f); }
		public void AddRelativeForce(float x, float y, float z) { AddRelativeForce(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 t) { torque += t; }
		public void AddRelativeTorque(Vector3 t) { torque += transform.TransformDirection(t); }
		public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }

		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				transform.position += velocity * dt;
				if (!freezeRotation)
				{
					// Torque here is simply divided by mass and never slowed, whereas Unity
					// divides it by the body's inertia tensor and applies angular drag, which this
					// stub leaves out.
					angularVelocity += torque / mass * dt;
					float speed = angularVelocity.magnitude;
					if (speed > 0f) transform.rotation = Quaternion.AngleAxis(speed * Mathf.Rad2Deg * dt, angularVelocity / speed) * transform.rotation;
				}
			}
			force = torque = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
					b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(corner, size)));
				}
				return b;
			}
		}
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Host.All<Collider>()) if (c.enabled) list.Add(c);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody r in Host.All<Rigidbody>()) r.Step(dt);
			List<Collider> all = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// A pair of two kinematic bodies still gets OnCollisionEnter in this stub,
					// unlike Unity, which sends no collision messages between two kinematic
					// rigidbodies.
					if ((!ra && !rb) || ra == rb || !a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (contacts.Contains((a, b))) continue;
					Touch(a, b);
					Touch(b, a);
				}
			}
			contacts = now;
		}

		static void Touch(Collider self, Collider other)
		{
			if (!self) return;
			foreach (MonoBehaviour m in self.GetComponents<MonoBehaviour>())
			{
				if (m.onEnabled) Host.Send(m, "OnCollisionEnter", new Collision { collider = other });
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Ray ray = new Ray(origin, direction);
			float nearest = maxDistance;
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(origin) || !b.IntersectRay(ray, out d) || d > nearest) continue;
				nearest = d;
				hitInfo.collider = c;
				hitInfo.point = ray.GetPoint(d);
			}
			return hitInfo.collider != null;
		}
	}
}
