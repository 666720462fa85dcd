/*
 * Loads a bitmap font from a text description and its glyph texture, then stamps strings into
 * other textures. The constructor parses the description line by line: a common line gives the
 * line height, char lines copy each glyph's pixels out of the texture, and kerning lines fill a
 * table of character pairs. PrintToTexture walks the text, blends each glyph through
 * TextureGFX.SetPixelsTransparent and advances by xAdvance plus any kerning. The glyph and kerning
 * tables are static, so every instance draws with whichever font was parsed last.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FontDescription {
	public string name;
	public TextAsset font;
	public Material fontMaterial;
}

public class TextureFont {
	public struct FontCharacter {
		public int id, x, y, width, height, xOffset, yOffset, xAdvance;
		public Color[] colours;
	}
	
	public struct Kerning {
		public int first, second, amount;
	}
	
	static FontCharacter[] characters;
	static Kerning[] kernings;
	
	int m_height;
	
	public TextureFont(TextAsset properties, Texture2D texture) {
		string[] lines = properties.text.Split("\n"[0]);
		
		int i;
		int kerningIndex = 0;
		int height = texture.height;
		foreach(string line in lines) {
			if(line.StartsWith("common")) {
				m_height = int.Parse(Toolbox.GetValueFor("lineHeight",line));
			}
			// chars is tested before char because it starts with the same letters. The chars line
			// must come before any char line because it allocates the 256-slot table; glyphs with
			// ids of 256 or more are dropped.
			if(line.StartsWith("chars")) {
				characters = new FontCharacter[256];
			} else if(line.StartsWith("char")) {
				Hashtable properties2 = Toolbox.GetStringAsHashtable(line.Substring(4));
				
				FontCharacter fontCharacter = new FontCharacter();
				
				int id = Toolbox.GetAsInt("id",properties2);
				
				fontCharacter.id = id;
				fontCharacter.x = Toolbox.GetAsInt("x", properties2);
				fontCharacter.y = Toolbox.GetAsInt("y", properties2);
	
				fontCharacter.width = Toolbox.GetAsInt("width", properties2);
				fontCharacter.height = Toolbox.GetAsInt("height", properties2);
				
				fontCharacter.xOffset = Toolbox.GetAsInt("xoffset", properties2);
				fontCharacter.yOffset = Toolbox.GetAsInt("yoffset", properties2);
				
				fontCharacter.xAdvance = Toolbox.GetAsInt("xadvance", properties2);
				
				// Font y counts down from the top while texture rows count up. For a 256-pixel
				// texture, y 10 and a glyph 20 high, the block starts at row 226.
				fontCharacter.colours = texture.GetPixels(fontCharacter.x, 
				                                        height - fontCharacter.y - fontCharacter.height, 
				                                        fontCharacter.width, 
				                                        fontCharacter.height
				                                        );
				
				if(id < characters.Length) characters[id] = fontCharacter;
			} 
			
			if(line.StartsWith("kernings")) {
				i = int.Parse(Toolbox.GetValueFor("count", line));
				kernings = new Kerning[i];
			} else if(line.StartsWith("kerning")) {
				Hashtable properties2 = Toolbox.GetStringAsHashtable(line);
			
				Kerning kerning = new Kerning();
				
				kerning.first = Toolbox.GetAsInt("first", properties2);
				kerning.second = Toolbox.GetAsInt("second", properties2);
				kerning.amount = Toolbox.GetAsInt("amount", properties2);
				
				kernings[kerningIndex++] = kerning;
			}
		} 
	}
	
	public void PrintToTexture(int left, int top, string text, Texture2D dest) {
		if(characters == null) return;
		
		char[] chars = text.ToCharArray();
		
		int x = left;
		int y = top;
		
		for(int i = 0; i < chars.Length; ++i) {
			// Characters outside the table get an empty glyph with zero size and zero advance, so
			// nothing is drawn for them.
			FontCharacter ch = chars[i] < characters.Length ? characters[chars[i]] : new FontCharacter();
			TextureGFX.SetPixelsTransparent(x + ch.xOffset, y - ch.height - ch.yOffset, ch.width, ch.height, 
			                                       dest, ch.colours);
			
			int kerningModifier = 0;
			if(i < chars.Length-1 && kernings != null) {
				// The scan stops once first exceeds the current id, so the kerning lines must be
				// sorted by first.
				foreach(Kerning kern in kernings) {
					if(kern.first == ch.id && kern.second == chars[i+1]) {
						kerningModifier = kern.amount;
						break;
					} else if(kern.first > ch.id) {
						break;	
					}
				}
			}
			
			x += ch.xAdvance + kerningModifier;
			
			// A newline is drawn and advanced like any other glyph first. Then x returns to left
			// and y moves down by the line height plus 3.
			if(chars[i] == '\n') {
				x = left;
				y -= m_height + 3;
			}
		}
	}
}
