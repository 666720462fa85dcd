/*
 * Interacting with a prop just ends the actor's turn, while deactivating it clears its active flag
 * and destroys its child objects.
 */
using UnityEngine;
public class Prop : InteractiveEntity {
	override protected string GetType()
	{
		return "Prop";
	}

	override public void OnDeactivate() {
		DestroyChild();
	}

	override public void Interact(MapEntity actor)
	{
		actor.EndTurn();
	}

	
	public void DestroyChild()
	{
		_active = false;
		foreach (Transform child in this.transform) {
			GameObject.Destroy(child.gameObject);
		}
	}
}
