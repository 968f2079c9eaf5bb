/*
 * Keeps a wheel mesh aligned with its WheelCollider and spins it by the collider's rpm. It spawns
 * SlipPrefab at the contact point when sideways slip exceeds 1.5.
 */
using UnityEngine;

public class WheelAlignScript : MonoBehaviour
{
	public WheelCollider CorrespondingCollider;
	
	public GameObject SlipPrefab;
	
	public float RotationValue = 0.0f;
	
	void Update()
	{
		transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler(RotationValue, 0, 0);
	
		// rpm times 6 gives degrees per second, and the 0.25 factor shows a quarter of that spin.
		RotationValue += CorrespondingCollider.rpm * 0.25f * 6.0f * Time.deltaTime;
		
		WheelHit TempWheelHit = new WheelHit();
		
		CorrespondingCollider.GetGroundHit (out TempWheelHit);
		
		if((Mathf.Abs(TempWheelHit.sidewaysSlip) > 1.5f) && SlipPrefab)
		{
			// Spawn the slip effect
			Instantiate (SlipPrefab, TempWheelHit.point, Quaternion.identity);
		}
		
		
	}
}
