// The namespace that Follow.cs imports; the game calls nothing from it.
namespace ActorExtensions
{
}
