/*
 * Sets this object's Animator playback speed to a_speed once, in Start.
 */
using UnityEngine;

public class animSpeed : MonoBehaviour {

    public float a_speed = 0.7f;

	// Use this for initialization
	void Start () {
        GetComponent<Animator>().speed = a_speed;
	
	}
	
}
