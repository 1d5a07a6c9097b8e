// Stand-in for Unity's physics components (Rigidbody, Collider, BoxCollider, WheelCollider, Collision, ContactPoint).
// No simulation runs: components keep the values the scripts set, and a host or test delivers contacts with SendMessage.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 centerOfMass { get; set; }
    }

    public class Collider : Component
    {
        // The Rigidbody on this object or the nearest parent, as Unity attaches colliders to bodies.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider { }

    public class WheelCollider : Collider
    {
        public float steerAngle { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point) { this.point = point; }
        public Vector3 point { get; }
    }

    // What OnCollisionEnter/Stay/Exit receive: the other object and the contact points.
    public class Collision
    {
        public Collision(GameObject gameObject, params ContactPoint[] contacts)
        {
            this.gameObject = gameObject;
            this.contacts = contacts;
        }
        public GameObject gameObject { get; }
        public ContactPoint[] contacts { get; }
    }
}
