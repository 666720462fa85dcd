using UnityEngine;

/// <summary>
/// A standard screenplay message event.
/// You can specify as many lines as you like, all in one event.
/// </summary>
[AddComponentMenu("Actions/Show Message")]
public class ShowMessage : MapAction 
{
	public string[] lines;
	public string speaker;
	public MapAction preAction;
	
	public override bool OnRun ()
	{
		if(preAction != null)
		{
			preAction.OnRun();
		}
		
		if(myEvent.entity != null)
		{
			myEvent.entity.GoIdle();
		}
		
		string[] newLines = new string[lines.Length];
		for(int i = 0; i < lines.Length; i++)
		{
			newLines[i] = Screenplay.instance.GetString(lines[i]);
		}
		
		
		MessageWindow.instance.Create(speaker,newLines,new MessageWindow.MessageCompleted(EndAction));
		return false;
	}
}
