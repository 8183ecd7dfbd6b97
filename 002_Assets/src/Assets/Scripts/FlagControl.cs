/*
 * Waves a flag by offsetting each vertex's z from its original value with a sine. The phase steps
 * 20° per vertex and 300° per second, and the swing is 0.1·(x+0.4), so at x 0.6 it is ±0.1.
 */
using UnityEngine;

public class FlagControl : MonoBehaviour {
	
	public GameObject flag;
	
	Mesh mesh;
	Vector3[] vertices;
	Vector3[] ivertices;
	
	float sinewave;
	float sinewaveStart;
	
	// Use this for initialization
	void Start () {
		mesh = flag.GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		// The original vertices are kept so the offsets never build up.
		ivertices = new Vector3[vertices.Length];
		
		for (int i = 0; i < vertices.Length; i++) {
			ivertices[i] = vertices[i];
		}
	}
	
	// Update is called once per frame
	void Update () {
		sinewave = sinewaveStart;
		
		for (int i = 0; i < vertices.Length; i++) {
			float ro = vertices[i].x + 0.4f;
			vertices[i].z = ivertices[i].z + Mathf.Sin(sinewave * Mathf.Deg2Rad)*0.1f * ro;
			
			sinewave += 20;
		}
		
		sinewaveStart += 300f * Time.deltaTime;
		
		mesh.vertices = vertices;
	}
}
