// Engine stand-in: colliders with world bounds, rigidbodies as data, layers, and Physics queries
// (Raycast, RaycastAll, OverlapSphere) tested against the bounds of the enabled colliders, nearest
// first, honouring the layer mask. There is no simulation: trigger and collision messages come from
// the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The world box around the collider.</summary>
		public Bounds bounds {
			get {
				Bounds local = LocalBounds();
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				}
				return world;
			}
		}
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

		/// <summary>Distance along the ray to the collider, or false.</summary>
		internal virtual bool Intersect(Ray _ray, out float _distance) { return bounds.IntersectRay(_ray, out _distance); }
		/// <summary>
		/// Except for spheres, colliders are hit and overlapped as this axis-aligned world box, so
		/// a rotated box or a capsule counts as larger than its shape, unlike Unity, which tests
		/// the exact collider shape.
		/// </summary>
		internal virtual bool Overlaps(Vector3 _center, float _radius) { return bounds.SqrDistance(_center) <= _radius * _radius; }

		public bool Raycast(Ray _ray, out RaycastHit _hit, float _distance)
		{
			_hit = new RaycastHit();
			float d;
			if (!enabled || !Intersect(_ray, out d) || d > _distance) return false;
			_hit = Physics.MakeHit(this, _ray, d);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }
		float WorldRadius() { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		internal override bool Intersect(Ray _ray, out float _distance)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius();
			Vector3 oc = _ray.origin - c;
			float b = Vector3.Dot(oc, _ray.direction), q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			_distance = 0;
			if (disc < 0) return false;
			float s = Mathf.Sqrt(disc);
			float t = -b - s;
			if (t < 0) t = -b + s;
			if (t < 0) return false;
			_distance = q <= 0 ? 0 : t;
			return true;
		}
		internal override bool Overlaps(Vector3 _center, float _radius)
		{
			float r = WorldRadius() + _radius;
			return (transform.TransformPoint(center) - _center).sqrMagnitude <= r * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>0, 1, 2: the axis X, Y or Z the capsule runs along.</summary>
		public int direction { get; set; } = 1;
		internal override Bounds LocalBounds()
		{
			Vector3 size = Vector3.one * radius * 2f;
			size[direction] = Mathf.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}




	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	/// <summary>Rigidbody as data: forces change the velocity, nothing moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 _force) { AddForce(_force, ForceMode.Force); }
		/// <summary>
		/// The velocity changes at once here, whereas Unity gathers forces and applies them in the
		/// next physics step; nothing in this stub then moves the body or applies gravity or drag.
		/// </summary>
		public void AddForce(Vector3 _force, ForceMode _mode)
		{
			if (isKinematic) return;
			switch (_mode) {
				case ForceMode.Force: velocity += _force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += _force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += _force / mass; break;
				default: velocity += _force; break;
			}
		}
		public void AddRelativeForce(Vector3 _force, ForceMode _mode) { AddForce(transform.TransformDirection(_force), _mode); }
		public void AddExplosionForce(float _force, Vector3 _position, float _radius) { AddExplosionForce(_force, _position, _radius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float _force, Vector3 _position, float _radius, float _upwardsModifier, ForceMode _mode)
		{
			Vector3 d = transform.position - (_position - Vector3.up * _upwardsModifier);
			float falloff = _radius > 0 ? 1f - Mathf.Clamp01(d.magnitude / _radius) : 1f;
			AddForce(d.normalized * _force * falloff, _mode);
		}
	}


	/// <summary>What a collision message carries; the host fills it when it sends one.</summary>
	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask
	{
		static readonly List<string> layerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value { get; set; }
		public static implicit operator int(LayerMask _mask) { return _mask.value; }
		public static implicit operator LayerMask(int _value) { return new LayerMask { value = _value }; }
		/// <summary>The built-in layers keep their numbers; the project's own layers take the free numbers from 8 on, one per name.</summary>
		public static int NameToLayer(string _name)
		{
			// A name not found is added as a new layer here, whereas Unity returns -1 for any
			// layer name the project does not define.
			int i = layerNames.IndexOf(_name);
			if (i >= 0) return i;
			if (layerNames.Count >= 32) return -1;
			layerNames.Add(_name);
			return layerNames.Count - 1;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = ~0;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		static IEnumerable<Collider> Colliders(int _layerMask)
		{
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (c.enabled && (_layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
			}
		}

		internal static RaycastHit MakeHit(Collider _c, Ray _ray, float _distance)
		{
			// The normal is the axis of the bounding-box face closest to the hit point, or the
			// reversed ray direction if every extent is zero, unlike Unity, which gives the normal
			// of the collider's real surface.
			Vector3 point = _ray.GetPoint(_distance);
			Vector3 normal = -_ray.direction;
			Bounds b = _c.bounds;
			Vector3 local = point - b.center;
			Vector3 ext = b.extents;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				if (ext[i] <= 0) continue;
				float gap = Math.Abs(Math.Abs(local[i]) - ext[i]);
				if (gap < best) { best = gap; Vector3 n = Vector3.zero; n[i] = Math.Sign(local[i]); normal = n; }
			}
			return new RaycastHit { point = point, normal = normal, distance = _distance, collider = _c };
		}

		public static RaycastHit[] RaycastAll(Ray _ray, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(_layerMask)) {
				float d;
				// As in the engine, a collider that holds the ray's origin (distance 0) is not hit.
				if (c.Intersect(_ray, out d) && d > 0 && d <= _distance) hits.Add(MakeHit(c, _ray, d));
			}
			// Hits come sorted nearest first, while Unity's RaycastAll promises no order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 _origin, Vector3 _direction, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(_origin, _direction), _distance, _layerMask);
		}

		public static bool Raycast(Ray _ray, out RaycastHit _hit, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(_ray, _distance, _layerMask);
			_hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray _ray, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(_ray, out hit, _distance, _layerMask);
		}
		public static bool Raycast(Vector3 _origin, Vector3 _direction, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(_origin, _direction), _distance, _layerMask);
		}
		public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hit, float _distance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(_origin, _direction), out _hit, _distance, _layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 _position, float _radius, int _layerMask = AllLayers)
		{
			return Colliders(_layerMask).Where(c => c.Overlaps(_position, _radius)).ToArray();
		}

	}
}
