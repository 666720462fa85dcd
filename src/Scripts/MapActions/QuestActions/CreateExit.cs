/*
 * Finds the tile named by the first argument, makes it an exit through TilemapLogic, and returns
 * true at once.
 */
using UnityEngine;

[AddComponentMenu("Actions/Create Exit")]
public class CreateExit : MapAction {

	public string targetName;

   public override void Create(string[] arguments) {
      targetName = arguments[0];
   }

   public override bool OnRun() {
      Tile tile = TilemapLogic.Instance.FindTile(targetName);
      TilemapLogic.Instance.CreateExit(tile);
      
      return true;
   }

}
