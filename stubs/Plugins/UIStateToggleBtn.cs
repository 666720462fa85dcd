// Stand-in for EZ GUI's UIStateToggleBtn, written from the game's calls.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	string[] states = { "On", "Off" };
	int stateNum;

	public string StateName
	{
		get { return states[stateNum]; }
	}

	public void SetToggleState(string stateName)
	{
		stateNum = System.Array.IndexOf(states, stateName);
	}

	// A tap steps to the next state before the delegates and the method.
	protected override void OnTap()
	{
		stateNum = (stateNum + 1) % states.Length;
		Changed();
	}
}
