// Stand-in for UnityEngine.ParticleEmitter and ParticleRenderer (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;

		public void Emit()
		{
		}
	}

	public class ParticleRenderer : Renderer
	{
	}
}
