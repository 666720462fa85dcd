/*
 * Display spawns a GameObject carrying this component, with its text from Screenplay; its OK
 * button destroys it and then runs the optional callback.
 */
using UnityEngine;

// A tutorial window: its text from the screenplay, closed by OK; visible while it shows
public class Tutorials : MonoBehaviour
{
	public delegate void TutorialsClosed();

	/// <summary>
	/// One flag serves all tutorials: closing any of them clears it, even if another is still
	/// shown.
	/// </summary>
	public static bool visible;

	private string text;
	private TutorialsClosed closed;

	public static void Display(string name, TutorialsClosed callback)
	{
		Debug.Log("Tutorial: " + name);
		Tutorials tutorial = (Tutorials)new GameObject("Tutorial " + name).AddComponent(typeof(Tutorials));
		tutorial.text = Screenplay.instance.GetDescription(name);
		tutorial.closed = callback;
		visible = true;
	}

	void OnGUI()
	{
		Rect window = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 100, 400, 200);
		GUI.Box(window, text);
		if (GUI.Button(new Rect(window.x + 150, window.yMax - 40, 100, 30), "OK"))
		{
			visible = false;
			Destroy(gameObject);
			if (closed != null)
			{
				closed();
			}
		}
	}
}
