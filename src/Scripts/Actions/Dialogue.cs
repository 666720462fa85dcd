/*
 * Plays a scripted conversation. Create parses lines of the form speaker(flags) : text into
 * DialogueLine entries, and OnRun resets the position and shows the first line. Each line's
 * MessageWindow completion callback chains to NextLine, and the last line's callback is
 * EndDialogue. The index field carries the position between callbacks. One speech bubble object is
 * shared by all Dialogue instances and moved to each speaker in turn.
 */
using UnityEngine;

/// <summary>
/// A chain of messages/actions between different people.
/// </summary>
public class Dialogue : MapAction
{
	[System.Serializable]
	public class DialogueLine
	{
		public string speakerName;
		MapEntity _speaker;
		public MapEntity speaker
		{
			get
			{
				// The speaker is looked up by GameObject name on first access and cached, so later
				// reads return the same MapEntity.
				if(_speaker == null)
				{
					_speaker = GameObject.Find(speakerName).GetComponent<MapEntity>();
				}
				
				return _speaker;
			}
		}
		
		public bool noIdle = false;
		public bool noCam = false;
		
		public string text;
		
		public DialogueLine(string speakerName,string text)
		{
			this.speakerName = speakerName;
			this.text = text;
		}
	}
	
	public DialogueLine[] lines;
	
	static GameObject _speechBubble; //A static speech bubble object that is called every time dialogue runs. It's a bit hacky..
	GameObject speechBubble
	{
		get
		{
			// Created from the GUI prefab the first time any dialogue needs it; because the field
			// is static, every later dialogue reuses it.
			if(_speechBubble == null)
			{
				_speechBubble = (GameObject)GameObject.Instantiate(GUILogic.instance.speechBubble);
			}
			
			return _speechBubble;
		}
	}
	
	/// <summary>
	/// Position of the line NextLine will show next; it is advanced after each line is handed to
	/// the message window.
	/// </summary>
	int index = 0;
	
	public override bool OnRun ()
	{
		index = 0;
		Follow.instance.smoothScroll = true;
		NextLine();
		
		// Returns false because the action only finishes when EndDialogue calls EndAction after
		// the last line.
		return false;
	}
	
	public override void Create (string[] arguments)
	{
		//Arguments are formated as followed:
		//speaker(noidle,nocam) : The line of text goes here
		//with () being optional. 
		
		lines = new DialogueLine[arguments.Length]; 
		
		for(int i = 0; i < arguments.Length; i++)
		{
			string line = arguments[i];
			// Everything before the first colon is the speaker part and everything after it is the
			// text, so the text may contain more colons; "Guard(nocam) : Halt" gives speaker
			// Guard, noCam true, text Halt.
			string speaker = line.Substring(0,line.IndexOf(":")).Trim();
			
			bool noIdle = false;
			bool noCam = false;
			
			if(speaker.Contains("("))
			{
				int start = speaker.IndexOf("(");
				// Length of the text between the brackets: for "Guard(noidle)" start is 5 and ')'
				// is at 12, so length is 6 and options is "noidle".
				int length = (speaker.IndexOf(")")-start) - 1;
				
				string options = speaker.Substring(start+1,length).Trim();
				
				speaker = speaker.Substring(0,start).Trim();
				
				string[] flags = Toolbox.ParseList(options);
				foreach(string flag in flags)
				{
					// Flags are matched case-insensitively, and unknown flags are ignored.
					if(flag.ToLower() == "noidle") noIdle = true;
					if(flag.ToLower() == "nocam") noCam = true;
				}
			}
			
			string text = line.Substring(line.IndexOf(":")+1).Trim();
			
			
			
			lines[i] = new DialogueLine(speaker,text);
			lines[i].noIdle = noIdle;
			lines[i].noCam = noCam;
		}
	}
	
	public void NextLine()
	{
		string speakerName = lines[index].speaker.dialogueName;
		
		if(!lines[index].noIdle)
		{
			lines[index].speaker.GoIdle();
		}
		
		//set cam to follow them
		if(!lines[index].noCam)
		{
			Follow.instance.SetTarget(lines[index].speaker.gameObject);
		}
		
		//Place and show speech bubble
		speechBubble.transform.position = lines[index].speaker.transform.position;
		speechBubble.active = true;
		
		// With three lines, indexes 0 and 1 pass NextLine and index 2 passes EndDialogue; index is
		// incremented right after, so the callback reads the following line.
		MessageWindow.instance.Create(speakerName,new string[]{lines[index].text}, (index+1 < lines.Length) ? new MessageWindow.MessageCompleted(NextLine) : new MessageWindow.MessageCompleted(EndDialogue));
		
		index ++;
	}
	
	public void EndDialogue()
	{
		speechBubble.active = false;
		// Hands the camera back to the player once the conversation is over.
		Follow.instance.SetTarget(PlayerLogic.Instance.gameObject);
		
		EndAction();
	}
}
