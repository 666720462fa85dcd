/*
 * Lists every blueprint of BlueprintLogic with its requirements as a button, greyed and disabled
 * when CanBuild fails. A tap hands the blueprint to Build and rebuilds the list, so the resources
 * and button states match the new totals.
 */
using UnityEngine;
using System.Collections.Generic;

// The engineering window: the blueprints and the resources (amber, brass, gears); a blueprint builds its item when the resources allow
public class EngineeringUI : WindowBaseUI
{
	private List<GameObject> buttons = new List<GameObject>();

	public override void OnOpen()
	{
		UIPanel panel = UIParser.instance.GetPanel("Engineering");
		// Clears the buttons of the last opening, since each tap calls OnOpen again.
		UIParser.instance.RemoveElements(panel, buttons);
		BlueprintLogic blueprintLogic = BlueprintLogic.instance;
		UIParser.instance.GetText("Engineering Resources").Text = blueprintLogic.GetResourcesString().Replace("\n", " ");
		foreach (Blueprint blueprint in blueprintLogic.blueprints)
		{
			// Rows step down 40 from y 200 in blueprint order.
			GameObject slot = UIParser.instance.CreateCustomElement(panel, -200, "itemslot", new string[] { "-200", (200 - buttons.Count * 40).ToString(), blueprint.name, "None" }, "Engineering");
			UIButton button = slot.GetComponent<UIButton>();
			button.Text = blueprint.name + " - " + blueprint.GetRequirementString().Replace("\n", " ");
			button.data = blueprint;
			button.AddInputDelegate(ButtonDelegate);
			IngameUI.instance.UpdateButtonState(button, blueprintLogic.CanBuild(blueprint));
			buttons.Add(slot);
		}
	}

	public void ButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			BlueprintLogic.instance.Build((Blueprint)ptr.hitInfo.collider.GetComponent<UIButton>().data);
			OnOpen();
		}
	}
}
