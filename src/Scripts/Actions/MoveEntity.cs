/*
 * Moves the event's entity, either one step into a walkable orthogonal neighbour or toward the
 * configured x,y while the event waits for the move.
 */
using UnityEngine;

/// <summary>
/// Move any entity from one position to the other
/// </summary>
[AddComponentMenu("Actions/Move Entity")]	
public class MoveEntity : MapAction 
{
	public int x;
	public int y;
	
	public bool findFreeSpace = false;
	
	public override void Create (string[] arguments)
	{
		x = int.Parse(arguments[0]);
		y = int.Parse(arguments[1]);
		if(arguments.Length > 2)
		{
			findFreeSpace = bool.Parse(arguments[2]);
		}
	}
	
	public override bool OnRun ()
	{	
		myEvent.entity.RemovePath();
		
		if(findFreeSpace)
		{
			// Only the four orthogonal neighbours are tried, in the order (-1,0), (0,-1), (0,1),
			// (1,0); diagonals and the centre are skipped.
			for(int xdir = -1; xdir < 2; xdir ++)
			{
				for(int ydir = -1; ydir < 2; ydir ++)
				{
					if(xdir!=0 && ydir!=0) continue;
					if(xdir==0&&ydir==0) continue;
					
					Vector2 pos = myEvent.entity.Position + new Vector2(xdir,ydir);
					
					Debug.Log(pos);
					if(TilemapLogic.Instance.IsWalkable(pos))
					{
						// Move receives the offset rather than an absolute tile, and the action
						// finishes at once without waiting.
						myEvent.entity.Move(new Vector2(xdir,ydir));
						return true;
					}
				}
			}
		}
		
		// When no free neighbour was found, control falls through to x,y. An unreachable target
		// ends the action immediately; otherwise EndAction runs when the move completes.
		if(!myEvent.entity.CanMoveTo(new Vector2(x,y))) return true;
		myEvent.entity.Move(new Vector2(x,y),new MapEntity.MoveDone(EndAction));
		return false;
	}
}
