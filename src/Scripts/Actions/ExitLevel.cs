/*
 * Moves the player to another level. OnRun hides the GUI and starts LevelExit, which lowers the
 * player on some tiles, resolves the destination, records solved vaults, waits a second and saves
 * player and level. It then fades the audio out with LoadLevel as the callback. LoadLevel goes
 * through Meta.LoadLevel or, with dontUseLoader, calls LevelLoader directly.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Load up a new area (Level).
/// </summary>
[AddComponentMenu("Actions/Exit Level")]
public class ExitLevel : MapAction
{
	public string nextLevel;
	public AudioClip exitSound;
	public bool addToSolved = false;
	public bool dontCheckType = false;
	public bool dontUseLoader = false;
	
	public override void Create (string[] arguments)
	{
		nextLevel = arguments[0];
	}
	
	public override bool OnRun ()
	{
		// Unless dontCheckType is set, only the player triggers an exit, and for any other entity
		// the action finishes at once.
		if(myEvent.entity.type != EntityType.Player && !dontCheckType) return true;
		
		GUILogic.instance.Hide();
		
		StartCoroutine(LevelExit());
		
		return false;
	}
	
	IEnumerator LevelExit()
	{
		Debug.Log("onrun exitlevel");
		Meta.loadPlayer = true;
		
	
		//--Sink into the ground if inside a temple or cave--//
		float sinkIn = 0;
		Tile tile = TilemapLogic.Instance.GetTileAt(PlayerLogic.Instance.entity.Position);
		
		// Tile name prefixes set how far the player sinks: 0.5 units at a cliff entrance, 0.2
		// inside, otherwise none.
		if(tile.name.StartsWith("rl_cliffentrance")) 
		{
			sinkIn = -0.5f;
		}
		if(tile.name.StartsWith("rl_inside"))
		{
			sinkIn = -0.2f;
		}
		
		PlayerLogic.Instance.transform.position += new Vector3(0,sinkIn,0);
		//---//
		
		//Go to next level
		if(nextLevel == "$param")
		{
			// The literal "$param" is replaced by the event's parameter, and the resolved name is
			// written back into nextLevel.
			nextLevel = myEvent.param;
		}
		
		//If this is the end of the demo, the load a special level
		if(nextLevel == "WorldMap" && Settings.isDemo)
		{
			nextLevel = "demo-over";
		}
		
		if(exitSound != null)
		{
			PlayerLogic.Instance.audio.PlayOneShot(exitSound);
		}
		
		Overlay.Create ();
		
		//Is the player exiting a 'solved' level?
		if(TilemapLogic.Instance.vaultName != string.Empty && addToSolved)
		{
			Debug.Log("Adding to solved..");
			Meta.AddToSolved(TilemapLogic.Instance.vaultName);
		}
		
		PlayerLogic.Instance.entity.RemoveAllEffects();
		
		// The one-second wait falls after the overlay and exit sound start and before anything is
		// saved.
		yield return new WaitForSeconds(1f);

		PlayerLogic.Instance.Save(false);
		TilemapLogic.Instance.SaveLevel();
		EntitiesLogic.Instance.OnEndLevel();
		
		
		// Vaults in resetVaults are removed from saved data only when the destination name starts
		// with WorldMap.
		if(TilemapLogic.Instance.resetVaultOnCompletion && nextLevel.StartsWith("WorldMap"))
		{
			foreach(string vault in TilemapLogic.Instance.resetVaults)
			{
				Meta.RemoveFromSaved(vault);
			}
		}
		
		GUILogic.instance.Hide();
		AudioController.instance.FadeOut(LoadLevel);
		
	}
	
	public void LoadLevel()
	{
		Meta.eventRunning = false;
		
		if(dontUseLoader)
		{
			// This path clears the restart and continue flags and stores game-over as the saved
			// current level before loading directly.
			Meta.restarted = false;
			Meta.continueGame = false;
		
			if(EntitiesLogic.Instance != null)
			{
				EntitiesLogic.Instance.ClearHPBars();
			}
		
			Meta.nextLevel = nextLevel;
			Meta.SetSavedString("currentLevel","game-over");
			LevelLoader.LoadLevel(nextLevel,true,false);
		}
		
		else
		{
			Meta.LoadLevel(nextLevel);
		}
	}
}
