// Stand-in for UnityEngine.Camera and RenderingPath (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public enum RenderingPath
	{
		DeferredLighting = 2
	}

	// Projects with the camera's transform and the screen size: perspective or orthographic.
	public class Camera : Behaviour
	{
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderingPath renderingPath;

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

		// The first active, enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					if (!go.active || go.tag != "MainCamera")
						continue;
					Camera c = (Camera)go.GetComponent(typeof(Camera));
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		// Half extents of the view at distance 1 (perspective) or of the box (orthographic).
		Vector2 HalfSize()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = HalfSize();
			float d = orthographic ? 1f : l.z;
			return new Vector3(l.x / (d * h.x) * 0.5f + 0.5f, l.y / (d * h.y) * 0.5f + 0.5f, l.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		// The ray starts on the near plane and goes through the viewport point.
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector2 h = HalfSize();
			Vector3 off = new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, 0f);
			Quaternion r = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + r * (off + new Vector3(0, 0, nearClipPlane)), r * Vector3.forward);
			Vector3 dir = r * (off + Vector3.forward);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			return ViewportPointToRay(ScreenToViewportPoint(s));
		}
	}
}
