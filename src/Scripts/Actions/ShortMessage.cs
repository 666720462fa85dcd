using UnityEngine;

/// <summary>
/// A standard one-line screenplay message.
/// Just the line ids are specified here and the line is then taken from screenplay.
/// </summary>
[AddComponentMenu("Actions/Short Message")]
public class ShortMessage : MapAction 
{
	public string messageId;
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
		
		if(messageId == "$param")
		{
			messageId = myEvent.param;
		}
		
		MessageWindow.instance.Create(speaker,new string[]{Screenplay.instance.GetString(messageId)},new MessageWindow.MessageCompleted(EndAction));
		return false;
	}
}
