/*
 * Base for circles placed on map tiles that last a set number of rounds. Subclasses override
 * GetAttackPower and OnTurnStart, which by default give zero and do nothing. CreateNew
 * instantiates the named prefab under Resources/Circles and lifts it 0.2 above the tile. It then
 * stores position and duration through Create and registers the circle with MagicCircleLogic. Load
 * parses the 'name:x, y:duration' text that ToString writes and passes the parts to CreateNew.
 */
using UnityEngine;

public abstract class MagicCircle: MonoBehaviour {
	private Vector2 myPosition;
	private int duration;

	public Vector2 position {
		get { return myPosition; }
	}

	protected void Start() {
		// Do-nothing start method to allow enable/disable
	}

	public virtual int GetAttackPower(AttackType type, int value) {
		return 0;
	}

	public static MagicCircle Load(string str) {
		print (str);
		string[] values = str.Split(":"[0]);
		Vector2 position = Toolbox.ParseCoords(values[1]);
		int duration = Toolbox.ParseInt(values[2]);

		return MagicCircle.CreateNew(values[0], position, duration);
	}

	public override string ToString() {
		return name + ":" + position.x + ", " + position.y + ":" + duration;
	}

	public static MagicCircle CreateNew(string name, Vector2 position, int duration) {
		GameObject circleObject = (GameObject) Instantiate(Resources.Load ("Circles/" + name));
		circleObject.transform.position = TilemapLogic.Instance.GetWorldPosition(position) + new Vector3(0, 0.2f, 0);
		// The object is named after its prefab so that the name ToString writes lets Load find the
		// same prefab again.
		circleObject.name = name;
		MagicCircle circle = (MagicCircle) circleObject.GetComponent (typeof(MagicCircle));
		circle.Create (position, duration);
		MagicCircleLogic.instance.Add (circle);

		return circle;
	}

	public void Create(Vector2 position, int duration) {
		myPosition = position;
		this.duration = duration;
	}

	public virtual void OnTurnStart(MapEntity entity) {
		// By default, this method does nothing.
	}

	public void NewRound() {
		duration--;
		if (duration == 0) MagicCircleLogic.instance.Remove (this);
	}
}
