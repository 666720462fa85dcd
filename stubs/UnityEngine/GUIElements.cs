// Stand-in for UnityEngine.GUIElement, GUIText and GUITexture (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		Material mat;
		int matOf;

		// Each GUIText (a clone too) has its own material.
		public Material material
		{
			get
			{
				if (mat == null || matOf != GetInstanceID())
					material = mat == null ? new Material((Shader)null) : new Material(mat);
				return mat;
			}
			set
			{
				mat = value;
				matOf = GetInstanceID();
			}
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
	}
}
