using UnityEngine;

public class BriterenRotateCube : MonoBehaviour {
	float roty = 0;
	
	// Use this for initialization
	void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// 360/8 degrees per second gives one full turn every 8 seconds, whatever the frame rate.
		roty += 360.0f/8.0f * Time.deltaTime;
		transform.eulerAngles = new Vector3(0, roty, 0);
	}
}
