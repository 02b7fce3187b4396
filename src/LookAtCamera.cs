/*
 * Each frame, points the forward axis away from the main camera, billboard-style.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

	void Update ()
	{
		transform.LookAt(2 * transform.position - Camera.main.transform.position, Vector3.up);
	}
}
