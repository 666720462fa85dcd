using UnityEngine;
using System.Collections;

// The script of the scene "LoadLevel": shows the loading screen while it loads Meta.nextLevel
public class LevelLoader : MonoBehaviour
{
	// Both callers pass direct = true (no loading scene); saveLevel: continue there next time
	public static void LoadLevel(string level, bool direct, bool saveLevel)
	{
		Meta.nextLevel = level;
		if (saveLevel)
		{
			Meta.SetSavedString("currentLevel", level);
			SaveGame.Save();
		}
		Application.LoadLevel(level);
	}

	IEnumerator Start()
	{
		Meta.loadingScreenVisible = true;
		DontDestroyOnLoad(gameObject);
		yield return null;
		string level = Meta.nextLevel;
		Debug.Log("Loading level: " + level);
		Application.LoadLevel(level);
		while (Application.loadedLevelName != level)
		{
			yield return null;
		}
		yield return null;
		Meta.loadingScreenVisible = false;
		Debug.Log("Level loaded: " + level);
		Destroy(gameObject);
	}

	void OnGUI()
	{
		GUI.Label(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 10, 100, 20), "Loading...");
	}
}
