/*
 * Stores a blueprint's item, image, serial number and amber, brass and gear costs, returned as an
 * array or as text.
 */
using UnityEngine;

public class Blueprint : MonoBehaviour {
	public Item item;
	public Texture2D blueprintImage;
	public int amber;
	public int brass;
	public int gears;
	public string serialNumber;
	
	private void Start() {
	}
	
	private void Update() {
	}
	
	/// <summary>
	/// Order is brass, gears, amber.
	/// </summary>
	public int[] GetResources() {
		return new int[] { brass, gears, amber };
	}
	
	public string GetRequirementString() {
		return "Amber: " + amber + "\n" +
			   "Brass: " + brass + "\n" +
			   "Gears: " + gears;
	}
}
