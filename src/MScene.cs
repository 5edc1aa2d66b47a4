/*
 * Finds the named active object's MButton; a missing name throws.
 */
using UnityEngine;

public class MScene : MonoBehaviour {
	public MButton getButton (string name) {
		return GameObject.Find (name).GetComponent <MButton>();
	}
}
