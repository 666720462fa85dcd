/*
 * Singleton manager of the active circles; the instance accessor creates a 'Magic Circles'
 * GameObject on first use, and Awake sets up both lists. NewRound ticks each circle, and an
 * expiring circle calls Remove. Remove only queues the circle in removed, tells EntitiesLogic and
 * destroys its object. The queued circles leave circles after the loop, because changing an
 * ArrayList during foreach throws. SaveCircles and LoadCircles keep the circles in the level save
 * as a ';' list of their ToString text, and loading is skipped after a restart.
 */
using UnityEngine;
using System.Collections;

public class MagicCircleLogic: MonoBehaviour {
	private ArrayList circles, removed;
	private static MagicCircleLogic _instance;

	public static MagicCircleLogic instance {
		get {
			if (_instance == null) {
				GameObject obj = new GameObject("Magic Circles");
				_instance = (MagicCircleLogic) obj.AddComponent(typeof(MagicCircleLogic));
			}
			return _instance;
		}
	}

	public void Add(MagicCircle circle) {
		circles.Add(circle);
	}

	public static void LoadCircles() {
		if (Meta.restarted) return;

		string saveStr = Meta.GetLevelSave("circles");
		if (saveStr.Trim() != string.Empty) {
			string[] list = Toolbox.ParseList(saveStr, ";");
			foreach (string str in list) MagicCircle.Load (str);
		}
	}

	public void NewRound() {
		foreach (MagicCircle circle in circles) circle.NewRound();
		foreach (MagicCircle circle in removed) circles.Remove (circle);
		removed.Clear ();
	}

	public void Remove(MagicCircle circle) {
		removed.Add (circle);
		EntitiesLogic.Instance.RemoveCircle (circle);
		Destroy (circle.gameObject);
	}

	public void SaveCircles() {
		if (circles.Count == 0) {
			Meta.SetLevelSave ("circles", string.Empty);
		} else {
			string[] list = new string[circles.Count];
			for (int i = 0; i < circles.Count; i++) {
				print (circles[i].ToString());
				list[i] = circles[i].ToString();
			}
			Meta.SetLevelSave ("circles", Toolbox.CreateList (list, ";"));
		}
	}

	protected void Awake() {
		_instance = this;
		circles = new ArrayList ();
		removed = new ArrayList();
	}

	public MagicCircle GetCircleAt(Vector2 position) {
		foreach (MagicCircle circle in circles) {
			// The null check skips entries whose Unity object has been destroyed.
			if (circle != null && circle.position == position) return circle;
		}
		return null;
	}
}
