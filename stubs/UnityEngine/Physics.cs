// Stand-in for the game engine's cameras, colliders and ray casts (not the engine itself): no
// rendering and no simulation, only the geometry that the scripts ask about.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		float aspectValue = -1;

		public float aspect
		{
			get { return aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; }
			set { aspectValue = value; }
		}

		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (var camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.tag == "MainCamera") return camera;
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			var tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var x = (screen.x / Screen.width * 2 - 1) * tan * aspect;
			var y = (screen.y / Screen.height * 2 - 1) * tan;
			// The ray starts at the camera's position; the engine starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			var tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var x = (local.x / local.z / (tan * aspect) + 1) * 0.5f * Screen.width;
			var y = (local.y / local.z / tan + 1) * 0.5f * Screen.height;
			return new Vector3(x, y, local.z);
		}

		internal static bool SeenByAny(Vector3 world)
		{
			foreach (var camera in FindObjectsOfType<Camera>())
			{
				if (!camera.enabled) continue;
				var screen = camera.WorldToScreenPoint(world);
				if (screen.z > camera.nearClipPlane && screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height) return true;
			}
			return false;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>
		/// Every collider type but BoxCollider keeps this miss, so Raycast only ever hits boxes,
		/// unlike the engine.
		/// </summary>
		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>Added beside a mesh, the box takes the mesh's bounds.</summary>
		internal override void OnAdded()
		{
			var filter = gameObject.GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null) return;
			center = filter.sharedMesh.bounds.center;
			size = filter.sharedMesh.bounds.size;
		}

		Vector3[] Corners()
		{
			var m = transform.localToWorldMatrix;
			var e = size * 0.5f;
			var corners = new Vector3[8];
			for (var i = 0; i < 8; i++)
				corners[i] = m.MultiplyPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
			return corners;
		}

		public override Bounds bounds { get { return Bounds.FromPoints(Corners()); } }

		/// <summary>Slab test in the box's own space; the parameter carries back to the world ray.</summary>
		internal override bool Intersect(Ray ray, out float distance)
		{
			var m = transform.worldToLocalMatrix;
			var origin = m.MultiplyPoint(ray.origin) - center;
			var direction = m.MultiplyVector(ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			var half = size * 0.5f;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, h = { half.x, half.y, half.z };
			distance = 0;
			for (var axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(d[axis]) < 1e-9f)
				{
					if (o[axis] < -h[axis] || o[axis] > h[axis]) return false;
					continue;
				}
				var t1 = (-h[axis] - o[axis]) / d[axis];
				var t2 = (h[axis] - o[axis]) / d[axis];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || far < 0) return false;
			// An origin inside the box gives a hit at distance 0; the engine's ray casts do not
			// detect a collider that the ray starts inside.
			distance = Math.Max(near, 0);
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			var best = float.PositiveInfinity;
			foreach (var collider in FindColliders())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				if (!collider.Intersect(ray, out var distance) || distance > maxDistance || distance >= best) continue;
				best = distance;
				hit = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = collider };
			}
			return hit.collider != null;
		}

		static Collider[] FindColliders() { return Object.FindObjectsOfType<Collider>(); }
	}
}
