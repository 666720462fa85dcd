// Stand-in for UnityEngine.GUIText and GUITexture (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class GUIText : Behaviour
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

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}
}
