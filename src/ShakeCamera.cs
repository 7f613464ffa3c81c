/*
 * Jitters the camera's local position around the spot it had at Start. Shake restarts a timer.
 * While shaking, each Tick adds smooth noise scaled by positionShakeRange, clamps x to the given
 * bounds and y to at least 0.87, and stops after maxTime seconds. Otherwise Tick eases the camera
 * back to rest. There is no Update here, so another component must call Tick every frame.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{

    public float positionShakeSpeed = 0.1f;
    public Vector3 positionShakeRange = new Vector3(0.1f, 0.1f, 0.1f);

    Vector3 position;
    public bool shaking;

    public float maxTime = 1;
    float timer;

    public static ShakeCamera singleton;

    // Use this for initialization
    void Start()
    {
        // The rest position is captured once, so later changes to the local position are pulled
        // back to it.
        position = transform.localPosition;
    }

    public void Tick(float xmin, float xmax)
    {
        if (shaking)
        {
            // Speed is forced to 5 on every shaking Tick, which overrides the Inspector value and
            // means the check below always passes.
            positionShakeSpeed = 5f;

            Vector3 target = position;

            if (positionShakeSpeed > 0)
            {
                target = position + Vector3.Scale(SmoothRandom.GetVector3(positionShakeSpeed), positionShakeRange);
            }

            target.x = Mathf.Clamp(target.x, xmin, xmax);
            if (target.y < 0.87f)
            {
                target.y = 0.87f;
            }
            transform.localPosition = target;

            timer += Time.deltaTime;
            if(timer > maxTime)
            {
                shaking = false;
            }
        }
        else
        {
            positionShakeSpeed = 0;
            // Lerp by deltaTime × 5 closes about 8% of the remaining gap per frame at 60 fps, so
            // the return is gradual.
            transform.localPosition = Vector3.Lerp(transform.localPosition, position, Time.deltaTime * 5);
        }
    }

    public void Shake()
    {
        timer = 0;
        shaking = true;
    }

    void Awake()
    {
        singleton = this;
    }
}
