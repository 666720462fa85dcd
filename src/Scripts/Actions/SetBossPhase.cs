/*
 * Sets the phase to value on the BossAI component of the object with the given name.
 */
using UnityEngine;

[AddComponentMenu("Actions/Set Boss Phase")]
public class SetBossPhase : MapAction 
{
	public string targetName;
	
	public int value;
	
	public override bool OnRun ()
	{
		BossAI boss = (BossAI)GameObject.Find(targetName).GetComponent(typeof(BossAI));
		
		boss.UpdatePhase(value);
		
		return true;
	}
}
