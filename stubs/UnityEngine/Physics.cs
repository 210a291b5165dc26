// Stand-in for the Unity engine: plain physics (rigidbodies, box colliders, joints, collision messages, ray and sphere casts).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!isKinematic)
			{
				velocity += Change(force, mode);
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			// Torque is taken about the transform's position rather than the center of mass, and
			// AddTorque changes angular velocity by mass alone, not through the inertia tensor as
			// Unity does.
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (!isKinematic)
			{
				angularVelocity += Change(torque, mode);
			}
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			AddTorque(transform.rotation * torque, mode);
		}

		private Vector3 Change(Vector3 f, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse:
					return f / m;
				case ForceMode.VelocityChange:
					return f;
				case ForceMode.Acceleration:
					return f * Time.deltaTime;
				default:
					// Force and Acceleration scale by Time.deltaTime and change velocity at once;
					// Unity gathers forces and applies them over the fixed timestep at the next
					// physics step.
					return f * (Time.deltaTime / m);
			}
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;

		public Bounds bounds
		{
			get { return Within(Quaternion.identity); }
		}

		// The outline as seen in a frame turned by the given rotation (the world outline for the identity).
		internal virtual Bounds Within(Quaternion frame)
		{
			return new Bounds(Quaternion.Inverse(frame) * transform.position, Vector3.zero);
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds Within(Quaternion frame)
		{
			Vector3 scale = Vector3.one;
			for (Transform t = transform; t != null; t = t.parent)
			{
				scale = Vector3.Scale(scale, t.localScale);
			}
			Quaternion back = Quaternion.Inverse(frame);
			Quaternion r = back * transform.rotation;
			Vector3 e = Vector3.Scale(size, scale) * 0.5f;
			Vector3 ax = r * new Vector3(e.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, e.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, e.z);
			Vector3 extents = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(back * transform.position + r * Vector3.Scale(center, scale), extents * 2f);
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public float breakForce = Mathf.Infinity;
	}

	/// <summary>
	/// Only the distance to the connected body is held, as SolveJoints does for every joint;
	/// Unity's CharacterJoint is a ball-and-socket joint with twist and swing limits.
	/// </summary>
	public class CharacterJoint : Joint
	{
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; }
		public Vector3 impactForceSum { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private const float k_skin = 1E-04f;
		private static int[] s_ignoredLayers = new int[32];
		private static HashSet<Pair> s_pairs = new HashSet<Pair>();
		private static ConditionalWeakTable<Joint, JointState> s_joints = new ConditionalWeakTable<Joint, JointState>();

		private class JointState
		{
			public Rigidbody connected;
			public Vector3 offset;
			// Velocity of the connected body relative to the joint's own at the start of the step.
			public Vector3 relativeVelocity;
		}

		private struct Pair : IEquatable<Pair>
		{
			public Collider a;
			public Collider b;

			public Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair other)
			{
				return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) * 31 + RuntimeHelpers.GetHashCode(b);
			}
		}

		private struct Contact
		{
			public Collider self;
			public string message;
			public object argument;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore)
			{
				s_ignoredLayers[layer1] |= 1 << layer2;
				s_ignoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				s_ignoredLayers[layer1] &= ~(1 << layer2);
				s_ignoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return (s_ignoredLayers[layer1] & (1 << layer2)) != 0;
		}

		internal static void ResetState()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			s_ignoredLayers = new int[32];
			s_pairs = new HashSet<Pair>();
			s_joints = new ConditionalWeakTable<Joint, JointState>();
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, 0f, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, 0f, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, maxDistance, layerMask).ToArray();
		}

		private static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			foreach (Collider c in Engine.Active<Collider>())
			{
				if (!IsLive(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				// Every collider is tested as its world axis-aligned bounds, so a turned box is
				// hit where its enclosing box is, and a sphere cast grows the box by the radius on
				// every axis, corners included; Unity tests the actual shapes.
				Bounds box = c.bounds;
				Vector3 lo = box.min - Vector3.one * radius;
				Vector3 hi = box.max + Vector3.one * radius;
				float tmin = 0f;
				float tmax = maxDistance;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Mathf.Abs(d[i]) < 1E-08f)
					{
						miss = o[i] < lo[i] || o[i] > hi[i];
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i];
					float t2 = (hi[i] - o[i]) / d[i];
					if (t1 > t2)
					{
						float t = t1;
						t1 = t2;
						t2 = t;
					}
					if (t1 > tmin)
					{
						tmin = t1;
						axis = i;
					}
					tmax = Mathf.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || (axis < 0 && radius <= 0f))
				{
					continue;
				}
				RaycastHit hit = new RaycastHit();
				hit.collider = c;
				hit.distance = tmin;
				Vector3 p = ray.GetPoint(tmin);
				hit.point = radius > 0f ? Vector3.Min(Vector3.Max(p, box.min), box.max) : p;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static bool IsLive(Component c)
		{
			if (c == null || !c.gameObject.activeInHierarchy)
			{
				return false;
			}
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		private static bool IsMoving(Rigidbody body)
		{
			return body != null && !body.isKinematic && IsLive(body);
		}

		private static Vector3 Velocity(Rigidbody body)
		{
			return IsMoving(body) ? body.velocity : Vector3.zero;
		}

		private static float InverseMass(Rigidbody body)
		{
			return IsMoving(body) ? 1f / (body.mass > 0f ? body.mass : 1f) : 0f;
		}

		private static void MoveBody(Rigidbody body, Vector3 position, Quaternion rotation)
		{
			List<Transform> kept = new List<Transform>();
			CollectBodies(body.transform, kept);
			Vector3[] positions = new Vector3[kept.Count];
			Quaternion[] rotations = new Quaternion[kept.Count];
			for (int i = 0; i < kept.Count; i++)
			{
				positions[i] = kept[i].position;
				rotations[i] = kept[i].rotation;
			}
			body.transform.position = position;
			body.transform.rotation = rotation;
			for (int i = 0; i < kept.Count; i++)
			{
				kept[i].position = positions[i];
				kept[i].rotation = rotations[i];
			}
		}

		private static void CollectBodies(Transform parent, List<Transform> kept)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				Rigidbody body = child.GetComponent<Rigidbody>();
				if (body != null && !body.isKinematic)
				{
					kept.Add(child);
				}
				else
				{
					CollectBodies(child, kept);
				}
			}
		}

		private static void Shift(Rigidbody body, Vector3 delta, float dt)
		{
			MoveBody(body, body.transform.position + delta, body.transform.rotation);
			body.velocity += delta / dt;
		}

		internal static void Step(float dt)
		{
			if (dt <= 0f)
			{
				return;
			}
			foreach (Joint joint in Engine.Active<Joint>())
			{
				if (IsLive(joint))
				{
					Anchor(joint).relativeVelocity = Velocity(joint.connectedBody) - Velocity(joint.GetComponent<Rigidbody>());
				}
			}
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Rigidbody body in Engine.Active<Rigidbody>())
			{
				if (IsMoving(body))
				{
					bodies.Add(body);
				}
			}
			Vector3[] positions = new Vector3[bodies.Count];
			Quaternion[] rotations = new Quaternion[bodies.Count];
			for (int i = 0; i < bodies.Count; i++)
			{
				Rigidbody body = bodies[i];
				if (body.useGravity)
				{
					body.velocity += gravity * dt;
				}
				body.velocity *= 1f / (1f + body.drag * dt);
				body.angularVelocity *= 1f / (1f + body.angularDrag * dt);
				if (body.angularVelocity.magnitude > 7f)
				{
					body.angularVelocity = body.angularVelocity.normalized * 7f;
				}
				positions[i] = body.transform.position + body.velocity * dt;
				float w = body.angularVelocity.magnitude;
				rotations[i] = w > 1E-06f ? Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, body.angularVelocity / w) * body.transform.rotation : body.transform.rotation;
			}
			for (int i = 0; i < bodies.Count; i++)
			{
				MoveBody(bodies[i], positions[i], rotations[i]);
			}
			SolveJoints(dt);
			DetectCollisions(dt);
		}

		private static JointState Anchor(Joint joint)
		{
			Rigidbody other = joint.connectedBody != null ? joint.connectedBody : null;
			JointState state;
			if (!s_joints.TryGetValue(joint, out state) || !ReferenceEquals(state.connected, other))
			{
				state = new JointState();
				state.connected = other;
				state.offset = other != null ? other.transform.position - joint.transform.position : joint.transform.position;
				s_joints.AddOrUpdate(joint, state);
			}
			return state;
		}

		// Joints are solved in several passes, so a chain of joints (a rope end between a pinned end
		// and a heavier bone) holds together within one step.
		private static void SolveJoints(float dt)
		{
			List<Joint> joints = new List<Joint>();
			foreach (Joint joint in Engine.Active<Joint>())
			{
				if (IsLive(joint))
				{
					joints.Add(joint);
				}
			}
			for (int pass = 0; pass < 20; pass++)
			{
				for (int i = 0; i < joints.Count; i++)
				{
					Joint joint = joints[i];
					Rigidbody own = joint.GetComponent<Rigidbody>();
					Rigidbody other = joint.connectedBody != null ? joint.connectedBody : null;
					JointState state = Anchor(joint);
					// A connected body turns freely about the joint's anchor (the joint's own position), so it keeps
					// only its distance from it and hangs below it; without one, the joint holds its own body in place.
					Vector3 apart = other != null ? other.transform.position - joint.transform.position : Vector3.zero;
					Vector3 error = other != null ? apart - apart.normalized * state.offset.magnitude : state.offset - joint.transform.position;
					float invOwn = InverseMass(own);
					float invOther = InverseMass(other);
					float inv = invOwn + invOther;
					if (inv <= 0f || error.sqrMagnitude < 1E-12f)
					{
						continue;
					}
					// The pull it takes to hold the bodies' weight and to stop them moving apart as they
					// did at the start of the step; following a moving anchor does not count.
					float separation = Mathf.Max(0f, Vector3.Dot(state.relativeVelocity, error.normalized));
					if (pass == 0 && (gravity.magnitude + separation / dt) / inv > joint.breakForce)
					{
						s_joints.Remove(joint);
						// The joint is removed without the OnJointBreak message that Unity sends
						// to its object when a joint breaks.
						Object.Destroy(joint);
						joints.RemoveAt(i--);
						continue;
					}
					if (invOther > 0f)
					{
						Shift(other, error * (-invOther / inv), dt);
					}
					if (invOwn > 0f)
					{
						Shift(own, error * (invOwn / inv), dt);
					}
				}
			}
		}

		private static void DetectCollisions(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			foreach (Collider c in Engine.Active<Collider>())
			{
				if (IsLive(c))
				{
					colliders.Add(c);
				}
			}
			int n = colliders.Count;
			Bounds[] boxes = new Bounds[n];
			// How far each box moved in this step.
			Vector3[] moves = new Vector3[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				boxes[i] = colliders[i].bounds;
				Rigidbody body = colliders[i].attachedRigidbody;
				bodies[i] = body != null && IsLive(body) ? body : null;
				moves[i] = IsMoving(body) ? body.velocity * dt : Vector3.zero;
			}
			HashSet<Pair> pairs = new HashSet<Pair>();
			List<Contact> contacts = new List<Contact>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					if ((bodies[i] == null && bodies[j] == null) || ReferenceEquals(bodies[i], bodies[j]))
					{
						continue;
					}
					Collider a = colliders[i];
					Collider b = colliders[j];
					bool trigger = a.isTrigger || b.isTrigger;
					// A turned static box meets the other in its own frame, as the turned box it is.
					Collider still = bodies[i] == null ? a : bodies[j] == null ? b : null;
					Quaternion frame = still != null ? still.transform.rotation : Quaternion.identity;
					bool turned = Mathf.Abs(frame.w) < 1f;
					Bounds bi = turned ? a.Within(frame) : boxes[i];
					Bounds bj = turned ? b.Within(frame) : boxes[j];
					Vector3 mi = Quaternion.Inverse(frame) * moves[i];
					Vector3 mj = Quaternion.Inverse(frame) * moves[j];
					bool touching = bi.Intersects(bj);
					if ((!trigger && !IsMoving(bodies[i]) && !IsMoving(bodies[j])) || (!touching && !Swept(bi, mi).Intersects(Swept(bj, mj))) ||
						GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
					{
						continue;
					}
					Pair pair = new Pair(a, b);
					pairs.Add(pair);
					// Only enter messages are sent; Unity also sends OnCollisionStay,
					// OnCollisionExit, OnTriggerStay and OnTriggerExit, which this stub never
					// does.
					bool entered = !s_pairs.Contains(pair);
					if (trigger)
					{
						if (entered)
						{
							contacts.Add(new Contact { self = a, message = "OnTriggerEnter", argument = b });
							contacts.Add(new Contact { self = b, message = "OnTriggerEnter", argument = a });
						}
						continue;
					}
					// They meet on the axis where they overlapped least before this step, on the side each came from.
					Vector3 before = Vector3.Min(bi.max - mi, bj.max - mj) - Vector3.Max(bi.min - mi, bj.min - mj);
					int axis = before.x <= before.y && before.x <= before.z ? 0 : before.y <= before.z ? 1 : 2;
					Vector3 normal = Vector3.zero;
					normal[axis] = bi.center[axis] - mi[axis] >= bj.center[axis] - mj[axis] ? 1f : -1f;
					float depth = normal[axis] > 0f ? bj.max[axis] - bi.min[axis] : bi.max[axis] - bj.min[axis];
					if (!touching)
					{
						bi = Swept(bi, mi);
						bj = Swept(bj, mj);
					}
					Vector3 lo = Vector3.Max(bi.min, bj.min);
					Vector3 hi = Vector3.Min(bi.max, bj.max);
					normal = frame * normal;
					if (entered)
					{
						Vector3 va = IsMoving(bodies[i]) ? bodies[i].velocity : Vector3.zero;
						Vector3 vb = IsMoving(bodies[j]) ? bodies[j].velocity : Vector3.zero;
						float mass = !IsMoving(bodies[j]) || (IsMoving(bodies[i]) && va.sqrMagnitude >= vb.sqrMagnitude) ? bodies[i].mass : bodies[j].mass;
						Vector3 point = frame * ((lo + hi) * 0.5f);
						contacts.Add(new Contact { self = a, message = "OnCollisionEnter", argument = MakeCollision(b, point, normal, va - vb, mass) });
						contacts.Add(new Contact { self = b, message = "OnCollisionEnter", argument = MakeCollision(a, point, -normal, vb - va, mass) });
					}
					// Only a body touching a collider without a rigidbody is pushed out; two
					// colliding rigidbodies get their enter messages but are not separated, unlike
					// in Unity.
					if (touching && bodies[j] == null && IsMoving(bodies[i]))
					{
						PushOut(bodies[i], normal, depth);
						moves[i] += a.bounds.center - boxes[i].center;
						boxes[i] = a.bounds;
					}
					else if (touching && bodies[i] == null && IsMoving(bodies[j]))
					{
						PushOut(bodies[j], -normal, depth);
						moves[j] += b.bounds.center - boxes[j].center;
						boxes[j] = b.bounds;
					}
				}
			}
			s_pairs = pairs;
			foreach (Contact contact in contacts)
			{
				if (contact.self == null)
				{
					continue;
				}
				contact.self.gameObject.SendMessage(contact.message, contact.argument, SendMessageOptions.DontRequireReceiver);
				Rigidbody body = contact.self.attachedRigidbody;
				if (body != null && body.gameObject != contact.self.gameObject)
				{
					body.gameObject.SendMessage(contact.message, contact.argument, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// The box together with where it was before it moved.
		private static Bounds Swept(Bounds box, Vector3 move)
		{
			Vector3 lo = Vector3.Min(box.min, box.min - move);
			Vector3 hi = Vector3.Max(box.max, box.max - move);
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		private static Collision MakeCollision(Collider other, Vector3 point, Vector3 normal, Vector3 relative, float mass)
		{
			Collision collision = new Collision();
			collision.collider = other;
			ContactPoint contact = new ContactPoint();
			contact.point = point;
			contact.normal = normal;
			// A single contact point at the middle of the overlap; Unity can report several.
			collision.contacts = new ContactPoint[] { contact };
			collision.impactForceSum = relative * mass;
			return collision;
		}

		private static void PushOut(Rigidbody body, Vector3 normal, float depth)
		{
			if (depth > k_skin)
			{
				MoveBody(body, body.transform.position + normal * (depth - k_skin), body.transform.rotation);
			}
			float into = Vector3.Dot(body.velocity, normal);
			if (into < 0f)
			{
				body.velocity -= normal * into;
			}
			// A body resting on a floor loses its sliding and spinning speed to friction.
			if (normal.y > 0.5f)
			{
				// A fixed factor stands in for friction and there is no bounce, while Unity takes
				// friction and bounciness from the colliders' physic materials.
				body.velocity = new Vector3(body.velocity.x * 0.8f, body.velocity.y, body.velocity.z * 0.8f);
				body.angularVelocity *= 0.8f;
			}
		}
	}
}
