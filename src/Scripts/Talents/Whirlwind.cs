/*
 * Melee talent that spins its owner and damages every enemy around the owner's last opponent.
 * ActivateOn stores the target and starts an attack animation whose callback, RollAttack, rolls
 * melee dice. AttackRolled then starts the AttackSequence coroutine, which turns the owner round
 * in two half-turns, counts successes, damages each surrounding enemy, and ends the turn unless a
 * target died. The combat value, damage and hit overrides return zero or do nothing.
 */
using UnityEngine;
using System.Collections;


public class Whirlwind : Talent 
{
	public AttackType attackType = AttackType.Melee;
	public float damageMultiplier;
	public int duration;
	
	private int attackValue;
	private GameObject myEffect;
	private MapEntity target;
	
	#region implemented members of Talent
	
	protected override bool CanBeUsedOn (MapEntity target)
	{
		return true;
	}
	
	protected override int GetManaCost ()
	{
		return baseManaCost;
	}
	
	protected override void ActivateOn (MapEntity target)
	{
		MapEntity me = talents.entity; 
		
		this.target = target;
    	me.RunAttackAnimation(AttackType.Melee, 1, new MapEntity.MoveDone(RollAttack), true);
		me.PlaySound("melee");
	}
	public void RollAttack()
	{
		MapEntity me = talents.entity;
		CharacterSheet cs = talents.entity.characterSheet;

   		me.Roll( cs.GetCombatValue(AttackType.Melee, true, this), AttackType.Melee, 
    		new DiceHolder.Rolled( AttackRolled ),
    		DiceHolder.Hit, null, 1.5f, false, false);

		// AttackSequence reads lastOpponent to pick the entities around it as targets.
		me.lastOpponent = target;

	}
	
	public void AttackRolled(int[] results, MapEntity roller)
	{
		Debug.Log ("AttackRolled");
		StartCoroutine( AttackSequence(results, roller) ); 
	}
	
	protected IEnumerator AttackSequence( int[] results, MapEntity roller ) 
	{
		talents.entity.RunAttackAnimation(AttackType.Melee, 2, null, false);
		// The effect object is created once and then reused by reactivating it and moving it to
		// the owner.
		if (myEffect == null)
		{
			myEffect = (GameObject) Instantiate(effectObject, talents.transform.position, effectObject.transform.rotation);
		}
		else
		{
			myEffect.SetActiveRecursively(true);
			myEffect.transform.position = talents.transform.position;
		}
		
		Quaternion start = talents.transform.rotation;
		Quaternion end = talents.transform.rotation *  Quaternion.Euler(0, 180, 0);
		// f rises by 2 per second, so each loop turns 180 degrees in about half a second. Two
		// loops make a full turn, and the rotation is then reset to start to cancel any rounding
		// drift.
		for (float f = 0.0f; f < 1.0f; f+= Time.deltaTime * 2.0f) 
		{
			talents.transform.rotation = Quaternion.Lerp(start, end, f);
			yield return null; 
		}

		Quaternion end2 = talents.transform.rotation *  Quaternion.Euler(0, 180, 0);		
		for (float f = 0.0f; f < 1.0f; f+= Time.deltaTime * 2.0f) 
		{
			talents.transform.rotation = Quaternion.Lerp(end, end2, f);
			yield return null; 
		}

		talents.transform.rotation = start;

		MapEntity[] targets = talents.entity.lastOpponent.GetSurroundingEntities();
	
		int value = 0;
		((DiceHolder) talents.entity.GetComponent(typeof(DiceHolder))).HideDice();
		// Successes are counted with a Hit worth 1 and a Critical worth 2: [Hit, Critical, other]
		// gives 3.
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
			foreach (MapEntity entity in targets) 
			{
				// Only enemies are damaged, with damage computed again for each target.
				if (entity.type == EntityType.Enemy)
				{
					int dummy; 
					int damage = talents.entity.characterSheet.GetDamage(AttackType.Melee, 1, this, out dummy);

					ret = entity.characterSheet.OnAttack(talents.entity, AttackType.Melee, value, damage, 0, this); 
					// A return of -1 sets dead, which later skips EndTurn. A positive return plays
					// the hit reaction on a living target and pauses 0.5 s before the next one.
					if (ret == -1)
						dead = true;
					if (ret > 0)
					{	
						if (entity.IsAlive())
						{
							entity.RunAnimation("hit");
							entity.PlaySound("hit");
						}


						yield return new WaitForSeconds(0.5f);
					}

					
				}
			}
		}
		
		// The turn ends here only if no OnAttack call returned -1.
		myEffect.SetActiveRecursively(false);
		EntitiesLogic.Instance.NotifyActiveEnemies();
		if (!dead)
			talents.entity.EndTurn();

	}	
	
	public override void OnHit (MapEntity target, int damage)
	{
		
	}
	
	public override int GetCombatValue (AttackType attackType, int value)
	{
		return 0; 
	}
	
	public override int GetDamage (int baseDamage)
	{
		
		
		return 0; 
	}	
	#endregion
}
