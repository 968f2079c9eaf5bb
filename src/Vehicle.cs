using UnityEngine;

/// <summary>
/// Camera mounts and targets of the vehicle, and whether its body touches something.
/// </summary>
public class Vehicle : MonoBehaviour
{
    public Transform cameraTransform1;
    public Transform cameraTransform2;
    public Transform cameraTransform3;
    public Transform cameraTarget;
    public Transform cameraTargetReverse;

    public bool chassisCollision;

    void OnCollisionEnter()
    {
        chassisCollision = true;
    }

    void OnCollisionStay()
    {
        chassisCollision = true;
    }

    void OnCollisionExit()
    {
        chassisCollision = false;
    }
}
