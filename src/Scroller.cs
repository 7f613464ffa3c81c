/*
 * Loops the object upward from its start position by Time.time × scrollSpeed, wrapped with
 * Mathf.Repeat into [0, tileSizeZ).
 */
using UnityEngine;

public class Scroller : MonoBehaviour {

    Vector3 startPosition;
    public float scrollSpeed;
    public float tileSizeZ =1;

    void Start () {
        startPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.up * newPosition;
	}
}
