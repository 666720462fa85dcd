/*
 * Tracks a quest that counts matching map entities or items toward a target quantity. Each match
 * raises progress and reports completion once progress reaches quantity. Quests load as prefabs
 * from Resources.
 */
using UnityEngine;

public class Quest : MonoBehaviour {
	public string description;
	public bool completed;
	public string plotline;
	public QuestType type;
	public string targetType;
	public int quantity;
	private int _progress = 0;
	public Quest followUpQuest;
	public GameObject target;
	public bool sideQuest;
	public int xpReward;
	
	private void Start() {
	}
	
	private void Update() {
	}
	
	public int progress {
		get { return _progress; }
		set { _progress = value; }
	}
	
	public string objective {
		// Looks up the screenplay text keyed by description plus "_OBJECTIVE".
		get { return Screenplay.instance.GetDescription(description + "_OBJECTIVE"); }
	}
	
	public bool CheckCondition(MapEntity entity) {
		if (targetType != string.Empty && entity.entityClass == targetType) {
			progress++;
			// The >= check means later matches past quantity also return true; with quantity 3,
			// the third match completes.
			if (progress >= quantity) {
				QuestCompleted();
				return true;
			}
		}
		return false;
	}
	
	private void QuestCompleted() {
	}
	
	public bool CheckCondition(Item item) {
		if (item.name == targetType) {
			progress++;
			if (progress >= quantity) {
				QuestCompleted();
				return true;
			}
		}
		return false;
	}
	
	public static Quest LoadQuest(string name) {
		return ((GameObject) Resources.Load("Quests/" + name)).GetComponent<Quest>();
	}
}
