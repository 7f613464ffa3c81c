/*
 * Each frame moves this object horizontally to follow the CameraHolder singleton's x position
 * while keeping its own y and z.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class followCamera : MonoBehaviour
    {
        Transform target;
        private void Start()
        {
            target = CameraHolder.singleton.transform;
        }

        private void Update()
        {
            if (target == null)
                return;

            Vector3 pos = target.transform.position;
            pos.z = transform.position.z;
            pos.y = transform.position.y;
            transform.position = pos;
        }

    }
}
