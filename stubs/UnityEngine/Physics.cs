// A stand-in for Unity's physics queries: rays against the boxes of the active, enabled colliders
// (a capsule taken as its box), oriented by their transforms.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		internal abstract void GetBox(out Vector3 center, out Vector3 size);

		// Slab test in the box's own axes; a ray that starts inside the box does not hit it.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 center, size, s = transform.lossyScale;
			GetBox(out center, out size);
			Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
			Vector3 o = inv * (ray.origin - transform.position) - Vector3.Scale(center, s), d = inv * ray.direction;
			Vector3 half = Vector3.Scale(size, s) * 0.5f;
			float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, H = { Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z) };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (D[i] == 0) { if (Mathf.Abs(O[i]) > H[i]) return false; continue; }
				float t1 = (-H[i] - O[i]) / D[i], t2 = (H[i] - O[i]) / D[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; axis = i; }
				far = Mathf.Min(far, t2);
			}
			if (axis < 0 || near > far || near < 0 || near > maxDistance) return false;
			float[] n = new float[3];
			n[axis] = D[axis] > 0 ? -1 : 1;
			hitInfo.point = ray.GetPoint(near);
			hitInfo.normal = rot * new Vector3(n[0], n[1], n[2]);
			hitInfo.distance = near;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override void GetBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2;
		public int direction = 1;	// the axis of the capsule: 0 x, 1 y, 2 z
		internal override void GetBox(out Vector3 c, out Vector3 s)
		{
			float d = 2 * radius, h = Mathf.Max(height, d);
			c = center;
			s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);	// all but "Ignore Raycast"

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		// The nearest hit among the enabled colliders of active objects on the masked layers.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Host.AllObjects)
			{
				if ((layerMask & 1 << go.layer) == 0 || !go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					RaycastHit h;
					if (c.enabled && c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
				}
			}
			return found;
		}
	}
}
