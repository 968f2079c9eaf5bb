/*
 * Rotates an on-screen steering wheel by dragging and tracks its total turn in acumWheelRotation.
 * OnDrag turns the wheel and records the start of the return. Releasing arms the return, and
 * Update lerps the angle and total back to zero over 0.5 seconds during the action phase.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {

	public float speed = 0.25f;
	
	private const float TIME_TO_RESET_ANGLE = 0.5f;
	private const float TIME_TO_START_LERP = 0.1f;
	private const float TOTAL_LERP_TIME = 0.5f;
	
	private const float MAX_ACUM_ANGLE = 360;
	
	private bool isPressed;
	
	private bool lerpToZero;
	private float timeToLerp;
	
	private float lerpStartAngle;
	private float lerpStartAcum;
	
	void OnDrag(Vector2 delta) {
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		
		// The sign flips depend on which side of the centre the touch is on. As a result, dragging
		// right along the top and left along the bottom turn the wheel the same way.
		if(UICamera.lastHit.point.x < transform.position.x){
			delta.y = -delta.y;
		}
        if (UICamera.lastHit.point.y > transform.position.y) {
            delta.x = -delta.x;
        }
		
		float angleToRotate = delta.x * speed + delta.y*speed;
		
		// A step that would push the total to 360 or beyond in either direction is dropped whole,
		// not clamped.
		if(Mathf.Abs(Singleton<GameManager>.Instance.acumWheelRotation + angleToRotate)<MAX_ACUM_ANGLE){
			transform.localRotation =  Quaternion.Euler (0, 0, angleToRotate) * transform.localRotation  ;
				
			Singleton<GameManager>.Instance.acumWheelRotation += angleToRotate;
		}
		
		//Do fetch the current angle.
		lerpToZero = false;
		timeToLerp = 0;
		lerpStartAngle = transform.localRotation.eulerAngles.z;
		lerpStartAcum = Singleton<GameManager>.Instance.acumWheelRotation;
	}
	
	void OnPress(bool isPressed){
		if(!isPressed){
			lerpToZero = true;
		}
		this.isPressed = isPressed;
	}
	
	/**
	 * Will return the wheel to original position
	 */
	void Update(){
		if(Singleton<GameManager>.Instance.stateManager.GetCurrentState() == Singleton<GameManager>.Instance.gameStates.actionPhase){
			if(!isPressed && lerpToZero && timeToLerp<=1){
				
				timeToLerp += Time.deltaTime/TOTAL_LERP_TIME;
				
				float angle = transform.localRotation.eulerAngles.z;
				// eulerAngles.z lies in 0 to 360, so a negative total unwinds by lerping toward
				// 360 instead of 0.
				if(lerpStartAcum<0){
					angle = Mathf.Lerp(lerpStartAngle,MAX_ACUM_ANGLE,timeToLerp);
				}else{
					angle = Mathf.Lerp(lerpStartAngle,0.0f,timeToLerp);	
				}
                transform.localRotation = Quaternion.Euler(0, 0, angle);
				
				Singleton<GameManager>.Instance.acumWheelRotation = Mathf.Lerp(lerpStartAcum,0.0f,timeToLerp);
			}
		}
	}
}
