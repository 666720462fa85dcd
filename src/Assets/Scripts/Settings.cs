/*
 * Holds the player's options as static fields, loaded from and saved to PlayerPrefs as 0/1 ints
 * and floats. LoadSettings fills the fields and sets the audio volume, using quality-dependent
 * defaults for the effect options. SaveSettings writes them back, and SetCameraSettings applies
 * the rendering options to a camera object.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
	public static bool sound;
	public static bool altControls;
	public static bool weatherEffects;
	public static bool highendEffects;
	public static bool fastDice;
	public static bool useDPad;
	public static float audioVolume;
	public static float musicVolume;
	public static bool gore;
	public static bool revertToWorldMap = false;
	public static bool SSAO;
	public static bool vignetting;
	public static bool vSync;
	static bool _hardwareCursor;
	static public bool defaultCursor;
	
	public static bool hardwareCursor
	{
		// In the editor this always reports false, whatever was stored.
		get {
			if (Application.isEditor)
				return false;
			else
				return _hardwareCursor;
		}
		set {
			_hardwareCursor = value;
		}
	}
	
	public static bool isDemo
	{
		get {
			// A build with fewer than 50 scenes counts as the demo.
			return Application.levelCount < 50;
		}
	}
		
			
	public static bool iPad
	{
		get
		{
			return true;
		}
	}
	
	public static bool HD
	{
		get
		{
			return Screen.width > 480;
		}
	}
	
	public static bool DoubleSize
	{
		get
		{
			return false;
		}
	}
	
	public static void LoadSettings()
	{
		bool defaultEffects = false;
		sound = PlayerPrefs.GetInt("sound",1)==1;
		altControls = PlayerPrefs.GetInt("altControls",0)==1;
		// High-end effects default to on unless the quality level is below Good, while SSAO
		// defaults to on only at Fantastic.
		if (QualitySettings.currentLevel < QualityLevel.Good)
			defaultEffects = true;
		
		highendEffects = PlayerPrefs.GetInt("highendEffects",defaultEffects? 0 : 1) == 1;
		// Forced on at every load, regardless of the value SaveSettings stored.
		weatherEffects = true;
		fastDice = PlayerPrefs.GetInt("fastDice",0) == 1;
		
		audioVolume = PlayerPrefs.GetFloat("volume",1);
		musicVolume = PlayerPrefs.GetFloat("musicvolume",1);
		
		_hardwareCursor = PlayerPrefs.GetInt("hardwareCursor",0) == 1;
		defaultCursor = PlayerPrefs.GetInt("defaultCursor",0) == 1;
		bool defaultPost = QualitySettings.currentLevel  == QualityLevel.Fantastic;
		SSAO = PlayerPrefs.GetInt("SSAO",defaultPost? 1 : 0)==1;
		vignetting = PlayerPrefs.GetInt("vignetting",0)==1;
		gore = PlayerPrefs.GetInt("gore",1)==1;
		vSync = PlayerPrefs.GetInt ("vSync",0)==1;
		
		AudioListener.volume = audioVolume;
	}
	
	public static void SetCameraSettings(GameObject go)
	{
		
		// Deferred lighting is applied everywhere except the main menu.
		if (highendEffects && Application.loadedLevelName!="mainmenu")		
			go.camera.renderingPath = RenderingPath.DeferredLighting;
		
		// Only disables the SSAO and Vignetting components when their option is off. It never
		// enables them when the option is on.
		if (!SSAO)
		{
			SSAOEffect eff = go.GetComponent<SSAOEffect>();
			if (eff!=null)
			{
				eff.enabled = false;
			}
		}
		if (!vignetting)
		{
			Vignetting vig = go.GetComponent<Vignetting>();
			if (vig != null)
			{
				vig.enabled = false;
			}
		}
	}
			
	public static void SaveSettings()
	{		
		PlayerPrefs.SetInt("sound",sound?1:0);
		PlayerPrefs.SetInt("altControls",altControls?1:0);
		PlayerPrefs.SetInt("highendEffects",highendEffects?1:0);
		PlayerPrefs.SetInt("weatherEffects",weatherEffects?1:0);
		PlayerPrefs.SetInt("fastDice",fastDice?1:0);
		PlayerPrefs.SetInt("gore",gore?1:0);
		PlayerPrefs.SetFloat("volume",audioVolume);
		PlayerPrefs.SetFloat("musicvolume",musicVolume);
		PlayerPrefs.SetInt("SSAO",SSAO?1:0);
		PlayerPrefs.SetInt("vignetting",vignetting?1:0);
		PlayerPrefs.SetInt("vSync",vSync?1:0);
		PlayerPrefs.SetInt("hardwareCursor",_hardwareCursor?1:0);
		PlayerPrefs.SetInt("defaultCursor",defaultCursor?1:0);
	}
}
