/*
 * A Strike whose hit also roots the target with a Frozen state that lasts three turns.
 */
using UnityEngine;

public class FrostShock : Strike	{
	
	public override void OnHit(MapEntity entity, int damage)
	{
		Debug.Log("Frost shock!");
		entity.characterSheet.AddState(talents.entity.characterSheet, "Frozen", CharacterState.Rooted, 3);
	}
	
}
