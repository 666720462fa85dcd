/*
 * Draws the player's mana as a row of dot images in a GUITexture. Setting mana limits it to the
 * range 0 to maxMana and redraws the texture.
 */
using UnityEngine;

[RequireComponent (typeof (GUITexture))]
public class ManaBar : MonoBehaviour
{
    public Texture2D manaDot;
    public static ManaBar instance;
    private int _mana = 5;
    public int maxMana = 5;
    
    public int mana
    {
        get { return _mana; }
        set { if (value > maxMana) value = maxMana;
            if (value < 0) value = 0;
            _mana = value;
            CreateTexture();
        }
}


    /// <summary>
    /// Clears the texture to transparent and stamps one dot per mana point from the left. With
    /// maxMana 5 and an 8-pixel dot, the texture is 40 pixels wide, and mana 3 draws dots at x 0, 8
    /// and 16.
    /// </summary>
    void CreateTexture()
    {
        Texture2D texture = guiTexture.texture == null ? new Texture2D(manaDot.width * maxMana, manaDot.height) : (Texture2D) guiTexture.texture;

        Color[] blankTex = new Color[texture.width * texture.height];

        for (int i = 0; i < blankTex.Length; i++)
        {
            blankTex[i] = Color.clear;
        }

        texture.SetPixels(blankTex);

        Color[] fill = manaDot.GetPixels();

        // Draw!
        for (int i = 0; i < _mana; i++)
        {
            texture.SetPixels(i*manaDot.width,0,manaDot.width, manaDot.height, fill);
        }

        texture.Apply();
        guiTexture.texture = texture;
    }

    protected void Awake()
    {
        instance = this;        
        Texture2D tex = new Texture2D(manaDot.width * maxMana, manaDot.height);
        guiTexture.texture = tex;
        // The inset is sized to the texture so each dot keeps its pixel size on screen.
        guiTexture.pixelInset = new Rect(guiTexture.pixelInset.x, guiTexture.pixelInset.y, tex.width, tex.height);
        mana = _mana; // kept within maxMana, then drawn
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
