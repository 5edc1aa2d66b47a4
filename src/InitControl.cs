/*
 * Hides the unused on-screen controls at startup. The wheel flag is forced true first, so MoveLeft
 * and MoveRight are disabled.
 */
using UnityEngine;

public class InitControl : MonoBehaviour {
	
	void Start () {
		ControlSetting.control_by_wheel=true;
		
		if (!ControlSetting.control_by_wheel) {
			transform.FindChild("MoveWheel").gameObject.SetActive(false);
		} else {
			transform.FindChild("MoveLeft").gameObject.SetActive(false);
			transform.FindChild("MoveRight").gameObject.SetActive(false);
		}
	}
	

	void Update () {
		
	}
}
