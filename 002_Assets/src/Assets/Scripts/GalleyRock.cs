using UnityEngine;

public class GalleyRock : MonoBehaviour
{
    float rock = 0.0f;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion a = transform.rotation;
        Vector3 euler = a.eulerAngles;
        // rock advances 200 degrees per second. Its sine and cosine tilt z and x by up to 1 degree
        // each.
        euler.z = Mathf.Sin(rock * Mathf.PI / 180)* 1.0f;
        euler.x = Mathf.Cos(rock * Mathf.PI / 180)* 1.0f;
        a.eulerAngles = euler;
        transform.rotation = a;
        rock += 200.0f * Time.deltaTime;
    }
}
