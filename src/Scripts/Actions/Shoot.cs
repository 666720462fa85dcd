using UnityEngine;

/// <summary>
/// Let an entity shoot at the target, does only what it says. Doesn't do any damge.
/// </summary>
[AddComponentMenu("Actions/Shoot")]
public class Shoot : MapAction 
{
	public string target;
	
	
	public override void Create (string[] arguments)
	{
		target = arguments[0];
	}
	
	public override bool OnRun ()
	{
		if(string.IsNullOrEmpty(target))
		{
			RunShoot(myEvent.entity);
		}
		
		else
		{
			MapEntity entity = EntitiesLogic.Instance.FindEntity(target);
			
			RunShoot(entity);
		}
		
		return true;
	}
	
	void RunShoot(MapEntity entity)
	{
		entity.PlaySound("shoot2");
		entity.RunAnimation("ranged2");
		entity.characterSheet.Shoot();
	}
}
