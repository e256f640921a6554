using UnityEngine;
using System.Collections;

public class AnimateTransform : MonoBehaviour {
	public float rotationSpeed;
	public float delay;
	public Vector3 rotationVector;
	private Transform trf;
	private WaitForSeconds waitDelay;

	void Awake() {
		trf = transform;
		// The wait is built once from delay at Awake, so later changes to delay have no effect.
		waitDelay = new WaitForSeconds(delay);
		StartCoroutine(rotate());
	}

	private IEnumerator rotate() {
		while (gameObject.activeSelf) {
			trf.Rotate(rotationSpeed * rotationVector);
			yield return waitDelay;
		}
	}
}
