/*
 * Swims a fish in a circle: its yaw turns by rotspeed·swimspeed·direction degrees per second, and
 * it moves swimspeed units per second along its heading plus 90°. Its x and y scale pulse around
 * 0.03 to give a ripple.
 */
using UnityEngine;

public class FishControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	private float rippleVal = 0;
	
	private float dir = 90;
	
	public float rotspeed = 10f;
	public int direction = 1; // 1 or -1
	public float swimspeed = 1.0f; 
	
	// Use this for initialization
	void Start () {
		// A random starting phase keeps several fish from rippling in step.
		rippleVal = Random.value * 360f;
	}
	
	// Update is called once per frame
	void  Update (){
		float adjustedSpeed = Time.smoothDeltaTime*swimspeed;
		
		Quaternion rot = transform.rotation;
		Vector3 eu = rot.eulerAngles;
		eu.y += rotspeed*adjustedSpeed*direction;
		rot.eulerAngles = eu;
		transform.rotation = rot;
		
		Vector3 pos = transform.position;
		dir = eu.y+90f;
		pos.x += Mathf.Sin (dir * Mathf.Deg2Rad) * adjustedSpeed;
		pos.z += Mathf.Cos (dir * Mathf.Deg2Rad) * adjustedSpeed;
		transform.position=pos;
		
		float asp = Time.smoothDeltaTime * 200f;
		
		Vector3 tscale = transform.localScale;
		
		tscale.x = 0.03f +  Mathf.Sin (rippleVal * Mathf.Deg2Rad) * 0.0025f ;
		tscale.y = 0.03f + Mathf.Cos (rippleVal * Mathf.Deg2Rad) * 0.0025f ;
		
		transform.localScale = tscale;
		
		rippleVal += asp;
	}
}
