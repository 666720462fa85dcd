/*
 * Shows book text when interacted with: Interact hides the GUI, plays the clip on the collector
 * and opens a message window, handing it Done to restore the GUI and controls.
 */
using UnityEngine;

//Shows a text message
public class Bookstand : InteractiveEntity
{
	public AudioClip clip;
	
	public string[] texts;
	
	public string bookName = "Book";
	
	protected override string GetType()
	{
		return "bookstand";
	}
	
	//Hide the book after use
	public override void OnDeactivate()
	{
		// Only the first renderer found, which may be on this object itself, is hidden.
		Renderer bookRenderer = (Renderer)GetComponentInChildren(typeof(Renderer));
		
		if(bookRenderer != null)
			bookRenderer.enabled = false;
	}
	
	/// <summary>
	/// Passed to MessageWindow.Create in Interact to undo the GUI hiding done there.
	/// </summary>
	public void Done()
	{
		GUILogic.instance.Show();
		ControlLogic.Instance.ShowControls();
	}
	
	public override void Interact(MapEntity collector)
	{
		//Hide GUI
		GUILogic.instance.Hide();
		collector.audio.PlayOneShot(clip);

		MessageWindow.instance.Create(bookName, Screenplay.instance.GetStrings(texts), Done);
	}
}
