using UnityEngine;

/// <summary>
/// Chase camera for target. It pulls itself in front of any masked surface between the target and
/// the camera. While the body spins faster than maxAngularVelocity it stops rotating with the
/// target and just trails along the last heading.
/// </summary>
public class SmoothFollow : MonoBehaviour {
	public float maxAngularVelocity = 10f;
	
	public Transform target;									// the target of the camera to represent the player
	public LayerMask mask;										// the layer mask of the camera to prevent hitting the player
	public Vector3 offset;										// the rotation offset position of the camera
	public Vector3 lookOffset;									// the look-at offset from the target
	private Rigidbody targetRigid;								// rigidbody component of the player
	
	private Vector3 upLerp = Vector3.zero;						// the smoothed up direction of the camera
	private Vector3 lastDirection = Vector3.zero;				// the last direction the player was heading
	
	private Quaternion upRotation = Quaternion.identity;		// the rotation for the camera
	public float distance = 8f;
	public float height = 4f;
	public float heightDamping = 2f;
	public float rotationDamping = 3f;
	public bool lockedView = true;
    public static SmoothFollow Instance;

    public float userRotationY = 0.0f;                       // rotation offset from input x axis drag
    private float correctionOffsetY = 0.0f;
    private float correctionOffsetZ = 0.0f;
    private float cameraDistance = 0.0f;

    void Awake()
    {
        Instance = this;
    }

	void FixedUpdate () 
	{	
		if (target != null) {			
			// Get the look vector //
			Vector3 lookVector = (target.right * lookOffset.x + target.up * lookOffset.y);

			// translate the rotation
			Vector3 rotate = (offset.x * target.right + offset.y * target.up - offset.z * target.forward);
			
			// find the position of the camera and put it in the target's direction
			Vector3	targetPosition = target.position + (Quaternion.AngleAxis(userRotationY, target.up) * rotate);

			// These are cached only on the first frame a target is set. cameraDistance is the
			// length of the offset vector, e.g. offset (0,3,4) gives 5.
			if(targetRigid == null)
			{	
                targetRigid = target.root.rigidbody;
                cameraDistance = rotate.magnitude;
                upRotation = Quaternion.LookRotation(target.up);
            }

            RaycastHit hit;
            
            // angularVelocity is in radians per second. Above the limit the car is treated as
            // tumbling, so the camera stops copying its rotation.
            Vector3 ang = targetRigid.angularVelocity;
            if( ang.magnitude <= maxAngularVelocity)
            {
                if ( Physics.Linecast(target.position, targetPosition, out hit, mask))
                {
                    //Check how "horizontal" the surface we hit is. A floor would be totally horizontal.

                    float horAngle = Vector3.Dot(hit.normal, target.forward);

                    // This is the cosine between the car's forward and world up, so it grows as
                    // the nose pitches upward.
                    float vertAngle = Vector3.Dot(target.forward, Vector3.up);

                    //If the angle was greater than 0.2, we are probably driving off a ramp/slope
                    if (horAngle >= 0.20f && vertAngle > .2f)
                    {
                        //Remember, this is within an "if" that checks if we were driving on a slope, so we don't
                        //need to check for that. 
                        correctionOffsetY = 5 * vertAngle;

                        // On a climb the camera is raised and shifted along forward in proportion
                        // to pitch, e.g. vertAngle 0.5 lifts it 2.5 units.
                        correctionOffsetZ = offset.z * vertAngle;
                    }
                    else
                    {
                        correctionOffsetY = correctionOffsetZ = 0.0f;

                        //And if we were driving on flat ground, or close to it...
                        if (horAngle < 0.15f && horAngle > -0.15f)
                        {
                            //This keeps the camera at the same distance from the car at all times by projecting
                            //the camera position onto a line coming straight off the surface. This only works when we are on flat ground.
                            transform.position = hit.point + (hit.normal * cameraDistance);
                        }
                        else
                        {
                            //Otherwise we were driving into a wall or cliffside or another vehicle, at which point force the camera up a bit 
                            //so it doesn't bash through the walls so easily.
                            transform.position = hit.point;
                        }
                    }
                }
                else
                {
                    correctionOffsetY = correctionOffsetZ = 0.0f;
                }

                // Time.deltaTime is the fixed step inside FixedUpdate. With a 0.02 s step the
                // camera closes 30% of the remaining gap each step.
                transform.position = Vector3.Lerp(transform.position, targetPosition + target.up * correctionOffsetY 
                                           + target.forward * correctionOffsetZ, Time.deltaTime * 15.0f);

				// Smoothly LookAt the target
				transform.rotation = Quaternion.LookRotation( lookVector + target.position - transform.position, upLerp);

                // The heading is stored so the tumbling branch can keep trailing along it.
                lastDirection = Vector3.Normalize(target.position - transform.position);
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, target.position - lastDirection * cameraDistance, Time.deltaTime * 5.0f);
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(target.position + lookVector - transform.position), Time.deltaTime * 10);
                

                // While tumbling, the camera is kept 0.2 units off any surface between it and the
                // target, so it does not end up inside geometry.
                if (Physics.Linecast(target.position, transform.position, out hit, mask))
                {
                    //Copied from above. Scooches the spectator camera up away from the ground when the car is on a ramp or another surface other than
                    //flat ground.
                    transform.position = hit.point + (hit.normal * 0.2f);
                }
            }


            // t runs from 2 when the car is upright to 20 when it is upside down, e.g. 11 on its
            // side. The further the car is flipped, the faster the camera's up catches up.
            float t = Mathf.Lerp(2.0f, 20.0f, (-Vector3.Dot(Vector3.up, target.up) + 1.0f) / 2.0f);

            upRotation = Quaternion.Slerp(upRotation, Quaternion.LookRotation(target.up), Time.deltaTime * t);
            // Rotating forward by a look rotation along target.up yields that up vector, smoothed.
            upLerp = upRotation * (Vector3.forward);
        }
	}
}
