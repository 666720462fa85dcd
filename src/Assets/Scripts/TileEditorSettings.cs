/*
 * Component holding two path strings, pathToTiles and pathToTextures, set in the inspector.
 */
using UnityEngine;

public class TileEditorSettings : MonoBehaviour {

	public string pathToTiles;
	public string pathToTextures;

	static private TileEditorSettings _instance;

	static private TileEditorSettings instance {
		get {
			return null;
		}
	}
}
