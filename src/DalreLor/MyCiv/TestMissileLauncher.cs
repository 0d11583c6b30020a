/*
 * Fires the rigidbody on a ballistic arc at targetTransform. Each Space press either launches,
 * when a target is ready, or moves the target to a random new spot, so presses alternate between
 * firing and retargeting. While the body is out of contact, Update turns it to face its velocity.
 */
using UnityEngine;

namespace DalreLor.MyCiv
{
    public class TestMissileLauncher : MonoBehaviour
    {
        public Transform targetTransform;
        /// <summary>
        /// This starts true, so the first Space press fires at wherever the target already is.
        /// </summary>
        private bool targetReady = true;

        [Range(1f, 6f)]
        public float targetRange;

        [Range(20f, 70f)]
        public float angle;

        private bool _rotate;

        public Rigidbody rigidBody;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (targetReady)
                {
                    Launch();
                }
                else
                {
                    AcquireTarget();
                }
            }
            var velocity = rigidBody.velocity;
            // _rotate is false while the body touches something and true after it leaves contact,
            // so the body only turns while in flight.
            if (_rotate) transform.rotation = Quaternion.LookRotation(velocity);
        }

        void Launch1()
        {
            Vector3 targetPosition = targetTransform.position;
            transform.LookAt(targetPosition);
        }

        void Launch()
        {
            Vector3 myPosition = transform.position;
            Vector3 targetPosition = targetTransform.position;
            float distance = Vector3.Distance(myPosition, targetPosition);
            transform.LookAt(targetPosition);

            // Inverts the flat-ground range formula R = v² sin(2θ) / g. With distance 4, gravity
            // 9.81 and 45°, v = √39.24 ≈ 6.26, split into 4.43 up and 4.43 forward. It assumes
            // launch and landing at the same height with no drag. The 20–70° angle range keeps
            // sin(2θ) at about 0.64 or higher, away from zero.
            float initialVelocity = Mathf.Sqrt((distance * -Physics.gravity.y) / Mathf.Sin(2f * Mathf.Deg2Rad * angle));
            float vertVelocity = initialVelocity * Mathf.Sin(Mathf.Deg2Rad * angle);
            float horVelocity = initialVelocity * Mathf.Cos(Mathf.Deg2Rad * angle);
            Vector3 local = new Vector3(0f, vertVelocity, horVelocity);
            // The velocity is built in the launcher's frame after LookAt, so local z points at the
            // target, and is then converted to world space.
            Vector3 world = transform.TransformVector(local);
            rigidBody.velocity = world;
            targetReady = false;
        }

        void AcquireTarget()
        {
            Vector3[] targets = new[]
            {
            new Vector3( 0f, 0f, 0f),
            new Vector3( 1f, 0f, 0f),
            new Vector3(-1f, 0f, 0f),
            new Vector3( 0f, 0f, 1f),
            new Vector3( 0f, 0f,-1f),
            new Vector3( 1f, 0f, 1f),
            new Vector3( 1f, 0f,-1f),
            new Vector3(-1f, 0f, 1f),
            new Vector3(-1f, 0f,-1f)
        };
            // The nine offsets are the origin and its eight neighbours on the XZ plane. Scaling
            // leaves the origin at zero and puts the diagonal targets targetRange·√2 away. Integer
            // Random.Range excludes the upper bound, so any index from 0 to 8 can be picked. The
            // result is a world position, not one relative to the launcher.
            for (int a = 0; a < targets.Length; a++)
            {
                targets[a] *= targetRange;
            }
            int selected = Random.Range(0, targets.Length);
            targetTransform.position = targets[selected];
            targetReady = true;
        }
        void OnCollisionEnter( Collision other )

        {

            _rotate = false;

        }
        void OnCollisionExit( Collision other )
        {

            _rotate = true;

        }
    }
}
