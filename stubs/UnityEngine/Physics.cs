// Stand-in for UnityEngine.Plane, Ray, RaycastHit, Physics and LayerMask (Unity engine), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			dir = direction.normalized;
		}

		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return origin + dir * distance;
		}
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		// True when the ray meets the plane in front of its origin; enter = the distance along the ray.
		public bool Raycast(Ray ray, out float enter)
		{
			float v = Vector3.Dot(ray.direction, normal);
			float n = -Vector3.Dot(ray.origin, normal) - distance;
			if (Mathf.Approximately(v, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = n / v;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	// Nothing in the stand-in has physical colliders, so no ray hits anything.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			return false;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		// Stable index per name: Unity's built-in layers first, new names from 8 on.
		public static int NameToLayer(string name)
		{
			int i = names.IndexOf(name);
			if (i < 0)
			{
				names.Add(name);
				i = names.Count - 1;
			}
			return i;
		}
	}
}
