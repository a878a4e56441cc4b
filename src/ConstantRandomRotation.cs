/*
 * Spins the object about its Z axis by rot every frame.
 */
using UnityEngine;

public class ConstantRandomRotation : MonoBehaviour {

	public float rot;
	
	void Start () {
		
	}
	
	void Update () {
	transform.Rotate (new Vector3 ( 0, 0, rot));
	}
}
