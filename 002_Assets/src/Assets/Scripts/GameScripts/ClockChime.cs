/*
 * Drives a chiming clock. At :15, :30 and :45 it queues 1 to 3 quarter strikes. On the hour it
 * queues 4 quarters followed by one hour strike per hour. Strikes play one per timer step at the
 * town hall position outdoors or at an interior position when the player is inside. While any
 * strike is pending Update returns early, so the hands wait. repositionClockChimes moves both
 * chime sounds to the position matching isInside.
 */
using UnityEngine;
using System;

public class ClockChime : MonoBehaviour {

	public GameObject hourHand;
	public GameObject minuteHand;
	
	public PlayerBehaviourScript pbs;
	
	int hour;
	int minute;
	
	int phour = 0;
	int pminute = 0;

	int totQuarters = 0;
	int totHours = 0;
	float timeToNextStrike = 0.0f;

	Vector3 townHallPos = new Vector3(0,0,-80);
	Vector3 interiorPos = new Vector3(0,0,200);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (!pbs.ready) {
			return;
		}

		if (pbs.hudcontrol.settingTimeManually) {
			hour = pbs.hudcontrol.timeofdayhours;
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
		// Hour 0 becomes 12, so midnight strikes 12 times.
		if (hour == 0)
			hour = 12;
		
		
		// Quarter strikes are 3 s apart, with a 4 s gap after the last one. At :30, for example,
		// the clock strikes, waits 3 s, strikes again, then waits 4 s.
		if (totQuarters > 0) {
			if (timeToNextStrike < Time.time) {
				totQuarters--;
				if (totQuarters == 0) {
					timeToNextStrike = Time.time + 4f;
				}
				else {
					timeToNextStrike = Time.time + 3f;
				}

				// Stops any playing quarter chime before starting the next one.
				pbs.sfx.stopSoundFX(SoundFXController.fx.SFX_QUARTER_CHIME);

				if (!pbs.isInside)
					pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_QUARTER_CHIME, townHallPos, 1f);
				else
					pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_QUARTER_CHIME, interiorPos, 1f);
					
				Debug.Log("Play Quarter chime");
			}
			return;
		}

		// Hour strikes run only after all quarters are done, 3.5 s apart.
		if (totHours > 0) {
			if (timeToNextStrike < Time.time) {
				totHours--;
				timeToNextStrike = Time.time + 3.5f;

				pbs.sfx.stopSoundFX(SoundFXController.fx.SFX_HOUR_CHIME);
				
				if (!pbs.isInside)
					pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_HOUR_CHIME, townHallPos, 1f);
				else
					pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_HOUR_CHIME, interiorPos, 1f);

				Debug.Log("Play Hour chime");
			}
			
			return;
		}
		
		// Strikes are queued only on a change of hour or minute, so each quarter fires once.
		if (hour == phour && minute == pminute)
			return;
		
		if (minute == 15 || minute == 30 || minute == 45) {
			totQuarters = minute / 15;
		}

		if (minute == 0) {
			// On the hour, 4 quarter strikes play before the hour count because the quarter branch
			// returns first.
			totQuarters = 4;
			totHours = hour;
		}
		
		Quaternion hourRot = hourHand.transform.rotation;
		Vector3 newHourRot = hourRot.eulerAngles;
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

	public void repositionClockChimes() {
		if (!pbs.isInside) {
			pbs.sfx.position3DSound(SoundFXController.fx.SFX_QUARTER_CHIME, townHallPos);
			pbs.sfx.position3DSound(SoundFXController.fx.SFX_HOUR_CHIME, townHallPos);
		}
		else {
			pbs.sfx.position3DSound(SoundFXController.fx.SFX_QUARTER_CHIME, interiorPos);
			pbs.sfx.position3DSound(SoundFXController.fx.SFX_HOUR_CHIME, interiorPos);
		}
	}
}
