using UnityEngine;

// Turns its transform by rotationSpeeds degrees a second
public class Rotate : MonoBehaviour
{
	public Vector3 rotationSpeeds;

	void Update()
	{
		transform.Rotate(rotationSpeeds * Time.deltaTime);
	}
}
