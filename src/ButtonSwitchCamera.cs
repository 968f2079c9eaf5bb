/*
 * Cycles the main camera through three views of the vehicle tagged VEHICLE and keeps the choice as
 * an index in the game manager. In view 0, SmoothFollow chases cameraTarget with the camera
 * unparented. Views 1 and 2 clear the SmoothFollow target and parent the camera to the vehicle at
 * cameraTransform2 or cameraTransform3, so it moves rigidly with the vehicle. Start reapplies the
 * stored view when a scene loads.
 */
using UnityEngine;

public class ButtonSwitchCamera : MonoBehaviour {

	Vehicle vehicle;
	
	// Use this for initialization
	void Start () {
		vehicle = GameObject.FindGameObjectWithTag ("VEHICLE").GetComponent<Vehicle> ();
        
		// An index other than 0, 1 or 2, such as 3 or 4, leaves the camera untouched at startup.
		if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 2){
			Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
			Camera.mainCamera.transform.position = vehicle.cameraTransform3.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform3.rotation;
			Camera.mainCamera.transform.parent = vehicle.transform;
		}
        else if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 1){
			Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
			Camera.mainCamera.transform.position = vehicle.cameraTransform2.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform2.rotation;
			Camera.mainCamera.transform.parent = vehicle.transform;
		}else if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 0){
			Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
			Camera.mainCamera.transform.parent = null;
			Camera.mainCamera.transform.position = vehicle.cameraTransform1.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform1.rotation;
		}
	}
	
	void OnClick(){
		// Indices 3 and 4 count as 0 and 1 here, so the 0 to 1 to 2 to 0 cycle resumes from them.
		if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 0 || Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 3){
			Singleton<GameManager>.Instance.SetCurrentCameraIndex(1);
			// With a null target, SmoothFollow's FixedUpdate does nothing, so it stops moving the
			// parented camera.
			Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
			Camera.mainCamera.transform.position = vehicle.cameraTransform2.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform2.rotation;
			Camera.mainCamera.transform.parent = vehicle.transform;
		}else if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 1 || Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 4){
			Singleton<GameManager>.Instance.SetCurrentCameraIndex(2);
			Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
			Camera.mainCamera.transform.parent = vehicle.transform;
			Camera.mainCamera.transform.position = vehicle.cameraTransform3.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform3.rotation;
		}else if(Singleton<GameManager>.Instance.GetCurrentCameraIndex() == 2){
			Singleton<GameManager>.Instance.SetCurrentCameraIndex(0);
			Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
			Camera.mainCamera.transform.parent = null;
			Camera.mainCamera.transform.position = vehicle.cameraTransform1.position;
			Camera.mainCamera.transform.rotation = vehicle.cameraTransform1.rotation;
		}
	}
}
