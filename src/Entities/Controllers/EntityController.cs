using UnityEngine;

//Controls an entity
public abstract class EntityController : MonoBehaviour
{
	protected MapEntity myEntity;
	protected CharacterSheet mySheet;
	
	//Should given event trigger the standee idle animation for characters who are turned towards the player
	public abstract bool UseNeutralIdle();
		
	//Called in start
	public abstract void OnStart();
	
	//Called in awake
	protected abstract void OnAwake();
	
	protected void  Awake()
	{
		myEntity = (MapEntity)GetComponent(typeof(MapEntity));
		mySheet = (CharacterSheet)GetComponent(typeof(CharacterSheet));
		
		OnAwake();
	}
	
	//The entity was hit in combat
	//This may be overridden for special effects
	public virtual void OnHit(MapEntity attacker)
	{
	}
	
	//Setting the direction manually
	public virtual void SetDirection(Vector2 direction)
	{
	}
	
	//Entity runs its turn
	public abstract void RunTurn();
	
	//End turn
	protected virtual void EndTurn()
	{
		myEntity.EndTurn();
	}
	
	//Make some changes when hp value has been updated.

	public abstract void UpdateHP(float amount);
}
