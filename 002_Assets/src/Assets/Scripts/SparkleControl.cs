/*
 * Pulses an object like a sparkle: after a random wait of up to 5 seconds, it swells and shrinks
 * along a half sine wave while spinning, then waits again.
 */
using UnityEngine;

public class SparkleControl : MonoBehaviour {

	private float timeToNextSparkle;
	private float sparkleScale;
	private float sparkleScaleSin;
	private float m = 1.0f;

	// Use this for initialization
	void Start () {
		timeToNextSparkle = Time.time + Random.value * 5;
		sparkleScaleSin = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time > timeToNextSparkle)
		{
			sparkleScale = Mathf.Sin(sparkleScaleSin * Mathf.Deg2Rad) * m;
			transform.localScale = new Vector3(sparkleScale,sparkleScale,sparkleScale);
			transform.Rotate(new Vector3(0, 0, 1));
			// Advances 60 degrees per second, so each 0 to 180 degree pulse lasts about 3 seconds.
			sparkleScaleSin += Time.smoothDeltaTime * 60;
			if(sparkleScaleSin >= 180)
			{
				sparkleScaleSin = 0;
				timeToNextSparkle = Time.time + Random.value * 5;
			}
		}
	}
}
