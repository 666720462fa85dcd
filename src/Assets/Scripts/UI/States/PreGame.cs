using UnityEngine;

public class PreGame : MonoBehaviour
{
	
}
