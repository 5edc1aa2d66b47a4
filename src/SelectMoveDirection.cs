using UnityEngine;

public class SelectMoveDirection : MonoBehaviour {
	public Sprite forward, back;
	public static bool is_forward = true;
	// Use this for initialization
	void Start () {
		// Static value persists across scene loads, so reset it on each start.
		is_forward = true;
		
		GetComponent<MButton> ().onClick = delegate(MButton a) {
			is_forward = !is_forward;
			GetComponent<SpriteRenderer> ().sprite = is_forward ? forward : back;
		};
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
