/*
 * Flies the object in a steady circle: it yaws 37.5 degrees per second while moving 15 units per
 * second, which gives a radius of about 23 units.
 */
using UnityEngine;

public class BirdControl : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
		float move = Time.smoothDeltaTime * 60.0f * 0.25f;

		Quaternion q = transform.rotation;
		Vector3 ang = q.eulerAngles;
		ang.y += move * 2.5f;
		q.eulerAngles = ang;
		transform.rotation = q;

		float fwang = ang.y + 90f;
		float xmove = Mathf.Cos(fwang * Mathf.Deg2Rad) * move;
		float zmove = Mathf.Sin(-fwang * Mathf.Deg2Rad) * move;

		Vector3 pos = transform.position;
		pos.x -= xmove;
		pos.z -= zmove;
		transform.position = pos;
	}
}
