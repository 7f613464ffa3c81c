/*
 * Eases this object toward the midpoint of the two targets each physics step, clamped to a
 * horizontal range and a narrow vertical band, and every frame lets the ShakeCamera singleton tick
 * with the same horizontal limits. Nothing moves until both targets are set.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class CameraHolder : MonoBehaviour
    {

        public Transform target1;
        public Transform target2;
        public float moveSpeed = 9;
        public float min = -4;
        public float max = 4;

        ShakeCamera shake;
        public Transform camTrans;

        public static CameraHolder singleton;

        void Start()
        {
            shake = ShakeCamera.singleton;
        }

        void FixedUpdate()
        {
            if (target1 == null)
            {
                return;
            }

            if (target2 == null)
            {
                return;
            }

            Vector3 dir = target2.position - target1.position;
            dir.Normalize();
            float dis = Vector3.Distance(target1.position, target2.position);

            // Midpoint is half the distance along the direction from target1, e.g. targets at x =
            // -2 and x = 4 give x = 1.
            Vector3 desiredPos = dir * (dis / 2);
            desiredPos += target1.position;

            // Covers a fixed share of the remaining gap per physics step, e.g. 0.02 s × 9 = 18%.
            Vector3 origin = Vector3.Lerp(transform.position, desiredPos, Time.deltaTime * moveSpeed);
            origin.x = Mathf.Clamp(origin.x, min, max);
            if (origin.y < 0)
            {
                origin.y = 0;
            }

            if (origin.y > 0.123f)
            {
                origin.y = .123f;
            }
            transform.position = origin;

        }

        void Update()
        {
            if (shake == null)
            {
                shake = ShakeCamera.singleton;
            }

            // Re-reads the singleton in case it was still unset when Start ran.
            shake.Tick(min, max);
        }

        void Awake()
        {
            singleton = this;
        }
    }
	
}
