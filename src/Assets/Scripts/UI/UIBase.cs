/*
 * Base for the UI scripts: Awake and Start call the OnAwake and OnStart hooks that subclasses
 * override, and Start wraps OnStart between UIParser's Build and Ready. It also owns the confirm
 * dialog, which switches off the current panel's controls until CloseConfirm, and helpers that
 * make sprites and texts on GUICamera.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
	public Camera GUICamera;
	public UIPanelManager panelManager;
	public Color topicColor = Color.yellow;
	public AudioSource onOverSource;
	public MonoBehaviour[] alternateReceivers = new MonoBehaviour[0];
	public EZValueChangedDelegate slideValueChanged;

	protected void Awake()
	{
		OnAwake();
	}
	// The layout is built before OnStart; guiReady and GUIReady come after it.
	protected void Start()
	{
		UIParser.instance.Build(this);
		OnStart();
		UIParser.instance.Ready();
	}
	protected virtual void OnAwake()
	{
	}
	protected virtual void OnStart()
	{
	}
	public virtual void GUIReady()
	{
	}
	public virtual void InputDelegate(ref POINTER_INFO info)
	{
	}
	/// <summary>
	/// Both act on whichever panel is current at the call, so ShowConfirm and CloseConfirm must be
	/// paired while the same panel stays current.
	/// </summary>
	protected virtual void DisableControls()
	{
		panelManager.CurrentPanel.controlIsEnabled = false;
	}
	protected virtual void EnableControls()
	{
		panelManager.CurrentPanel.controlIsEnabled = true;
	}
	public void ShowConfirm(string message)
	{
		ShowConfirm("Are you sure?", message);
	}
	// The layout's panel "Confirm" holds the texts "ConfirmTopic" and "ConfirmText" and the buttons Accept and Cancel.
	public void ShowConfirm(string title, string message)
	{
		// Controls go off first, so the panel below can't be used while the dialog shows.
		DisableControls();
		UIParser.instance.GetText("ConfirmTopic").SetColor(topicColor);
		UIParser.instance.GetText("ConfirmTopic").Text = title;
		UIParser.instance.GetText("ConfirmText").Text = message;
		UIParser.instance.GetPanel("Confirm").StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	public void CloseConfirm()
	{
		UIParser.instance.GetPanel("Confirm").StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		EnableControls();
	}
	public MonoBehaviour GetAlternateReceiver(string receiverName)
	{
		// Matches by GameObject name and returns the first match, or null when none has that name.
		foreach(MonoBehaviour receiver in alternateReceivers)
		{
			if(receiver.name == receiverName)
			{
				return receiver;
			}
		}
		return null;
	}
	// A panel holding one full-screen sprite, "Fade button", that fades in by params when brought in.
	public UIPanel CreateFullscreenPanel(Texture2D texture, AnimParams fadeParams)
	{
		UIPanel panel = UIPanel.Create("Fullscreen Panel", Vector3.zero);
		SimpleSprite sprite = CreateSprite(panel.transform);
		sprite.name = "Fade button";
		sprite.renderer.material.mainTexture = texture;
		sprite.SetSize(Screen.width, Screen.height);
		// The sprite starts in the params' colour; the first animation of the BringInForward
		// transition then fades it by the same params.
		sprite.SetColor(fadeParams.color);
		EZTransition transition = panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		transition.Add();
		transition.animParams[0].Copy(fadeParams);
		transition.animationTypes[0] = EZAnimation.ANIM_TYPE.FadeSprite;
		return panel;
	}
	public SimpleSprite CreateSprite(Transform parent)
	{
		SimpleSprite sprite = SimpleSprite.Create("Sprite", Vector3.zero);
		sprite.transform.parent = parent;
		sprite.SetCamera(GUICamera);
		return sprite;
	}
	public SpriteText CreateSpriteText(string text, string font, SpriteText.OnStart onStart, float x, float y, float z)
	{
		SpriteText spriteText = new GameObject(text).AddComponent<SpriteText>();
		spriteText.Text = text;
		spriteText.SetCamera(GUICamera);
		spriteText.positionInScreenSpace = true;
		spriteText.screenPos = new Vector3(x, y, z);
		spriteText.onStart = onStart;
		return spriteText;
	}
	public static void SetSpriteTexture(SimpleSprite sprite, Texture2D texture)
	{
		sprite.renderer.material.mainTexture = texture;
		// Shows the whole texture at its pixel size.
		sprite.SetUVs(new Rect(0, 0, 1, 1));
		sprite.SetSize(texture.width, texture.height);
	}
	public void UpdateButtonState(UIButton button, bool enabled)
	{
		button.SetControlState(enabled ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		// Disabled buttons also get grey text, enabled ones white.
		button.spriteText.SetColor(enabled ? Color.white : Color.gray);
	}
	public void PlayClip(AudioClip clip, float volume)
	{
		// PlayOneShot lets clips overlap instead of cutting each other off.
		onOverSource.PlayOneShot(clip, volume);
	}
}
