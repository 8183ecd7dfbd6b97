/*
 * Sets a clock's hour and minute hands from the HUD's manual time when that is on, otherwise from
 * the system clock. The rotations are rewritten only when the hour or minute changes.
 */
using UnityEngine;
using System;

public class Clock : MonoBehaviour {
	public GameObject hourHand;
	public GameObject minuteHand;

	public PlayerBehaviourScript pbs;

	int hour;
	int minute;

	int phour = 0;
	int pminute = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (pbs == null)
			return;

		if (pbs.hudcontrol.settingTimeManually) {
			hour = pbs.hudcontrol.timeofdayhours;
			// Hours 13 to 23 become 1 to 11; 0 gives z 360 and 12 gives z 0, which is the same
			// hand angle.
			if (hour > 12)
				hour -= 12;
			minute = pbs.hudcontrol.timeofdayminutes;
		}
		else {
			hour = DateTime.Now.Hour;
			if (hour > 12)
				hour -= 12;
			minute = DateTime.Now.Minute;
		}

		if (hour == phour && minute == pminute)
			return;

		Quaternion hourRot = hourHand.transform.rotation;
		Vector3 newHourRot = hourRot.eulerAngles;
		// The hour hand moves 30 degrees per hour plus minute/2 (integer division), subtracted
		// from 360. At 3:30 this gives 360-90-15=255, and the minute hand gives 360-180=180.
		newHourRot.z = 360-(hour * 30) - (minute/2);
		hourRot.eulerAngles = newHourRot;
		hourHand.transform.rotation = hourRot;

		Quaternion minuteRot = minuteHand.transform.rotation;
		Vector3 newMinuteRot = minuteRot.eulerAngles;
		newMinuteRot.z = 360-(minute * 6);
		minuteRot.eulerAngles = newMinuteRot;
		minuteHand.transform.rotation = minuteRot;
	
		phour = hour;
		pminute = minute;
	}
}
