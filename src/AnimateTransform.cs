using UnityEngine;
using System.Collections;

public class AnimateTransform : MonoBehaviour {
	public float rotationSpeed;
	public float delay;
	public Vector3 rotationVector;
	private Transform trf;
	private WaitForSeconds waitDelay;

	void OnEnable() {
		trf = transform;
		// The wait is built from delay as the object is enabled, and the rotation starts again.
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
