/*
 * Shows a series of dialogue messages through IngameUI's dialogue panel and calls a callback after
 * the last one. The instance is created on first access from a resource prefab, with an HD variant
 * when Settings.DoubleSize is set. Create shows the first message, and Update advances on mouse or
 * "Accept" input.
 */
using UnityEngine;

public class MessageWindow : MonoBehaviour
{
	public delegate void MessageCompleted();
	string[] messages;
	private static MessageWindow _instance;
    public GUISkin skin;
	public int width = 300;
	public int height = 100;
	public int bottom = 10;
    MessageCompleted callback;
    int currentMessage = 0;
    Rect windowRect;
    bool isDown = false;
    string title;
    bool isVisible = false;

	public static MessageWindow instance 
	{
        get
        {
		    // Lazily instantiates the prefab; after CleanUp clears the field, the next access
		    // creates a new one.
		    if (!_instance) 
		    {
                string path = Settings.DoubleSize ? "MessageWindowHD" : "MessageWindow";
			    GameObject messageBox = (GameObject)Instantiate((GameObject)Resources.Load(path), new Vector3(0.5f, 0, 0), Quaternion.identity);
			    _instance = (MessageWindow)messageBox.GetComponent(typeof(MessageWindow));
		    }
		    return _instance;
        }
	}

    public void Create(string[] messages, MessageCompleted callback)
    {
       
        Create(string.Empty, messages, callback);
    }

    public void Create(string title, string[] messages, MessageCompleted callback)
    {
        // The title "You" is replaced by the player's name with a fixed surname added.
        if (title == "You") this.title = Meta.playerName + " Cristo"; // HACK
        else this.title = title;
        GUILogic.instance.Hide();
        this.callback = callback;
        this.messages = messages;
        isVisible = true;
        currentMessage = 0;
        isDown = false;
        IngameUI.instance.ShowDialogue(this.title, messages[currentMessage]);
    }

    public void NextMessage()
    {
        currentMessage++;
        IngameUI.instance.SetDialogueText(messages[currentMessage]);
    }

    protected void OnGUI()
    {       
    }

    protected virtual void Update()
    {
        if (!isVisible) return;

        Vector2 mousePos = Input.mousePosition;
        mousePos.y = Screen.height - mousePos.y;
        if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Accept"))
        {
            isDown = true;
        }
        // A release counts only after a press has been seen since Create, and isDown stays set
        // after that. On the last message the dialogue closes and the callback runs; otherwise the
        // next message is shown.
        if (isDown && (Input.GetMouseButtonUp(0) || Input.GetButtonUp("Accept")))
        {
            if (currentMessage == messages.Length - 1)
            {
                IngameUI.instance.CloseDialogue();
                isVisible = false;
                isDown = false;
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                NextMessage();
            }
        }
    }

    public static void CleanUp()
    {
		_instance = null;
    }
}
