/*
 * Casts a magic storm on an opponent and its surroundings through a chain of callbacks: ActivateOn
 * starts the animation, RollAttack rolls the dice, and AttackRolled runs AttackSequence as a
 * coroutine. The sequence places a reused storm effect on the opponent, turns the dice into a hit
 * value and applies it to the chosen target and nearby enemies. The target field and the entity's
 * lastOpponent carry state between these steps.
 */
using UnityEngine;
using System.Collections;

public class Thunderstorm : Talent 
{
	public GameObject thunderstormPrefab;
	private GameObject thunderstormObject;
	private MapEntity target;
	
	#region implemented members of Talent
	
	protected override int GetManaCost()
	{
		return baseManaCost;
	}
	
	protected override bool CanBeUsedOn (MapEntity target)
	{
		// Without a boost any target is accepted; with one, the tile distance must lie within
		// minRange and maxRange inclusive.
		if (!HasBoost()) return true;
		
		float distance = TilemapLogic.Instance.DistanceBetween(talents.entity.Position, target.Position, true);
		
		if (distance >= minRange && distance <= maxRange)
			return true;
		
		return false;

	}
	/// <summary>
	/// Dice callback passed by RollAttack; a coroutine lets the attack pause between its animation,
	/// effect and damage steps.
	/// </summary>
	public void AttackRolled(int[] results, MapEntity roller)
	{
		Debug.Log ("AttackRolled");
		StartCoroutine( AttackSequence(results, roller) ); 
	}
	
	protected IEnumerator AttackSequence( int[] results, MapEntity roller ) 
	{
		talents.entity.PlaySound("magic2");
		talents.entity.RunAttackAnimation(AttackType.Magic, 2, null, false);
		yield return new WaitForSeconds(1.0f);
		// The splash area is taken around lastOpponent, which RollAttack set to the chosen target.
		MapEntity[] targets = talents.entity.lastOpponent.GetSurroundingEntities();

		int value = 0;
		((DiceHolder) talents.entity.GetComponent(typeof(DiceHolder))).HideDice();

		// The effect is created once and then reused, being reactivated and moved to the current
		// opponent on later casts.
		if (thunderstormObject == null)
			thunderstormObject = (GameObject) Instantiate( thunderstormPrefab, talents.entity.lastOpponent.transform.position, Quaternion.Euler(270, 0, 0));
		else 
		{
			thunderstormObject.SetActiveRecursively(true);
			thunderstormObject.transform.position = talents.entity.lastOpponent.transform.position;
		}
				
		talents.entity.StopCasting();
		
		yield return new WaitForSeconds(1.0f);

		// A Hit adds 1 and a Critical adds 2, so one Hit and one Critical give a value of 3.
		foreach (int dice in results) 
		{
			if (dice == DiceHolder.Hit)
				value++;
			if (dice == DiceHolder.Critical)
				value += 2;
		}
		
		int ret = 0;
		
		bool dead = false;
		
		if (value > 0)
		{
			// The chosen target is hit only when isTargeted; every nearby Enemy-type entity takes
			// the same value and magic power.
			if (isTargeted) 
			{
				target.RunAnimation("hit");
				target.PlaySound("hit");
				ret = target.characterSheet.OnAttack(talents.entity, AttackType.Magic, value, talents.entity.characterSheet.GetPower( AttackType.Magic, this), 0, this); 
				if (ret == -1)
				{
					dead = true;
				}
			}
				
			foreach (MapEntity entity in targets) 
			{
				if (entity.type == EntityType.Enemy)
				{
					entity.RunAnimation("hit");
					entity.PlaySound("hit");
					ret = entity.characterSheet.OnAttack(talents.entity, AttackType.Magic, value, talents.entity.characterSheet.GetPower( AttackType.Magic, this), 0, this); 
					if (ret == -1)
					{
						dead = true;
					}
				}
			}
		}
		
		// Waits one second per surrounding entity, counted before the enemy filter.
		yield return new WaitForSeconds (targets.Length);

		thunderstormObject.active = false; 
		EntitiesLogic.Instance.NotifyActiveEnemies();
		
		// If any OnAttack call returned -1, the turn is not ended here.
		if (!dead)
			talents.entity.EndTurn();

	}	
	protected override void ActivateOn (MapEntity target)
	{
		MapEntity me = talents.entity; 
		
		this.target = target;
    	// RollAttack runs when this animation finishes; the casting visuals stay until
    	// AttackSequence calls StopCasting.
    	me.RunAttackAnimation(AttackType.Magic, 1, new MapEntity.MoveDone(RollAttack), true);
		me.PlaySound("magic");
		
		me.StartCasting( castingParticleTexture, castingObject );
		
	}
	public void RollAttack()
	{
		MapEntity me = talents.entity;
		CharacterSheet cs = talents.entity.characterSheet;

   		me.Roll( cs.GetCombatValue(AttackType.Magic, true, this), AttackType.Magic, 
    		new DiceHolder.Rolled( AttackRolled ),
    		DiceHolder.Hit, null, 1.5f, false, false);

		me.lastOpponent = target;

	}
	public override int GetCombatValue (AttackType type, int value)
	{
		return 0;
	}
	
	public override int GetDamage (int baseDamage)
	{
		// Returns a negative quarter of the base damage, rounded; for example 12 gives -3.
		return -Mathf.RoundToInt(baseDamage * 0.25f);
	}
	
	public override void OnHit (MapEntity entity, int damage)
	{
		
	}

	#endregion
	

}
