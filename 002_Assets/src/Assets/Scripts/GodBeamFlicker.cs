using UnityEngine;

public class GodBeamFlicker : MonoBehaviour
{
    float scalex = 0.0f;
    float pulse = 0.0f;

    // Use this for initialization
    void Start()
    {
        // A random start phase keeps beams from pulsing together. The x scale swings between 1 and
        // 3 at 120 degrees per second.
        pulse = Random.value * 1000.0f;
        scalex = 2.0f;
    }

    // Update is called once per frame
    void Update()
    {
        float p = Mathf.Sin(pulse * Mathf.Deg2Rad);
        scalex = 2.0f + p;
        Vector3 s = transform.localScale;
        s.x = scalex;
        transform.localScale = s;
        pulse += 2.0f * Time.smoothDeltaTime * 60.0f;
    }
}
