// Stand-in for Unity's physics: axis-aligned box colliders, ray, sphere and overlap queries by layer, trigger messages, the CharacterController's SimpleMove and Rigidbody forces. No physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 min { get { return transform.position + center - size / 2; } }
		internal Vector3 max { get { return transform.position + center + size / 2; } }
		public Vector3 ClosestPointOnBounds(Vector3 p) { return Vector3.Max(min, Vector3.Min(max, p)); }
	}

	public class CharacterController : Collider {
		public Vector3 velocity { get; private set; }
		public CharacterController() {
			center = new Vector3(0, 1, 0);
			size = new Vector3(1, 2, 1);
		}
		/// <summary>
		/// The move ignores collisions and applies no gravity, and the call always returns true,
		/// unlike Unity, which collides, applies gravity and returns whether the controller is
		/// grounded.
		/// </summary>
		public bool SimpleMove(Vector3 speed) {
			speed.y = 0;
			transform.position += speed * Time.deltaTime;
			velocity = speed;
			return true;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public float mass = 1;
		public Vector3 velocity;
		public void AddForce(Vector3 force) { velocity += force / mass * 0.02f; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> Colliders(int layerMask) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					found.Add(c);
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return SphereCast(ray.origin, 0, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// A collider the sphere already overlaps at its start is not hit.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
			foreach (Collider c in Colliders(layerMask)) {
				if (radius > 0 && (c.ClosestPointOnBounds(origin) - origin).magnitude < radius)
					continue;
				Vector3 cmin = c.min - Vector3.one * radius, cmax = c.max + Vector3.one * radius;
				float[] lo = { cmin.x, cmin.y, cmin.z }, hi = { cmax.x, cmax.y, cmax.z };
				float near = 0, far = maxDistance;
				for (int i = 0; i < 3 && near <= far; i++) {
					if (Math.Abs(dir[i]) < 1e-7f) {
						if (o[i] < lo[i] || o[i] > hi[i])
							far = -1;
						continue;
					}
					float a = (lo[i] - o[i]) / dir[i], b = (hi[i] - o[i]) / dir[i];
					near = Math.Max(near, Math.Min(a, b));
					far = Math.Min(far, Math.Max(a, b));
				}
				if (near > far)
					continue;
				Vector3 at = origin + d * near, point = c.ClosestPointOnBounds(at);
				hitInfo = new RaycastHit { point = point, normal = radius > 0 ? (at - point).normalized : -d, distance = near, collider = c };
				maxDistance = near;
			}
			return hitInfo.collider;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Colliders(layerMask).FindAll(c => (c.ClosestPointOnBounds(position) - position).magnitude <= radius).ToArray();
		}

		// Each frame: forces move the free bodies; OnTriggerEnter goes to both objects when a trigger and another collider begin to overlap.
		internal static void Step() {
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) {
				if (!r.isKinematic) {
					r.velocity.y -= 9.81f * Time.deltaTime;
					r.transform.position += r.velocity * Time.deltaTime;
				}
			}
			List<Collider> all = Colliders(~0);
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider a in all) {
				foreach (Collider b in all) {
					Tuple<Collider, Collider> pair = a.GetHashCode() < b.GetHashCode() ? Tuple.Create(a, b) : Tuple.Create(b, a);
					if (!a.isTrigger || a.gameObject == b.gameObject || !Overlap(a, b) || !now.Add(pair) || touching.Contains(pair))
						continue;
					a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
					if (a && b)
						b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
				}
			}
			touching = now;
		}

		static bool Overlap(Collider a, Collider b) {
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}
	}
}
