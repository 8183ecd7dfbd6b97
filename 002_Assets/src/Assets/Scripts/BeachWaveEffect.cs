/*
 * Slides the object back and forth along the x/−z diagonal around waveStartPos, two units each
 * way, with a twelve-second cycle started waveOffset degrees in.
 */
using UnityEngine;

public class BeachWaveEffect : MonoBehaviour
{
	float waveMove = 0f;
	public float waveOffset;
	public Vector3 waveStartPos = new Vector3(29f, 0.6f, -31f);

	void Start()
	{
		waveMove = waveOffset;
	}

	void Update()
	{
		float move = Time.smoothDeltaTime * 30.0f;

		Vector3 pos = waveStartPos;
		pos.x += Mathf.Cos(waveMove * Mathf.Deg2Rad) * 2.0f;
		pos.z -= Mathf.Cos(waveMove * Mathf.Deg2Rad) * 2.0f;

		transform.localPosition = pos;

		waveMove += move;
	}
}
