/*
 * Static pixel helpers that compose textures on the CPU: font registration and text printing,
 * plain, grayscale and alpha-blended blits, and partially filled bars. Positions are given from
 * the top-left of dest and are converted to Unity's bottom-up rows before writing. None of the
 * helpers call Apply, so callers must upload dest afterwards for the changes to appear.
 */
using UnityEngine;
using System.Collections;

public class TextureGFX : MonoBehaviour {
	static TextureFont currentFont;
	static Hashtable fonts;
	
	void Start() {

	}
		
	public static void CreateFont(string id, TextAsset props, Texture2D texture) {
		if(fonts == null) fonts = new Hashtable();
		// The new font becomes the current one; a duplicate id makes Hashtable.Add throw.
		fonts.Add(id, currentFont = new TextureFont(props, texture));
	}

	
	public static void PrintToTexture(int x, int y, string text, Texture2D dest) {
		if(currentFont == null) return;
		
		currentFont.PrintToTexture(x, y, text, dest);
	}
	
	
	public static void BlitBar(Texture2D dest, Texture2D source, Vector2 position, float length) {
		
		int left = (int)position.x;
		// Converts a top-based y to bottom-up rows. With dest 256 high, source 32 high and y 10,
		// top is 214.
		int top = (int)(dest.height - source.height - position.y);

		// Caps length at 1. A 100-pixel bar at length 0.5 draws its first 50 columns.
		if(length > 1f) length = 1f;
	
		int realWidth = (int)((float)source.width * length);
		SetPixelsClipped(left, top, realWidth, source.height, dest, source);
	}
	
	public static void BlitPixels(Texture2D dest, Texture2D source, Vector2 position) {
		BlitPixels(dest, source, position, false);
	}
	
	public static void BlitPixelsGrayscale(Texture2D dest, Texture2D source, Vector2 position) {
		int left = (int)position.x;
		int top = (int)(dest.height - source.height - position.y);

		dest.SetPixels(left, top, source.width, source.height, 
			ToGrayscale(source.GetPixels()));

	}
	
	public static void BlitPixels(Texture2D dest, Texture2D source, Vector2 position, bool alpha) {
		int left = (int)position.x;
		int top = (int)(dest.height - source.height - position.y);
		if(!alpha) dest.SetPixels(left, top, source.width, source.height, 
			source.GetPixels());
		else SetPixelsTransparent(left, top, source.width, source.height, dest, source.GetPixels());
	}
	
	public static void BlitDotBar(Texture2D dest, Texture2D dot, Vector2 position, int spacing, int amount) {
		int left = (int)position.x;
		int top = (int)(dest.height - dot.height - position.y);
		
		// Draws spacing*amount columns of the dot texture, which is the width taken by amount
		// dots.
		SetPixelsClipped(left,top,spacing*amount, dot.height, dest, dot);
	}
	
	public static void Clear(Texture2D texture, Color colour) {
		Color[] colors = new Color[texture.width*texture.height];
		for(int i = 0;i<colors.Length;++i) colors[i] = colour;
		texture.SetPixels(colors);
	}
	
	/// <summary>
	/// Blends each source pixel whose alpha is above zero over dest by that alpha and makes the
	/// result opaque. Fully transparent pixels leave dest unchanged.
	/// </summary>
	public static void SetPixelsClipped(int left, int top, int width, int height, Texture2D dest, Texture2D source) {
		Color[] colors = source.GetPixels();
		for(int y = 0; y < height;++y) {
			for(int x = 0; x < width; ++x) {
				int j = y*source.width + x;
				float alpha = colors[j].a;
				if(alpha > 0f) {
					colors[j].a = 1f;
					Color colour = Color.Lerp(dest.GetPixel(x+left,y+top),colors[j],alpha);
					dest.SetPixel(x+left, y+top, colour);
				}
			}	
		}
	}
	
	
	/// <summary>
	/// colours is read row by row, using width as the row length. Opaque pixels are copied, partly
	/// transparent ones are blended over dest, and zero-alpha ones are skipped.
	/// </summary>
	public static void SetPixelsTransparent(int left, int top, int width, int height, Texture2D dest, Color[] colours) {
		for(int y = 0; y < height;++y) {
			for(int x = 0; x < width; ++x) {
				int j = y*width + x;
				float alpha = colours[j].a;
				
				if(alpha > 0f) {
					Color opaque = new Color(colours[j].r, colours[j].g, colours[j].b, 1f);
					
					Color colour;
					if(alpha < 1f) 	colour = 							
						Color.Lerp(dest.GetPixel(x+left,y+top),opaque,alpha);
					else colour = colours[j];
					dest.SetPixel(x+left, y+top, colour);
				}
			}	
		}
	}
	
	/// <summary>
	/// Replaces each colour in place with its weighted luminance, keeps the alpha, and returns the
	/// same array.
	/// </summary>
	public static Color[] ToGrayscale(Color[] source) {
		for(int i = 0; i < source.Length; ++i) {
			float l = source[i].r*0.3f + source[i].g*0.59f + source[i].b*0.11f; // R'G'B' = 0.3*R + 0.59*G + 0.11*B
			
			Color grayscale = new Color(l,l,l,source[i].a);
			source[i] = grayscale;
		}
		
		return source;
	}
}
