/*
 * With no open state, OnGUI draws a button for each available state; choosing one opens it or
 * quits. OpenState pushes the state it came from and PreviousMenu pops it, returning to the
 * buttons when that state was null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour
{
	public static MainMenu instance;
	public AudioClip selectClip;
	public MenuState[] states;
	MenuState current;
	Stack<MenuState> previous = new Stack<MenuState>();

	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		foreach(MenuState state in states)
		{
			state.Initialize();
		}
	}
	void OnGUI()
	{
		if(current != null)
		{
			current.DrawGUI();
			return;
		}
		for(int i = 0; i < states.Length; i++)
		{
			// Rows keep their index, so a hidden state leaves a gap.
			if(states[i].IsAvailable() && GUI.Button(new Rect(Screen.width / 2 - 100, 100 + i * 40, 200, 30), states[i].buttonName))
			{
				audio.PlayOneShot(selectClip);
				if(states[i].isExit)
				{
					Application.Quit();
				}
				else
				{
					OpenState(states[i], null);
				}
			}
		}
	}
	public void OpenState(MenuState next, MenuState from)
	{
		previous.Push(from);
		current = next;
		next.OnOpen();
	}
	public void PreviousMenu()
	{
		current.OnPreviousMenu();
		current = previous.Pop();
	}
}
