/*
 * Finds a shortest four-way path on a tile grid using A*, with a cost of 10 per step and ten times
 * the Manhattan distance as the heuristic. FindPath resets the shared open list, closed list and
 * goal, then calls Traverse repeatedly. Each Traverse expands the open node with the lowest F,
 * moving it to the closed list and letting AddTile add or improve its neighbours. Once the goal
 * node is picked, the path is rebuilt by following parent links. Both lists are searched linearly.
 */
using posX = System.Int32;
using posY = System.Int32;

using System.Collections;
using UnityEngine;

public class PathFinder {
	private class Node {
		public Node parent;

		public Vector2 position;

		/// <summary>
		/// F is G plus H, where G is the step cost from the start and H the estimate to the goal.
		/// </summary>
		public int F, G, H;

		public Node(Node parent, Vector2 position, int G, int H) {
			this.parent = parent;
			this.position = position;
			this.F = G + H;
			this.G = G;
			this.H = H;
		}
	}

	private Tile[,] map;

	private ArrayList openList, closedList;
	private Vector2 end;

	private Node target;

	private bool pathFound = false;

	private bool checkEntities = true;

	public PathFinder(Tile[,] map) {
		this.map = map;

		openList = new ArrayList();
		closedList = new ArrayList();
	}
		
	/// <summary>
	/// Only the open list is searched, so a position that is already closed returns null here.
	/// </summary>
	private Node FindNodeAt(Vector2 pos) {
		foreach(Node node in openList) {
			if (node.position == pos)
				return node;
		}

		return null;
	}

	private bool IsAlreadyClosed(Vector2 p) {
		foreach(Node node in closedList) {
			if (node.position == p) 
				return true;
		}

		return false;
	}

	private void AddTile(Node node, posX x, posY y) {
		Vector2 newTilePos = new Vector2(node.position.x + x, node.position.y + y);
		int xMax = map.GetUpperBound(0);
		int yMax = map.GetUpperBound(1);

		if (newTilePos.x < 0 || newTilePos.y < 0 || newTilePos.x > xMax || newTilePos.y > yMax)
			return;
		// Example: a tile at (3,4) with the goal at (6,2) gets H = 10 * (3 + 2) = 50.
		int H = 10 * (int)(Mathf.Abs(newTilePos.x - end.x) + Mathf.Abs(newTilePos.y - end.y));

		Node newTile = FindNodeAt(newTilePos);

		if (newTile != null) {
			// update node if its a better path
			if (node.G + 10 < newTile.G) {
				newTile.parent = node;
				newTile.G = node.G + 10;
				newTile.F = newTile.G + newTile.H;
			}
		} else {
			if (map[(int)newTilePos.x, (int)newTilePos.y] != null) {
				// Without a TilemapLogic instance only the tile's walkable flag counts. With one,
				// IsFree decides, and the goal cell is accepted regardless of IsFree. Closed
				// positions are never reopened.
				if  ((TilemapLogic.Instance==null? map[(int)newTilePos.x, (int)newTilePos.y].walkable : TilemapLogic.Instance.IsFree((int)newTilePos.x, (int)newTilePos.y, checkEntities) || (newTilePos.x==end.x && newTilePos.y==end.y)) && IsAlreadyClosed(newTilePos)==false) {
					openList.Add(new Node(node, newTilePos, node.G + 10, H));
				}
			}
		}
	}

	private void AddNeighbours(Node node) {
		AddTile(node,  0,  1);
		AddTile(node,  0, -1);
		AddTile(node,  1,  0);
		AddTile(node, -1,  0);
	}

	private void MoveToClosed(Node node) {
		openList.Remove(node);
		closedList.Add(node);
	}

	/// <summary>
	/// Ties keep the earliest node in the open list, since only a strictly lower F replaces the
	/// current pick.
	/// </summary>
	private Node FindNextNode() {
		Node currentNode = null;
		foreach(Node node in openList) {
			if (currentNode == null)
				currentNode = node;
			else if (node.F < currentNode.F)
				currentNode = node;
		}

		return currentNode;
	}

	/// <summary>
	/// Returns positions from start to end inclusive, or null when the open list empties or about a
	/// thousand expansions pass without reaching end.
	/// </summary>
	public Vector2[] FindPath(Vector2 start, Vector2 end, bool checkEntities) {
		Vector2[] path = null;
		this.checkEntities = checkEntities;
		this.end = end;
		openList.Clear();
		closedList.Clear();
		int H = 10 * (int)(Mathf.Abs(start.x - end.x) + Mathf.Abs(start.y - end.y));

		Node startNode = new Node(null, start, 0, H);
		openList.Add(startNode);

		int f = 0;
		pathFound = false;
		while(Traverse() && f++<1000) {
			if(f == 1000) Debug.Log("lol");
		}

		if (pathFound) {
			ArrayList tmpList = new ArrayList();
			// The parent chain runs from goal to start, so the copy below reverses it.
			Node node = target;
			tmpList.Add(node);

			while((node=node.parent) != null) {
				tmpList.Add(node);
			}

			path = new Vector2[tmpList.Count];
			for (int i=0; i<path.Length; i++) {
				path[i] = ((Node)tmpList[path.Length - i - 1]).position;
			}
		}


		return path;
	}

	/// <summary>
	/// Relies on FindPath having set end and seeded the open list. It returns false to stop the
	/// loop both on success and when nothing is left to expand.
	/// </summary>
	public bool Traverse() {
		Node node = FindNextNode();

		if (node != null && node.position == end) {
			target = node;
			this.pathFound = true;
			return false;
		} else if (node == null) {
			return false;
		}

		MoveToClosed(node);
		AddNeighbours(node);
		return true;
	}
}
