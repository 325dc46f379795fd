/*
 * Every frame, logs each analog axis of joysticks 1–10 (axes 0–19) whose magnitude exceeds 0.1,
 * and each of buttons 0–19 that is held.
 */
using UnityEngine;

public class GamePadInputLogger : MonoBehaviour {
	// Update is called once per frame
	void Update () {

		for(int i = 1; i <= 10; i++){

			for(int n = 0; n < 20; n++){
				string axisName = "joystick " + i + " analog " + n;
				if(Mathf.Abs(Input.GetAxis(axisName)) > 0.1){
					Debug.Log("axis : " + axisName + " " + Input.GetAxis(axisName));
				}
			}
		}		

		for(int i = 0; i < 20; i++){
			string name = "Joystick Button " + i;
			if(Input.GetButton(name)){
				Debug.Log("button : " + name);
			}
		}
	}
}
