/*
 * Turns acceleration on with gear 0 while the on-screen button or the W key is held. It turns
 * acceleration off only after input has been absent for more than ACCEL_WAIT_TIME seconds.
 */
using UnityEngine;

public class Accelerator : MonoBehaviour {

    /// <summary>
    /// Public and static so Brake can reset it, which keeps acceleration on while braking.
    /// </summary>
    public static float accelerationTimer = 0;
    private const float ACCEL_WAIT_TIME = 0.2f;

	private bool buttonBeingPressed;
	
	void OnPress(bool isPressed){
		buttonBeingPressed = isPressed;
	}
    
	void Update () {
        if (buttonBeingPressed || Input.GetKey("w")) {
            Singleton<GameManager>.Instance.accelerating = true;
            Singleton<GameManager>.Instance.currentGear = 0;

            accelerationTimer = 0;
        }
        else
        {
            accelerationTimer += Time.deltaTime;
            if (accelerationTimer > ACCEL_WAIT_TIME && Singleton<GameManager>.Instance.accelerating)
                Singleton<GameManager>.Instance.accelerating = false;
        }


	
	}
}
