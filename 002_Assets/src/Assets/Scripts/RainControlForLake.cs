/*
 * Switches the lake's rain particles between a dense, short-lived setting while it is raining,
 * starting to rain or snowing, and a sparse, long-lived one otherwise, reapplying them every
 * frame.
 */
using UnityEngine;

public class RainControlForLake : MonoBehaviour {

	public PlayerBehaviourScript pbs;
	public ParticleSystem p;

	void Start () {

	}

	void Update () {


			if (pbs.weather == PlayerBehaviourScript.weatherType.RAINING || pbs.weather == PlayerBehaviourScript.weatherType.SNOWING || pbs.weather == PlayerBehaviourScript.weatherType.STARTRAINING) {
				p.emissionRate = 32;
				p.startLifetime = 3;
				p.maxParticles = 40;
			} else {
				p.emissionRate = 10;
				p.startLifetime = 10;
				p.maxParticles = 10;
			}


	}
}
