/*
 * Deactivates its object on its first Update and then removes itself, so this runs once.
 */
using UnityEngine;

public class GUIHideOnStart : MonoBehaviour 
{
	void Update () 
	{
		gameObject.SetActive(false);
		Destroy(this);
	}
}
