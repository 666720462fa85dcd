// The scenes and prefabs, built in code as Unity's scene and prefab files would hold them (art is a blank placeholder).
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("mainmenu", MainMenu);
		Levels.Register();
		// Three resolutions are offered, from 1024 by 768 up to 1920 by 1080.
		UnityEngine.Screen.resolutions = new Resolution[]
		{
			new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1920, height = 1080 }
		};
		// The two cursor textures are registered by name so that Resources.Load can find them.
		Engine.RegisterResource("cursor-normal", new Texture2D(16, 16));
		Engine.RegisterResource("cursor-wait", new Texture2D(16, 16));
	}

	/// <summary>
	/// Each placeholder texture is named so that, for example, the help slides can be told apart.
	/// </summary>
	static Texture2D Blank(string name)
	{
		Texture2D texture = new Texture2D(16, 16);
		texture.name = name;
		return texture;
	}

	static void MainMenu()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>().clip = new AudioClip();
		camera.AddComponent<SunShafts>();
		camera.AddComponent<SSAOEffect>();
		camera.AddComponent<Vignetting>();

		Camera guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		guiCamera.orthographic = true;
		// Integer division halves the screen height, so one world unit spans one pixel. A height
		// of 768 gives 384, and an odd height of 1081 gives 540.
		guiCamera.orthographicSize = UnityEngine.Screen.height / 2;

		GameObject ui = new GameObject("UI");
		// The main menu's layout is the UI/mainmenu text asset, handed to the UIParser.
		ui.AddComponent<UIParser>().layout = (TextAsset)Resources.Load("UI/mainmenu");
		MainMenuUI menu = ui.AddComponent<MainMenuUI>();
		menu.GUICamera = guiCamera;
		menu.panelManager = ui.AddComponent<UIPanelManager>();
		menu.onOverSource = ui.AddComponent<AudioSource>();
		menu.fadeParams = new AnimParams { duration = 1f, color = Color.black, color2 = Color.clear };
		menu.helpSlides = new Texture2D[] { Blank("help-1"), Blank("help-2") };
	}
}
