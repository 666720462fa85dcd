/*
 * Loads a named texture on wake and shows it centred in this object's GUI texture.
 */
using UnityEngine;

public class LoadTexture : MonoBehaviour {
    public string textureName;
	// Use this for initialization
	void Awake () {
        // Screens wider than 960 pixels load the name with an HD suffix.
        Texture2D texture = (Texture2D)Resources.Load("Textures/" + textureName + (Screen.width > 960 ? "HD" : string.Empty));
        // Negative half-size offsets centre the image: a 128-wide texture starts at x -64.
        guiTexture.pixelInset = new Rect(-texture.width / 2, -texture.height / 2, texture.width, texture.height);
        guiTexture.texture = texture;
	}
}
