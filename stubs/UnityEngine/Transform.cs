// Engine stand-in: Transform, the parent/child hierarchy with local and world position, rotation and
// scale computed through the chain of parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

		#region Hierarchy
		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			if (_parent == parentTransform) return;
			for (Transform p = _parent; p != null; p = p.parentTransform) if (p == this) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			bool willBeActive = gameObject.activeSelf && !gameObject.isAsset && (_parent == null || _parent.gameObject.activeInHierarchy);
			if (wasActive && !willBeActive) Loop.Deactivate(gameObject);
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = _parent;
			if (_parent != null) _parent.children.Add(this);
			if (_worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!wasActive && willBeActive) Loop.Activate(gameObject);
		}
		static float Div(float a, float b) { return Math.Abs(b) < 1e-8f ? a : a / b; }

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		[Obsolete] public int GetChildCount() { return children.Count; }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws a
		/// UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int _index) { return children[_index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>Finds a child by name, or by a path such as "Child/Grandchild".</summary>
		public Transform Find(string _name)
		{
			Transform t = this;
			foreach (string part in _name.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children) if (!c.destroyed && c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string _name) { return Find(_name); }

		/// <summary>This transform and every transform below it, depth first.</summary>
		internal IEnumerable<Transform> AllDescendants()
		{
			yield return this;
			foreach (Transform c in children.ToArray()) foreach (Transform d in c.AllDescendants()) yield return d;
		}
		#endregion

		#region World space
		public Vector3 position {
			get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		/// <summary>
		/// Unity sets rotation to just the turn from world up to the value. This stub applies that
		/// turn on top of the current rotation, so the two agree only when the rotation starts as
		/// identity. The right setter below differs in the same way.
		/// </summary>
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromToRotation(Vector3.up, value) * rotation; } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromToRotation(Vector3.right, value) * rotation; } }
		static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
		{
			Vector3 axis = Vector3.Cross(_from, _to);
			float angle = Vector3.Angle(_from, _to);
			if (axis.sqrMagnitude < 1e-10f) axis = Math.Abs(_from.x) < 0.9f ? Vector3.Cross(_from, Vector3.right) : Vector3.Cross(_from, Vector3.up);
			return Quaternion.AngleAxis(angle, axis);
		}
		/// <summary>
		/// The matrix is built from world position, rotation and lossyScale. Under a rotated parent
		/// with unequal scale it therefore lacks the skew that Unity's matrix carries, since Unity
		/// multiplies the local matrices of the whole chain.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

		public Vector3 TransformPoint(Vector3 _p)
		{
			Vector3 p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, _p);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 _p)
		{
			Vector3 p = parentTransform == null ? _p : parentTransform.InverseTransformPoint(_p);
			Vector3 local = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
			return new Vector3(Div(local.x, localScaleValue.x), Div(local.y, localScaleValue.y), Div(local.z, localScaleValue.z));
		}
		public Vector3 TransformDirection(Vector3 _d) { return rotation * _d; }
		public Vector3 InverseTransformDirection(Vector3 _d) { return Quaternion.Inverse(rotation) * _d; }
		#endregion

		#region Moving
		public void Translate(Vector3 _translation) { Translate(_translation, Space.Self); }
		public void Translate(Vector3 _translation, Space _relativeTo)
		{
			position += _relativeTo == Space.World ? _translation : TransformDirection(_translation);
		}

		public void Rotate(Vector3 _eulerAngles) { Rotate(_eulerAngles, Space.Self); }
		public void Rotate(Vector3 _eulerAngles, Space _relativeTo)
		{
			Quaternion q = Quaternion.Euler(_eulerAngles);
			if (_relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 _axis, float _angle) { Rotate(_axis, _angle, Space.Self); }
		public void Rotate(Vector3 _axis, float _angle, Space _relativeTo)
		{
			if (_relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(_angle, _axis);
			else rotation = Quaternion.AngleAxis(_angle, _axis) * rotation;
		}
		public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			position = _point + q * (position - _point);
			rotation = q * rotation;
		}
		public void LookAt(Transform _target) { LookAt(_target.position, Vector3.up); }
		public void LookAt(Transform _target, Vector3 _worldUp) { LookAt(_target.position, _worldUp); }
		public void LookAt(Vector3 _worldPosition) { LookAt(_worldPosition, Vector3.up); }
		public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
		{
			Vector3 d = _worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, _worldUp);
		}
		#endregion
	}
}
