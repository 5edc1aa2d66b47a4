/*
 * Keeps the camera behind a rigidbody target and looking ahead of it. Each physics step eases a
 * tracked position and velocity toward the target's. The camera sits behind the heading and looks
 * along the smoothed velocity.
 */
using UnityEngine;

public class CameraFollowCar:MonoBehaviour {
	public Rigidbody target;
	Vector3 v_norm;
	Vector3 def_p;
	float dist=3.0f;
	Vector3 look_pos=Vector3.zero;
	Vector3 look_vel=Vector3.zero;
	float camera_speed_kof=2;
	void screenShoote(){	
	if (Application.platform==RuntimePlatform.WindowsEditor) {	
		Application.CaptureScreenshot(Application.persistentDataPath+"/screen"+Random.Range(0, 11111).ToString()+".png");
		Invoke("screenShoote", 5);
		}
	}
	void Start () {
		QualitySettings.shadowDistance = 100;
		RenderSettings.fog=true;
		v_norm=Vector3.forward;
		if (target) { v_norm=target.transform.forward;look_pos=target.transform.position; }
		if (target) target.audio.dopplerLevel=0.0f;
	}

	void FixedUpdate () {
		if (!target) return;
		// With a rate of 2 and a 0.02 s fixed step, each step closes 4% of the gap.
		look_vel+=(target.velocity-look_vel)*camera_speed_kof* Time.deltaTime;
		look_pos+=(target.transform.position-look_pos)*camera_speed_kof* Time.deltaTime;
		// When the velocity is small or purely vertical, the heading rotates 5 degrees per second
		// instead.
		if (look_vel.magnitude>0.1f && (look_vel.x!=0 || look_vel.z!=0)) v_norm=new Vector3(look_vel.normalized.x, 0, look_vel.normalized.z).normalized;
		else v_norm=Quaternion.Euler(0, 5*Time.deltaTime,0)*v_norm;
		
		// At 10 m/s forward, the camera's base point is 5 m ahead; it then steps 3 m back and
		// rises 1.5 m.
		transform.position=look_pos+look_vel/camera_speed_kof-v_norm*dist+Vector3.up*1.5f;
		transform.LookAt(look_pos+look_vel);
	}
}
