/*
 * Charges the owner along a found path to a target that is not adjacent, then makes a melee attack
 * that stuns on a piercing hit. CanBeUsedOn caches the path and recomputes it only when the
 * target, the target's tile or the owner's tile has changed. ActivateOn recomputes it anyway,
 * raises the movement and run-animation speeds, plays the wind-up and starts moving half a second
 * later. When movement completes, Attack restores the saved speeds and visibility, removes the
 * charge effect and attacks one frame later.
 */
using UnityEngine;

/// <summary>
/// This aggregate script handles the logic of the Battle Charge talent.
/// </summary>
public class BattleCharge : Talent	{
	
	//// Talent fields ////
	
	Vector2[] path;
	/// <summary>
	/// Cache keys for the stored path: the target and both tiles as they were when the path was
	/// computed.
	/// </summary>
	MapEntity lastEntity;
	Vector2 lastPosition;
	Vector2 targetPosition;
	float oldSpeed;
	public float chargeSpeed = 10.0f;
	public float animationSpeed = 1.5f;

	public GameObject chargePrefab;
	private GameObject chargeObject;
	
	public bool turnOffModel;
	
	float oldAnimationSpeed;
	
	public AudioClip chargeSound;

	
	//// Talent methods ////
	
	protected override int GetManaCost ()	{
		return 1;
	}
	
	protected override bool CanBeUsedOn(MapEntity entity)	{
		
		if(!talents.entity.CanMove())
			return false;
		
		if(entity.IsAdjacentTo(talents.entity))
			return false;

		if(lastEntity == null || entity != lastEntity || entity.Position != targetPosition || talents.entity.Position != lastPosition)	{	
			
			lastEntity = entity;
			targetPosition = entity.Position;
			lastPosition = talents.entity.Position;
			
			CalculatePath(entity);
		}	
		
		// Allows a path of five or fewer steps here, while ActivateOn allows at most four steps
		// for units that are not players.
		if(path != null && path.Length < 6)	{	
			
			return true;
		}
		
			
		return false;
	}
	
	void CalculatePath(MapEntity entity)	{
		
		Vector2[] targetPath = TilemapLogic.Instance.FindPath(talents.entity.Position, entity.Position, true);
		
		if(targetPath == null)
			path = null;
		else	{
			// Drops the final element of the found path, so the charge stops one step short of it;
			// a four-element route becomes three steps.
			path = new Vector2[targetPath.Length-1];
			for(int i = 0; i < path.Length; i++)	{
				
				path[i] = targetPath[i];
			}
		}
	}
	
	public void Attack()	{
		
		if(turnOffModel)
			talents.entity.SetVisibleRecursively(true);
		
		talents.entity.speed = oldSpeed;
		
		if(chargeObject != null)
			Destroy(chargeObject);
		
		// Restores values that ActivateOn saved, so Attack must run only after an activation has
		// stored them.
		talents.animation["run"].speed = oldAnimationSpeed;
		
		StartCoroutine(AttackCo());
	}
	
	public System.Collections.IEnumerator AttackCo()	{
	
		// Waits one frame, so the attack starts after Attack has returned.
		yield return null;
		talents.entity.Attack(lastEntity, AttackType.Melee, this);
	}
	
	protected override void ActivateOn (MapEntity entity)	{
		
		//Just to be safe..
		CalculatePath(entity);
		
		if(path == null)	{
			
			talents.entity.EndTurn();
			
		}
		else	{
			
			lastEntity = entity;
			
			if(path.Length < (talents.entity.type == EntityType.Player ? 6 : 5))	{
				
				if(turnOffModel)
					talents.entity.SetVisibleRecursively(false);
				
				if(chargePrefab != null)	{
					chargeObject = (GameObject)Instantiate(chargePrefab);
					chargeObject.transform.rotation = talents.transform.rotation;
					chargeObject.transform.parent = talents.transform;
					chargeObject.transform.localPosition = Vector3.zero;
				}
				
				// The original speeds are saved before they are overwritten so that Attack can put
				// them back.
				oldAnimationSpeed = talents.animation["run"].speed;
				talents.animation["run"].speed = animationSpeed;
				
				oldSpeed = talents.entity.speed;
				talents.entity.speed = chargeSpeed;
				
				if(chargeSound != null)
					talents.entity.audio.PlayOneShot(chargeSound);
				
				talents.entity.RunAnimation("melee1");
				Invoke ("StartRunning", 0.5f);
			}
			else	{
				// If the path is too long, the turn ends half a second later without moving.
				talents.entity.Invoke("EndTurn", 0.5f);
			}
		}
	}
	
	private void StartRunning()	{
		talents.entity.MoveWithPathTo(path, Attack);
	}
	
	public override int GetCombatValue(AttackType type, int baseValue)	{
		return 0;
	}
	
	public override int GetDamage(int baseDamage)	{
		return 0;
	}

	public override void OnHit(MapEntity entity, int damage)	{
		
	}
	
	public override int OnPiercingHit(CharacterSheet targetSheet, int damage)	{
		
		targetSheet.AddState(talents.entity.characterSheet, "Stun", CharacterState.Stunned, 1);
		return 0;
	}
	
}
