using UnityEngine;

public class MoveSound : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// A single impulse at start; after that the spin is left to the Rigidbody.
		GetComponent<Rigidbody> ().AddTorque (Vector3.up * 0.2f, ForceMode.Impulse);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
