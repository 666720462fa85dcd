using UnityEngine;

public class StoryCharacter : MonoBehaviour {
	
	public Texture2D image;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
