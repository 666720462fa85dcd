/*
 * Writes one text line per quest, such as "name: objective 2/5", 40 apart from y 200. The lines of
 * the last opening are removed first, so reopening never doubles them.
 */
using UnityEngine;
using System.Collections.Generic;

// The quests window: QuestLogic's quests with their objectives and progress
public class QuestsUI : WindowBaseUI
{
	private List<GameObject> lines = new List<GameObject>();

	public override void OnOpen()
	{
		UIPanel panel = UIParser.instance.GetPanel("Quests");
		UIParser.instance.RemoveElements(panel, lines);
		foreach (Quest quest in QuestLogic.instance.quests)
		{
			string text = quest.name + ": " + quest.objective + " " + quest.progress + "/" + quest.quantity;
			lines.Add(UIParser.instance.CreateCustomElement(panel, -200, "text", new string[] { "0", (200 - lines.Count * 40).ToString(), quest.name, text }, null));
		}
	}
}
