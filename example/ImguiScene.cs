// The IMGUI menu "imgui-menu": MainMenu with its MenuStates, as the old menu scene would hold them (skins are blank
// placeholders with the custom styles that Meta.ShowConfirm uses).
using UnityEngine;

public static partial class Levels
{
	static void RegisterImgui()
	{
		Engine.RegisterScene("imgui-menu", ImguiMenu);
	}

	static void ImguiMenu()
	{
		GameObject go = new GameObject("Main Menu");
		go.AddComponent<AudioSource>();
		MainMenu menu = go.AddComponent<MainMenu>();
		menu.selectClip = new AudioClip();
		GUISkin skin = new GUISkin();
		NewGame newGame = MenuState<NewGame>(go, "New Game", "New Game");
		newGame.skin = newGame.hdSkin = skin;
		newGame.charState = MenuState<PreGame>(go, "", "Create Character");
		OptionsState options = MenuState<OptionsState>(go, "Options", "Options");
		options.skin = options.skinHD = skin;
		MoreGamesState moreGames = MenuState<MoreGamesState>(go, "More Games", "More Games");
		moreGames.skin = moreGames.skinHD = skin;
		PreGame exit = MenuState<PreGame>(go, "Exit", "");
		exit.isExit = true;
		menu.states = new MenuState[] { newGame, options, moreGames, exit };
	}

	static T MenuState<T>(GameObject menu, string buttonName, string title) where T : MenuState
	{
		T state = Child(menu, buttonName != "" ? buttonName : title).AddComponent<T>();
		state.buttonName = buttonName;
		state.title = title;
		return state;
	}
}
