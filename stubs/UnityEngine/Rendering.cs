// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, Material, Shader, Texture, Texture2D, HideFlags,
// Light, Projector and GL (Unity engine), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		HideAndDontSave = 13
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;
		int ownOf;

		// As Unity: the first read makes this renderer (not a clone of it) its own copy of the shared material.
		public Material material
		{
			get
			{
				if (own == null || own != sharedMaterial || ownOf != GetInstanceID())
				{
					own = sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
					ownOf = GetInstanceID();
				}
				return own;
			}
			set
			{
				own = sharedMaterial = value;
				ownOf = GetInstanceID();
			}
		}

		public Material[] sharedMaterials
		{
			get { return sharedMaterial == null ? new Material[0] : new Material[] { sharedMaterial }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			name = source.name;
		}

		// Unity compiles the shader text; here it only names a shader.
		public Material(string contents)
		{
			shader = new Shader { name = contents };
		}

		public Color GetColor(string property)
		{
			Color c;
			return property == "_Color" ? color : colors.TryGetValue(property, out c) ? c : Color.clear;
		}

		public void SetColor(string property, Color c)
		{
			if (property == "_Color")
				color = c;
			else
				colors[property] = c;
		}

		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	// A real pixel array, row by row from the bottom; coordinates outside repeat as Unity's default wrap mode.
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			pixels = new Color[width * height];
			this.width = width;
			this.height = height;
		}

		int Index(int x, int y)
		{
			x %= width;
			y %= height;
			return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color c)
		{
			pixels[Index(x, y)] = c;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] block = new Color[w * h];
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++)
					block[j * w + i] = GetPixel(x + i, y + j);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			colors.CopyTo(pixels, 0);
		}

		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++)
					SetPixel(x + i, y + j, colors[j * w + i]);
		}

		public void Apply()
		{
		}
	}

	public class Light : Behaviour
	{
	}

	public class Projector : Behaviour
	{
	}

	// Immediate-mode drawing: nothing to draw here.
	public static class GL
	{
		public const int LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
	}
}
