/*
 * Bobs the object 0.06 units around y 0, its phase seeded from x and advancing 4 degrees per
 * frame.
 */
using UnityEngine;

public class LilyFloat : MonoBehaviour 
{
	float rfloat;
	
	void Start () 
	{
		rfloat = transform.position.x*50;
	}
	
	void Update () 
	{
		Vector3 fscreen = transform.position;
		fscreen.y = 0 + Mathf.Sin(rfloat*Mathf.Deg2Rad)*0.06f;
		transform.position = fscreen;
		rfloat += 4;
	}
}
