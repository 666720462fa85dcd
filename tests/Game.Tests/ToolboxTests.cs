/*
 * Round-trip tests for the Toolbox save formats: each writer's output goes back through its
 * matching parser and must equal the input, including empty slots, negative cells, nested
 * components and separators inside values. The later tests check BMFont line parsing, that
 * printing a texture font twice gives the same pixels, and that HUD panel layouts read fractions
 * under a comma-decimal culture. The only process-wide state touched is the current culture, which
 * the last test sets and restores in a finally block.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using Xunit;

// The save formats: what each Create*/ConvertToString writes, its Parse* reads back
public class ToolboxTests
{
	[Fact]
	public void ListsKeepEmptySlotsAndTrim()
	{
		// Both null and "" come back as "", and the inner space of "c d" survives, so an empty
		// slot keeps its place in the list.
		Assert.Equal(new[] { "a", "", "", "c d" }, Toolbox.ParseList(Toolbox.CreateList(new[] { "a", null, "", "c d" })));
		// A leading separator yields an empty first entry, and the spaces after each comma are
		// trimmed away.
		Assert.Equal(new[] { "", "Vault", "Keep" }, Toolbox.ParseList(", Vault, Keep"));
		// Writing with ";" as the separator lets entries that themselves hold ", " and ":" come
		// back whole.
		Assert.Equal(new[] { "x:1, 2:3", "y" }, Toolbox.ParseList(Toolbox.CreateList(new[] { "x:1, 2:3", "y" }, ";"), ";"));
		// Empty input gives no entries at all, not one empty entry.
		Assert.Empty(Toolbox.ParseList(""));
		Assert.Equal(new[] { 0, -3, 12 }, Toolbox.ParseIntList(Toolbox.CreateList(new[] { 0, -3, 12 })));
		// Talents, quests, blueprints are written by name
		Assert.Equal(new[] { "Aim", "" }, Toolbox.ParseList(Toolbox.CreateList(new Object[] { new GameObject("Aim"), null })));
	}

	[Fact]
	public void NumbersAndCoords()
	{
		Assert.Equal(-7, Toolbox.ParseInt(" -7 "));
		Assert.Equal(12, Toolbox.Parse(12));
		Assert.Equal(0, Toolbox.Parse(null));
		Vector2 v = Toolbox.ParseCoords("-2.5, 4");
		Assert.Equal(-2.5f, v.x);
		Assert.Equal(4f, v.y);
	}

	[Fact]
	public void MapsKeepDimensionsAndNegativeCells()
	{
		// Four rows of three cells, holding -1 and 255, check that signs, multi-digit cells and
		// both dimensions come through.
		int[,] map = { { -1, 0, 0 }, { 0, 0, 0 }, { 255, 2, -1 }, { 0, 0, 0 } };
		int[,] back = Toolbox.ParseMap(Toolbox.MapToString(map));
		Assert.Equal(map, back);
		Assert.Equal(4, back.GetLength(0));
		Assert.Equal(3, back.GetLength(1));
		Assert.Empty(Toolbox.ParseMap(""));
		// SetDungeon puts "xMin, yMin;" in front and splits at the first ';'
		string set = "-2, 3;" + Toolbox.MapToString(map);
		// Cutting at the first ';' drops the "-2, 3" origin prefix, and the remainder parses as
		// the same map.
		Assert.Equal(map, Toolbox.ParseMap(set.Substring(set.IndexOf(";") + 1)));
	}

	[Fact]
	public void NumberPairsAndVariables()
	{
		string[] names;
		int[] counts;
		// Names containing spaces, such as "Vault 1", must stay paired with their counts.
		Toolbox.ParseNumberPairList(Toolbox.CreateNumberPairList(new[] { "Vault 1", "Keep" }, new[] { 2, 1 }), out names, out counts);
		Assert.Equal(new[] { "Vault 1", "Keep" }, names);
		Assert.Equal(new[] { 2, 1 }, counts);
		Toolbox.ParseNumberPairList("", out names, out counts);
		Assert.Empty(names);

		Hashtable vars = new Hashtable();
		vars["metPlayer"] = "yes";
		// A value holding '=' and ',' checks that these characters inside a value do not split it.
		vars["gift"] = "a=b, c";
		Hashtable back = Toolbox.ParseVariableList(Toolbox.CreateVariableList(vars));
		Assert.Equal(2, back.Count);
		Assert.Equal("yes", back["metPlayer"]);
		Assert.Equal("a=b, c", back["gift"]);
		// The whole variable list is written on a single line.
		Assert.DoesNotContain("\n", Toolbox.CreateVariableList(vars));
		Assert.Empty(Toolbox.ParseVariableList(""));
	}

	// The entity layout of MapEntity.GetSaveString, with nested "@ID" components
	[Fact]
	public void EntitiesWithNestedComponents()
	{
		Hashtable sheet = new Hashtable();
		sheet["hp"] = 25;
		sheet["title"] = "Sir = Knight, the (first)";
		sheet["states"] = "";
		Hashtable entity = new Hashtable();
		entity["Position"] = "3, -4";
		entity["@CharacterSheet"] = Toolbox.ConvertToString("Component", sheet);
		entity["@TalentLogic"] = "";
		string save = "";
		foreach (string name in new[] { "Player", "Skeleton #1" })
		{
			// Each entity is framed by an "@name" line and a "/name" line; ParseEntities keys its
			// result by that name.
			save += "@" + name + "\n" + Toolbox.ConvertToString(" @ " + name, entity) + "\n/" + name + "\n";
		}

		Hashtable entities = Toolbox.ParseString(save, Toolbox.ParseOptions.ParseEntities);
		Assert.Equal(2, entities.Count);
		Hashtable player = Toolbox.ParseString(entities["Skeleton #1"].ToString(), Toolbox.ParseOptions.ParseComponent);
		// Three keys come back: Position and the two components, with their leading '@' dropped.
		Assert.Equal(3, player.Count);
		Assert.Equal("3, -4", player["Position"]);
		Assert.Equal("", player["TalentLogic"]);
		Hashtable back = Toolbox.ParseString(player["CharacterSheet"].ToString(), Toolbox.ParseOptions.ParseComponent);
		// Numbers come back as strings, so 25 is read as "25".
		Assert.Equal("25", back["hp"]);
		Assert.Equal("Sir = Knight, the (first)", back["title"]);
		Assert.Equal("", back["states"]);
		Assert.Empty(Toolbox.ParseString("", Toolbox.ParseOptions.ParseEntities));
	}

	[Fact]
	public void BMFontLines()
	{
		string line = "char id=65   x=12 y=3 width=9 xoffset=-1 page=0\r";
		// Substring(4) drops the "char " keyword; the run of spaces and the trailing '\r' must not
		// disturb the pairs.
		Hashtable table = Toolbox.GetStringAsHashtable(line.Substring(4));
		Assert.Equal(65, Toolbox.GetAsInt("id", table));
		Assert.Equal(-1, Toolbox.GetAsInt("xoffset", table));
		Assert.Equal(0, Toolbox.GetAsInt("page", table));
		Assert.False(table.ContainsKey("char"));
		Assert.Equal("32", Toolbox.GetValueFor("lineHeight", "common lineHeight=32 base=26\r"));
	}

	// A glyph's soft edge blends the same each time the text is printed
	[Fact]
	public void TextureFontsPrintTheSameTwice()
	{
		Texture2D glyphs = new Texture2D(1, 1);
		glyphs.SetPixel(0, 0, new Color(1, 1, 1, 0.5f));
		TextureGFX.CreateFont("soft", new TextAsset("common lineHeight=8\nchars count=1\nchar id=65 x=0 y=0 width=1 height=1 xadvance=2\n"), glyphs);
		Texture2D first = new Texture2D(4, 4), second = new Texture2D(4, 4);
		TextureGFX.PrintToTexture(0, 4, "A", first);
		TextureGFX.PrintToTexture(0, 4, "A", second);
		Assert.Equal(0.5f, first.GetPixel(0, 3).r, 3);
		// The second print goes into a fresh texture and must match the first pixel exactly.
		Assert.Equal(first.GetPixel(0, 3), second.GetPixel(0, 3));
	}

	// The HUD layout reads its fractions alike where a comma is the decimal separator, and a sprite placed by its uv stays put
	[Fact]
	public void HudLayoutsReadFractionsInAnyCultureAndKeepSpritesPlacedByUv()
	{
		CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// With ',' as the decimal separator and '.' as the group separator, any parse that
		// followed the current culture would misread "0.5" and "0.25".
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			new GameObject("GUI").AddComponent<GUISpriteUI>();
			GUIPanels panels = new GUIPanels(new TextAsset("uv: 64, 64\npip: 0, 0, 8, 8\ndot: 8, 0, 4, 4\nend\npanel: relative, 0.5, 0.25\nname: middle\nsprite: pip, 0, 0\nend\nelements:\nshade: 0;0;0;0.5, 10, 10\nend\n"));
			// The panel is relative at 0.5, 0.25, so pip at offset 0, 0 lands at half the screen
			// width and a quarter of its height.
			Assert.Equal(new Vector2(Screen.width * 0.5f, Screen.height * 0.25f), panels.GetElementPosition("pip"));
			Assert.Equal(0.5f, panels.GetColor("shade").a);
			GUISprite dot = panels.CreateElement("dot", new Vector2(3, 4), -16);
			panels.RepositionAllSprites();
			Assert.Equal(new Vector3(3, 4, -16), dot.clientTransform.position);
		}
		finally
		{
			// Restoring in finally keeps a failed assert from leaving the comma culture set for
			// later tests.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
