// Stand-in for EZ GUI's UIStateToggleBtn, written from the game's calls.
public class UIStateToggleBtn : ControlBase
{
	public string[] states = { "On", "Off" };
	int stateNum;

	public int StateNum
	{
		get { return stateNum; }
	}

	public string StateName
	{
		get { return states[stateNum]; }
	}

	public void SetToggleState(int s)
	{
		stateNum = s;
	}

	public void SetToggleState(string stateName)
	{
		int i = System.Array.IndexOf(states, stateName);
		if (i >= 0)
			stateNum = i;
	}

	public void ToggleState()
	{
		stateNum = (stateNum + 1) % states.Length;
	}

	// A tap steps to the next state before the delegates and the method.
	protected override void OnTap()
	{
		ToggleState();
		Changed();
	}
}
