/*
 * Drives the main camera, which keeps a fixed offset (distance) from what it follows. Awake
 * applies settings and may strip weather emitters, and Start picks the player as the target and
 * sets the offset. Each frame Update picks one mode in priority order: shake jitter, frozen, look
 * at followThis, the midpoint of two combatants, the midpoint of target and the control target,
 * target alone, and otherwise the player again. LerpToCam copies another camera and freezes
 * following through dontFollow. SetTarget clears that and eases rotation and FOV back through
 * ToDefaults. Zoom scales the offset within bounds, and OnPostRender draws a debug overlay.
 */
using UnityEngine;
using System.Collections;
using ActorExtensions;

public class Follow : MonoBehaviour {
	GameObject target;
	public Vector3 distance;
	/// <summary>
	/// Set in Start to the length of the offset; Zoom keeps the offset length strictly between
	/// minDistance and this.
	/// </summary>
	float maxDistance;
	float minDistance = 2f;
	public static Follow instance;
	public bool smoothScroll = true;
	bool dontFollow;
	Quaternion defaultRotation;
	Transform attacker;
	Transform defender;
	bool followCombat;
	
	float zoomFov = 20;
	/// <summary>
	/// Field of view that ToDefaults and ZoomOutCo return to, and SetTarget compares against.
	/// </summary>
	float oldFov = 35;
	
	public bool shake = false;
	private Vector3 shakePoint;
	
	/// <summary>
	/// While set, Update only rotates toward this transform and leaves the position alone.
	/// </summary>
	public Transform followThis;
	
	Light diceLight;
	
	private Material lineMaterial;
	
	private Rect debugRect;
	private bool drawDebugRect;

	/// <summary>
	/// Private and false, so OnPostRender returns straight away.
	/// </summary>
	private bool debug = false;
	
	protected void OnPostRender() {
		if(!debug)
			return;
		
		if(!lineMaterial) {
            // Line material built once from inline shader source, with alpha blending and no depth
            // write.
            lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				"    Blend SrcAlpha OneMinusSrcAlpha " +
				"    ZWrite Off Cull Off Fog { Mode Off } " +
				"    BindChannels {" +
				"      Bind \"vertex\", vertex Bind \"color\", color }} } }");
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}

		// Draws yellow lines from the player's screen point out to all four screen edges.
		var point = Camera.main.WorldToScreenPoint(PlayerLogic.Instance.transform.position);
		
		GL.PushMatrix();
		lineMaterial.SetPass(0);
		GL.LoadPixelMatrix();
		GL.Color(Color.yellow);
		// GL.LINES joins vertices in pairs, so each rectangle edge below repeats its corner.
		GL.Begin(GL.LINES);
		GL.Vertex3(point.x, point.y, 0);
		GL.Vertex3(point.x, 0, 0);
		GL.Vertex3(point.x, point.y, 0);
		GL.Vertex3(point.x, Screen.height, 0);
		GL.Vertex3(point.x, point.y, 0);
		GL.Vertex3(0, point.y, 0);
		GL.Vertex3(point.x, point.y, 0);
		GL.Vertex3(Screen.width, point.y, 0);
		
		if(drawDebugRect) {
			GL.Vertex3(debugRect.xMin, debugRect.yMin, 0);
			GL.Vertex3(debugRect.xMax, debugRect.yMin, 0);
			GL.Vertex3(debugRect.xMax, debugRect.yMin, 0);
			GL.Vertex3(debugRect.xMax, debugRect.yMax, 0);
			GL.Vertex3(debugRect.xMax, debugRect.yMax, 0);
			GL.Vertex3(debugRect.xMin, debugRect.yMax, 0);
			GL.Vertex3(debugRect.xMin, debugRect.yMax, 0);
			GL.Vertex3(debugRect.xMin, debugRect.yMin, 0);
		}
		
		GL.End();
		GL.PopMatrix();
	}

	public void DrawDebugRect(Rect r) {
		debugRect = r;
		drawDebugRect = true;
	}
	
	void Awake() {
		gameObject.AddComponent(typeof(AudioController));
		
		instance = this;
		if(Application.isEditor)
			Settings.LoadSettings();
		Settings.SetCameraSettings(gameObject);
		if(audio != null)
			audio.volume = Settings.musicVolume;
				
		// With weather effects off, child objects carrying a ParticleEmitter are destroyed.
		if(!Settings.weatherEffects && Meta.saveGame) {
			foreach(Transform t in transform) {
				ParticleEmitter e = t.particleEmitter;
				if(e != null)
					Destroy(t.gameObject);
			}
		}
	}
	
	protected void Start() {
		foreach(Transform t in transform) {
			Camera c = t.camera;
			// Child cameras get depth 100, so they render after lower-depth cameras.
			if(c != null)
				c.depth = 100;
		}
		target = PlayerLogic.Instance.gameObject;
		distance = new Vector3(-4.25f, 6, -4);
		
		camera.farClipPlane = 30;
		camera.fieldOfView = 35;
		// Overrides the earlier offset. Its length is sqrt(6.5² + 9² + 6²) ≈ 12.62, which becomes
		// maxDistance.
		distance = new Vector3(-6.5f, 9, -6);
		
		maxDistance = distance.magnitude;
		
		defaultRotation = transform.rotation;
	}

	public void SetTarget(GameObject go) {
		target = go;
		// Restores the defaults only when following was frozen or the FOV was changed.
		if(dontFollow || oldFov != camera.fov) {
			StartCoroutine(ToDefaults());
			dontFollow = false;
		}
	}

	public void FollowTransform(Transform t) {
		followThis = t;
	}

	public void EndFollow() {
		followThis = null;
		transform.rotation = defaultRotation;
	}
	
	public void FollowCombat(MapEntity attacker, MapEntity defender) {
		// The first field gets whichever side is the player, the second the other; if neither is
		// the player, they end up swapped.
		this.attacker = attacker.type == EntityType.Player? attacker.transform: defender.transform;
		this.defender = attacker.type != EntityType.Player? attacker.transform: defender.transform;

		followCombat = true;
	}
	
	public void EndFollowCombat() {
		followCombat = false;
	}

	IEnumerator ToDefaults() {
		Quaternion startRot = transform.rotation;
		
		float fov = camera.fieldOfView;
		float t = 0;
		while(t < 1) {
			transform.rotation = Quaternion.Lerp(startRot, defaultRotation, t);

			camera.fieldOfView = Mathf.Lerp(fov, oldFov, t);
			
			yield return null;
			// t grows by deltaTime, so the return takes about one second.
			t += Time.deltaTime;
		}
		camera.fieldOfView = oldFov;	
		transform.rotation = defaultRotation;
	}
	
	public void RemoveTarget() {
		target = null;
	}

	public void ZoomIn() {
		StartCoroutine(ZoomInCo());
	}

	public void ZoomOut() {
		StartCoroutine(ZoomOutCo());
	}

	IEnumerator ZoomInCo() {
		float t = 0;
		// Multiplying by 3 gives about a third of a second; it always starts from oldFov, whatever
		// the current FOV.
		while(t <= 1) {
			camera.fieldOfView = Mathf.Lerp(oldFov, zoomFov, t);
			yield return null;
			t += (Time.deltaTime * 3);
		}
		camera.fieldOfView = zoomFov;
	}

	IEnumerator ZoomOutCo() {
		float t = 0;
		while(t <= 1) {
			camera.fieldOfView = Mathf.Lerp(zoomFov, oldFov, t);
			yield return null;
			t += (Time.deltaTime * 3);
		}
		camera.fieldOfView = oldFov;
	}
	
	void Update() {
		if(shake) {
			// Jitters within 0.03 units of the position saved by StartCameraShake, skipping all
			// following.
			transform.position = shakePoint + Random.insideUnitSphere * 0.03f;
			return;
		}
		if(dontFollow)
			return;

		if(followThis != null) {
			transform.LookAt(followThis);
		} else if(followCombat) {
			Vector3 point = attacker.position + (defender.position - attacker.position) * 0.5f;
			// Each frame covers deltaTime*3 of the remaining gap; at 60 fps that is 5%, giving an
			// eased catch-up.
			transform.position = Vector3.Lerp(transform.position, point + distance, Time.deltaTime * 3);
		} else if(!Meta.eventRunning && ControlLogic.Instance != null && ControlLogic.Instance.currentTarget != null) {
			// Frames the midpoint between the followed target and the control target.
			Vector3 point = target.transform.position + (ControlLogic.Instance.currentTarget.transform.position - target.transform.position) * 0.5f;
			if(smoothScroll)
				transform.position = Vector3.Lerp(transform.position, point + distance, Time.deltaTime * 3);
			else
				transform.position = point + distance;
		} else if(target != null) {
			if(smoothScroll)
				transform.position = Vector3.Lerp(transform.position, target.transform.position + distance, Time.deltaTime * 3);
			else
				transform.position = target.transform.position + distance;
		} else {
			// With no target, it falls back to the player and moves from the next frame on.
			target = PlayerLogic.Instance.gameObject;
		}
	}

	public void LerpToCam(GameObject cam, float speed, bool smooth) {
		if(smooth) {
			StartCoroutine(AnimateToCam(cam, speed));
		} else {
			target = null;
			// Following stays frozen until SetTarget clears dontFollow.
			dontFollow = true;
			
			camera.fieldOfView = cam.camera.fieldOfView;
			transform.position = cam.transform.position;
			transform.rotation = cam.transform.rotation;
		}
	}

	public void LerpToCam(GameObject cam, float speed) {
		LerpToCam(cam, speed, true);
	}
	
	public void StartCameraShake() {
		shakePoint = transform.position;
		shake = true;
	}

	public void Shake(float time) {
		StartCameraShake();
		// Invoke finds the method by its name string, so renaming EndCameraShake silently stops
		// the shake from ending.
		Invoke("EndCameraShake", time);
	}
	
	public void EndCameraShake() {
		shake = false;
		transform.position = shakePoint;
	}

	IEnumerator AnimateToCam(GameObject cam, float speed) {
		Vector3 start = transform.position;
		Quaternion startRot = transform.rotation;
		
		float fov = camera.fieldOfView;
		target = null;
		dontFollow = true;
		
		float t = 0;
		while(t < 1) {
			transform.position = Vector3.Lerp(start, cam.transform.position, t);
			transform.rotation = Quaternion.Lerp(startRot, cam.transform.rotation, t);
			camera.fieldOfView = Mathf.Lerp(fov, cam.camera.fieldOfView, t);
			
			yield return null;
			// A speed of 1 takes about one second. Afterwards dontFollow stays set, and the FOV is
			// left at its last interpolated value.
			t += (Time.deltaTime * speed);
		}
		
		transform.position = cam.transform.position;
		transform.rotation = cam.transform.rotation;
	}
	
	public void Zoom(float zoom) {
		// Zoom(1) scales by 0.9, so 12.62 becomes 11.36 and is accepted. Zoom(-1) scales by 1.1,
		// which at the starting length exceeds maxDistance and is ignored.
		zoom *= -0.1f;
		float magnitude = distance.magnitude * (1 + zoom);
		if(magnitude < maxDistance && magnitude > minDistance)
			distance *= 1 + zoom;
	}
}
