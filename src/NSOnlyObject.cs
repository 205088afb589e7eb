/*
 * Turns its GameObject off each time it is enabled, unless Reversed is set.
 */
using UnityEngine;

public class NSOnlyObject : MonoBehaviour {
	public bool Reversed = false;
	void OnEnable() {
		if (Reversed) {
		} else {
			gameObject.SetActive (false);
		}
	}
}
