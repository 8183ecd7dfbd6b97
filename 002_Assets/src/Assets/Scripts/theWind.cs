/*
 * Moves the integer windSpeed toward a target picked every 20 to 40 seconds, from a range set by
 * pbs.weather, one unit per step and at most one step every 2 seconds.
 */
using UnityEngine;

// On the object tagged "The Wind"; its position is the wind direction the leaves drift to.
public class theWind : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public int windSpeed = 2;
	private int targetSpeed = 2;
	private float nextGust;
	private float nextStep;

	void Update() {
		if (Time.time >= nextGust) {
			nextGust = Time.time + 20f + Random.value * 20f;
			int min = 0;
			int max = 4;
			switch (pbs.weather) {
			case PlayerBehaviourScript.weatherType.RAINING:
			case PlayerBehaviourScript.weatherType.STARTRAINING:
			case PlayerBehaviourScript.weatherType.SNOWING:
			case PlayerBehaviourScript.weatherType.STARTSNOWING:
				min = 3;
				max = 8;
				break;
			case PlayerBehaviourScript.weatherType.CLOUDY:
			case PlayerBehaviourScript.weatherType.STOPRAINING:
			case PlayerBehaviourScript.weatherType.STOPSNOWING:
				min = 1;
				max = 5;
				break;
			case PlayerBehaviourScript.weatherType.FOGGY:
				max = 1;
				break;
			}
			// Draws from min to max: rain or snow gives 3..8, cloud or a stopping shower 1..5, fog
			// 0..1, and any other weather 0..4. For example, with rain and value 0.5: 3 +
			// (int)(0.5 * 6) = 6.
			targetSpeed = min + (int)(Random.value * (max - min + 1));
		}
		// nextStep only advances while the speed differs from the target, so after a new target
		// the first step comes at once.
		if (Time.time >= nextStep && windSpeed != targetSpeed) {
			nextStep = Time.time + 2f;
			windSpeed += windSpeed < targetSpeed ? 1 : -1;
		}
	}
}
