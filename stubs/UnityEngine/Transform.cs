// Stand-in for UnityEngine.Transform (Unity engine), written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos = Vector3.zero, scale = Vector3.one;
		internal Quaternion localRot = Quaternion.identity;
		Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			parentT = p;
			p.children.Add(this);
		}

		public Transform root
		{
			get { return parentT == null ? this : parentT.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if (t != null)
					t = t.children.FirstOrDefault(c => c.name == part);
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// Unity derives lossyScale from the world matrix. This stub multiplies the scales axis
			// by axis, so the two can differ when a parent has non-uniform scale and the child is
			// rotated relative to it.
			get { return parentT == null ? scale : Mul(parentT.lossyScale, scale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPos + localRot * Mul(scale, p);
			return parentT == null ? local : parentT.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentT == null ? p : parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (local - localPos);
			return new Vector3(v.x / scale.x, v.y / scale.y, v.z / scale.z);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}
}
