// Stand-in for the engine's physics (UnityEngine). Plain: the components hold values. What a
// physics engine would compute (wheel rpm, which wheels touch the ground, the body's velocity and
// spin) is set by the host; a non-kinematic Rigidbody moves its transform by its velocity and
// angular velocity each fixed step; Raycast and Linecast find nothing; collisions are sent by the host.
namespace UnityEngine
{
    public enum ForceMode
    {
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>Radians a second.</summary>
        public Vector3 angularVelocity;
        public bool isKinematic;
        public Vector3 centerOfMass;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            velocity += force;
        }

        internal void Step(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            transform.position += velocity * dt;
            float radians = angularVelocity.magnitude * dt;
            if (radians > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(radians * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
        }
    }

    public class Collider : Behaviour
    {
    }

    /// <summary>What a collision message carries: the other object.</summary>
    public class Collision
    {
        public GameObject gameObject;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip;
        public float extremumValue;
        public float asymptoteSlip;
        public float stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, stiffness = 1f };
        /// <summary>Set by the host.</summary>
        public float rpm;
        /// <summary>Set by the host.</summary>
        public bool isGrounded;

        /// <summary>While grounded: the contact below the wheel, and as sideways slip the body's
        /// velocity across the wheel.</summary>
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (isGrounded)
            {
                hit.point = transform.position - transform.up * radius;
                Rigidbody body = transform.root.gameObject.rigidbody;
                hit.sidewaysSlip = body == null ? 0f : Vector3.Dot(body.velocity, transform.right);
            }
            return isGrounded;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Transform transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
