/*
 * Runs a three-phase vehicle special. Reset hides the owner's body and shadow, drops the owner
 * from camera tracking and parks it 15 units to one side. The vehicle sprite then travels from
 * sp[i] to tp[i] for steps 0, 1 and 2 at t_speeds[i]. Steps 0 and 2 follow a sine arc, while step
 * 1 is a flat run with slow motion on, during which a landed hit keeps pushing the owner's target.
 * After step 2 the owner returns to where it stood, camera tracking resumes and the return
 * animation plays. Init must run first, and sp, tp and t_speeds need at least three entries.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Train : MonoBehaviour
    {
        public bool move;
        public Transform sprite;
        public Vector3[] sp;
        public Vector3[] tp;

        public Animator anim;
        public Shadow shadow;

        public float[] t_speeds;

        float t;
        float t2;

        int steps;

        float delta;

        public bool reset;

        public GameObject dm1;

        public HitBox hbx;

        StateManager owner;

        public SpriteRenderer spriteHolder;

        bool isHit;

        Vector3 plPos;

        public void Init(StateManager st)
        {
            owner = st;
            hbx.Init(st);
        }

        /// <summary>
        /// Flags the hit for the push in step 1 and shakes the camera.
        /// </summary>
        void OnHit()
        {
            isHit = true;
            ShakeCamera.singleton.Shake();
        }

        public void Reset(Vector3 p)
        {
            spriteHolder.color = owner.defaultColor;
            steps = 0;
            p.y = 0;
            transform.position = p;
            owner.anim.gameObject.SetActive(false);
            owner.shadow.gameObject.SetActive(false);

            // Clearing this player's camera target keeps the camera from following the owner while
            // it is parked away.
            CameraHolder ch = CameraHolder.singleton;
            if (owner.isPlayer1)
            {
                ch.target1 = null;
            }
            else
            {
                ch.target2 = null;
            }

            // The owner's position is saved here and restored when the move finishes.
            plPos = owner.transform.position;
            // Looking left parks the owner at (15, 0, 0), otherwise at (-15, 0, 0), whatever its
            // previous y and z.
            Vector3 pos = owner.lookingLeft ? Vector3.right * 15 : -Vector3.right * 15;
            owner.transform.position = pos;

            t = 0;
            t2 = 0;
            Vector3 s = Vector3.one;
            if (owner.lookingLeft)
                s.x = -1;
            transform.localScale = s;
            dm1.SetActive(true);
            gameObject.SetActive(true);
            anim.Play("start");
            shadow.anim.Play("start");
            hbx.onHit = OnHit;
            hbx.addPush = false;
            isHit = false;
            hbx.canDoDamage = true;
            move = true;
        }

        void Update()
        {
            // Setting reset, for example from the Inspector, replays the move at the fixed point
            // (0, 1, 0).
            if (reset)
            {
                reset = false;
                Reset(new Vector3(0, 1, 0));
            }

            if (!move)
                return;
            delta = Time.deltaTime;
            t += delta * t_speeds[steps];

            if (steps != 1)
            {
                // sin(πt) rises from 0 to 1 at t = 0.5 and falls back to 0 at t = 1, so t = 0.25
                // gives about 0.71; it becomes the sprite's local y below.
                t2 = Mathf.Sin(Mathf.PI * t);
            }
            else
            {
                if (isHit)
                {
                    // After a hit, every frame of the flat run sets the target's damageVelocity to
                    // 3 units in the owner's facing direction, so the target is carried along
                    // rather than pushed once.
                    Vector2 v = owner.lookingLeft ? Vector2.left : Vector2.right;

                    v *= 3;
                    owner.target.GetComponent<StateManager>().damageVelocity = v;
                }
            }

            if (t > 1)
            {
                // t is reset before the position code below runs, so a new phase starts at its own
                // sp entry on the same frame.
                if (steps < 2)
                {
                    steps++;
                    t = 0;
                    // The flat run turns on slow motion and re-arms the hit box; step 2 turns slow
                    // motion back off.
                    if (steps == 1)
                    {
                        anim.Play("train");
                        shadow.anim.Play("train");
                        GameManager.singleton.EnableSlowMotion();
                        hbx.canDoDamage = true;
                    }
                    if (steps == 2)
                    {
                        GameManager.singleton.DisableSlowMotion();
                        anim.Play("start");
                        shadow.anim.Play("start");
                    }
                }
                else
                {
                    // The owner is restored to its saved spot, shown again with its return
                    // animation, and handed back to the camera.
                    owner.transform.position = plPos;
                    owner.anim.gameObject.SetActive(true);
                    owner.shadow.gameObject.SetActive(true);
                    owner.anim.enabled = true;
                    owner.anim.Play("Schultz_Special_return");
                    owner.shadow.anim.Play("Schultz_Special_return");
                    move = false;
                    gameObject.SetActive(false);
                    CameraHolder ch = CameraHolder.singleton;
                    if (owner.isPlayer1)
                    {
                        ch.target1 = owner.transform;
                    }
                    else
                    {
                        ch.target2 = owner.transform;
                    }
                }
            }
            if (steps == 1)
            {
                Vector3 pos = Vector3.Lerp(sp[steps], tp[steps], t);
                sprite.localPosition = pos;
            }
            else
            {
                // In the arcing phases the sine hop replaces y, so the y values in sp and tp are
                // ignored there.
                Vector3 pos = Vector3.Lerp(sp[steps], tp[steps], t);
                pos.y = t2;
                sprite.localPosition = pos;
            }
        }
    }
}
