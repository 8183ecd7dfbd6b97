/*
 * Pulses the object's x and z scale by up to 2.5% times scaleUp, x on a sine and z on a cosine of
 * one phase, which starts at a random angle and advances 120 degrees per second.
 */
using UnityEngine;

public class LakeRipple : MonoBehaviour 
{
	float rippleVal;
	
	Vector3 originalScale;
	
	public float scaleUp = 1;
	
	public bool noXScale = false;

	void Start () 
	{
		rippleVal = Random.value*360;
		originalScale = transform.localScale;
	}
	
	void Update () 
	{
		float tyme = Time.smoothDeltaTime*120;
		
		Vector3 newScale = originalScale;
		
		if(!noXScale)
		{
			newScale.x = originalScale.x + Mathf.Sin(rippleVal*Mathf.Deg2Rad)*originalScale.x*0.025f*scaleUp;
		}
		newScale.z = originalScale.z + Mathf.Cos(rippleVal*Mathf.Deg2Rad)*originalScale.z*0.025f*scaleUp;
		transform.localScale = newScale;			
		rippleVal += tyme;
	}
}
