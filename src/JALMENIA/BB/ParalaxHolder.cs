/*
 * Moves a background layer horizontally against the camera while keeping its own y and z. Each
 * frame x becomes minus the camera's x divided by offset, so with offset 2 and the camera at x = 4
 * the layer sits at x = -2.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class ParalaxHolder : MonoBehaviour
    {
        CameraHolder camTrans;
        public float offset = 1;

        void Start()
        {
            camTrans = CameraHolder.singleton;
        }

        void Update()
        {
            Vector3 pos = camTrans.transform.position;
            // A zero offset is replaced by 0.1 to avoid dividing by zero, which makes the layer
            // move ten times as far as the camera.
            if (offset == 0)
                offset = 0.1f;

            pos.x = -pos.x / offset;

            pos.y = transform.position.y;
            pos.z = transform.position.z;

            transform.position = pos;
        }
    }
}
