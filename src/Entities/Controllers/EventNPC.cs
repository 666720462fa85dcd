using UnityEngine;

//NPC that triggers an event each turn
public class EventNPC : EntityController
{
	public MapEvent myEvent;
	public bool neutral = true;
	//Look at an entity in a certain direction
	public bool followEntity = false;
	
	public string targetName;
	
	private Transform target;
	
	//Not used
	public override void OnStart(){}
	
	protected override void OnAwake(){}
	
	public override void UpdateHP(float amount){}
	
	public override void RunTurn()
	{
		if(myEvent == null || !myEvent.Check(myEntity, EndTurn))
			EndTurn();
	}
	
	public override bool UseNeutralIdle()
	{
		return neutral;
	}
	
	void Update()
	{
		if(followEntity)
		{
			//Find target
			if(target == null)
				target = GameObject.Find(targetName).transform;
			
			transform.LookAt(target);
		}
	}
}
