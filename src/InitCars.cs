/*
 * At startup it sets a static started flag and gives each car carrying CarBotAI one random red,
 * blue or green colour.
 */
using UnityEngine;

public class InitCars : MonoBehaviour {
	public Transform[] bot_car_types=new Transform[0];	
	Transform player;
	Transform[] bots;
	float t1=0;
	float start_t=4;
	
	/// <summary>
	/// This flag is static, so any class can read it; Start sets it to true.
	/// </summary>
	static public bool is_start=false;
	void screenShoote(){
		
	if (Application.platform==RuntimePlatform.WindowsEditor) {
		Application.CaptureScreenshot(Application.persistentDataPath+"/screen"+Random.Range(0, 11111).ToString()+".png");
		Invoke("screenShoote", 5);
	}
	}
	void Start () {
		is_start=true;
		foreach (CarBotAI bot in FindObjectsOfType<CarBotAI>()) {
			SetRandomColor(bot.transform);
		}
	}
	/// <summary>
	/// Copies the material of the body part Line005 and tints the copy. It then assigns that one
	/// copy to the named body parts and wheel meshes, so the whole car gets the same colour.
	/// </summary>
	void SetRandomColor(Transform car){
		Material m;
		m=new Material(car.FindChild("adskaya_tachila").FindChild("Line005").renderer.material);
		// The integer overload excludes the maximum, so it returns 0, 1 or 2, and the default case
		// handles 2. The chosen channel gets 0.8–1 and the others 0–0.2, and alpha is kept.
		switch (Random.Range(0, 3)) {
		case 0:
			m.color=new Color(Random.Range(0.8f, 1f), Random.Range(0.0f, 0.2f), Random.Range(0.0f, 0.2f), m.color.a);
			break;
		case 1:
			m.color=new Color(Random.Range(0.0f, 0.2f), Random.Range(0.0f, 0.2f), Random.Range(0.8f, 1.0f), m.color.a);
			break;
		default:
			m.color=new Color(Random.Range(0.0f, 0.2f), Random.Range(0.8f, 1.0f), Random.Range(0.0f, 0.2f),m.color.a);
			break;
		}
		car.FindChild("adskaya_tachila").FindChild("Line005").renderer.material=m;
		car.FindChild("adskaya_tachila").FindChild("Line004").renderer.material=m;
		car.FindChild("adskaya_tachila").FindChild("Box015").renderer.material=m;
		car.FindChild("wheelBR").FindChild("wheel").FindChild("wheel").FindChild("Cylinder04").renderer.material=m;
		car.FindChild("wheelFR").FindChild("wheel").FindChild("wheel").FindChild("Cylinder07").renderer.material=m;
		car.FindChild("wheelBL").FindChild("wheel").FindChild("wheel").FindChild("Cylinder05").renderer.material=m;
		car.FindChild("wheelFL").FindChild("wheel").FindChild("wheel").FindChild("Cylinder06").renderer.material=m;
	}
	void Update () {
		
			
	}
}
