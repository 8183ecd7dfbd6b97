/*
 * Every LateUpdate, after animation has posed them, forces both thighs into one fixed seated local
 * rotation.
 */
using UnityEngine;

public class BankClerkControl : MonoBehaviour
{
	public GameObject leftThigh;
	public GameObject rightThigh;

	Vector3 sit = new Vector3(-90f, 110f, 0f);

	void Start()
	{
	}

	void Update()
	{
	}

	void LateUpdate()
	{
		Quaternion q = leftThigh.transform.localRotation;
		q.eulerAngles = sit;
		leftThigh.transform.localRotation = q;
		rightThigh.transform.localRotation = q;
	}
}
