/*
 * Sets a 23.5-degree tilt on the grandparent of the child mesh at start, then each frame spins the
 * mesh's parent about its up axis at -1.5 degrees per second.
 */
using UnityEngine;

public class EarthIntro : MonoBehaviour {
	private GameObject mesh;
	private Transform spin;
	private Transform axis;
	private float rotationSpeed = -1.5f;
	private float axialTilt = 23.5f;

	// Use this for initialization
	void Start () {
		mesh = gameObject.GetComponentInChildren <MeshRenderer> ().gameObject;

		spin = mesh.transform.parent;
		axis = spin.parent;

		axis.rotation = Quaternion.Euler (0, 100, -axialTilt);
	}
	
	// Update is called once per frame
	void Update () {
		spin.Rotate (0, rotationSpeed * Time.deltaTime, 0);
	}
}
