// Replacement for DontGoThroughThings, the vehicle's anti-tunnelling component: each fixed step a
// line from the body's last position to its new one sets it back if it passed through something.
using UnityEngine;

public class DontGoThroughThings : MonoBehaviour
{
    public LayerMask layerMask = -1;

    private Vector3 previousPosition;

    void Start()
    {
        previousPosition = rigidbody.position;
    }

    void FixedUpdate()
    {
        RaycastHit hit;
        if (Physics.Linecast(previousPosition, rigidbody.position, out hit, layerMask))
        {
            rigidbody.position = previousPosition;
        }
        previousPosition = rigidbody.position;
    }
}
