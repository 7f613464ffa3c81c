/*
 * Plays a leaping special move built from three parts, top, middle and bottom. Each part lerps
 * from a start to a target position at its own speed, so the parts trail one another, and a leap
 * ends only when all three have arrived. Reset hides the owner's body and shadow and starts the
 * first leap. A second leap, with swapped sprites and damage objects, follows only if a hit landed
 * during the first. When the move ends, Update restores the owner, turns off slow motion, plays
 * the return animation and deactivates this object. Init must run before Reset because Reset reads
 * owner.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Grasshoper : MonoBehaviour
    {
        public bool move;
        public Transform top;
        public Transform middle;
        public Transform bottom;

        public SpriteRenderer[] rens;
        public Sprite[] ph1;
        public Sprite[] ph2;
        #region Design Variables

        public Vector3 sp1;
        public Vector3 tp1;

        public Vector3 sp2;
        public Vector3 tp2;

        public Vector3 sp3;
        public Vector3 tp3;

        public float t_speed = 2;
        public float m_speed = 1.8f;
        public float b_speed = 1.5f;

        #endregion

        Vector3 startPosition;
        Vector3 targetPosition;

        public int steps;
        float t1;
        float t2;
        float t3;

        float delta;

        public bool interupt;
        public bool reset;

        public GameObject dm1;
        public GameObject dm2;

        public SpriteRenderer sprite;
        public HitBox[] hbx;

        StateManager owner;

        /// <summary>
        /// Binds every hit box to the owner and routes its hits to OnHit.
        /// </summary>
        public void Init(StateManager st)
        {
            owner = st;
            for (int i = 0; i < hbx.Length; i++)
            {
                hbx[i].Init(owner);
                hbx[i].onHit = OnHit;
            }
        }

        /// <summary>
        /// A landed hit clears interupt, which is the only thing that lets the first leap chain
        /// into a second. The sound is chosen by progress: the first hit sound while steps is 0,
        /// the second after that.
        /// </summary>
        void OnHit()
        {
            interupt = false;
            string s = "lind_special2_hit1";
            if(steps > 0)
            {
                s = "lind_special2_hit2";
            }

            AudioManager.singleton.PlayFX(s, owner.isPlayer1);
        }

        public void Reset(Vector3 p)
        {
            // The whole effect is raised 0.5 above the given point.
            p.y += 0.5f;
            transform.position = p;
            steps = 0;
            // The owner's own animator and shadow are hidden for the duration, and the move's
            // sprite takes the owner's tint; the end branch in Update turns them back on.
            owner.anim.gameObject.SetActive(false);
            owner.shadow.gameObject.SetActive(false);
            sprite.color = owner.defaultColor;

            for (int i = 0; i < rens.Length; i++)
            {
                rens[i].sprite = ph1[i];
            }

            for (int i = 0; i < hbx.Length; i++)
            {
                hbx[i].onHit = OnHit;
                hbx[i].canDoDamage = true;
            }

            Vector3 s = Vector3.one;
            if (owner.lookingLeft)
                s.x = -1;
            transform.localScale = s;

            // interupt starts true, so without a hit the move stops after one leap.
            interupt = true;
            dm1.SetActive(true);
            dm2.SetActive(false);

            startPosition = sp1;
            top.localPosition = startPosition;
            bottom.localPosition = startPosition;
            middle.localPosition = startPosition;
            targetPosition = tp1;

            t1 = 0;
            t2 = 0;
            t3 = 0;
            move = true;
            gameObject.SetActive(true);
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
            // Each part finishes at its own time. With the defaults 2, 1.8 and 1.5, the top
            // arrives after 0.5 s, the middle after about 0.56 s and the bottom after about 0.67
            // s, and the leap completes at the slowest.
            t1 += delta*t_speed;
            t2 += delta*m_speed;
            t3 += delta*b_speed;

            bool d1 = false;
            bool d2 = false;
            bool d3 = false;

            // Each timer is clamped at 1 and flagged, so parts that have arrived stay put while
            // the others catch up.
            if (t1 > 1)
            {
                d1 = true;
                t1 = 1;
            }
            if (t2 > 1)
            {
                d2 = true;
                t2 = 1;
            }
            if (t3 > 1)
            {
                d3 = true;
                t3 = 1;
            }

            Vector3 pos = Vector3.Lerp(startPosition, targetPosition, t1);
            top.localPosition = pos;
            Vector3 pos2 = Vector3.Lerp(startPosition, targetPosition, t2);
            middle.localPosition = pos2;
            Vector3 pos3 = Vector3.Lerp(startPosition, targetPosition, t3);
            bottom.localPosition = pos3;

            if (d1 && d2 && d3)
            {
                // The chain branch runs only when steps is 0 and a hit has landed; every other
                // case goes to the end branch.
                if (steps < 1 && !interupt)
                {
                    steps++;
                    t1 = 0;
                    t2 = 0;
                    t3 = 0;
                    d1 = false;
                    d2 = false;
                    d3 = false;

                    if (steps == 1)
                    {
                        for (int i = 0; i < rens.Length; i++)
                        {
                            rens[i].sprite = ph2[i];
                        }
                        dm1.SetActive(false);
                        dm2.SetActive(true);

                        // Every hit box is re-armed at the start of the second leap, whatever
                        // happened in the first.
                        for (int i = 0; i < hbx.Length; i++)
                        {
                            hbx[i].canDoDamage = true;
                        }

                        startPosition = sp2;
                        targetPosition = tp2;
                    }
                    if (steps == 2)
                    {
                        for (int i = 0; i < rens.Length; i++)
                        {
                            rens[i].sprite = ph1[i];
                        }
                        dm1.SetActive(true);
                        dm2.SetActive(false);
                        startPosition = sp3;
                        targetPosition = tp3;
                    }
                }
                else
                {
                    // Ending the move turns off slow motion, shows the owner and its shadow again
                    // with their animators enabled, and plays the return animation on both, then
                    // stops and hides this effect.
                    GameManager.singleton.DisableSlowMotion();
                    owner.anim.gameObject.SetActive(true);
                    owner.shadow.gameObject.SetActive(true);
                    owner.anim.enabled = true;
                    owner.shadow.anim.enabled = true;
                    owner.anim.Play("Lidner_special_return");
                    owner.shadow.anim.Play("Lidner_special_return");
                    move = false;
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
