// Stand-in for EZ GUI's SpriteRoot (the base of its sprites, texts and controls), written from the game's calls.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public delegate void OnStart(GameObject go);
	public OnStart onStart;
	public Vector3 screenPos;
	public bool positionInScreenSpace;
	public float width, height;
	public Color color = Color.white;
	public Camera renderCamera;
	protected bool hidden;

	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
	}

	// onStart is called once the sprite is set up, before its first frame.
	protected virtual void Start()
	{
		if (onStart != null)
			onStart(gameObject);
	}

	public void Hide(bool hide)
	{
		hidden = hide;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// For the host: active, not hidden, and every panel above it shown.
	public bool IsVisible()
	{
		if (!gameObject.active || hidden)
			return false;
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UIPanelBase panel = t.GetComponent<UIPanelBase>();
			if (panel != null && !panel.IsShown)
				return false;
		}
		return true;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	public void PositionOnScreen()
	{
	}
}
