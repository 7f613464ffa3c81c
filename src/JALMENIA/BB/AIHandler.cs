/*
 * Drives a fighter like a player would: each physics step it sets virtual button flags and copies
 * them into the StateManager before calling its Tick. Every aiCycle seconds, or sooner when
 * something interrupts, it clears the buttons and asks AIManager for a behaviour whose index picks
 * the action run each step; chance-based close attacks and jumps to meet an airborne target
 * override that pick. Nothing runs until EnableController clears loading and sets gameStarted, nor
 * during a freeze frame.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class AIHandler : MonoBehaviour
    {

        /// <summary>
        /// Virtual buttons; they stay set across steps until CloseEverything clears them, and
        /// UpdateStates copies them to states.
        /// </summary>
        public bool up;
        public bool down;
        public bool left;
        public bool right;
        public bool inp1;
        public bool inp2;
        public bool inp3;

        public StateManager states;
        public bool loading;
        public bool gameStarted;

        private delegate void CurrentAI();
        private bool interuptCycle;
        private float timer;
        private CurrentAI current;
        private AIBehavior curBehavior;
        private bool matchHeight;
        private float mHeightTimer;
        /// <summary>
        /// While true the cycle timer is paused until the fighter can move again.
        /// </summary>
        private bool waitForAnimation;
        public float aiCycle = 1;
        public float distanceFromTarget;
        public float timeSincelastAttack;

        private float delta;

        void FixedUpdate()
        {
            delta = Time.deltaTime;
            if (loading)
            {
                return;
            }

            if (!gameStarted)
            {
                return;
            }

            if (states.isFreezeFrame)
            {
                return;
            }

            distanceFromTarget = Vector3.Distance(transform.position, states.target.position);
            timeSincelastAttack += delta;

            if (timeSincelastAttack > 10)
            {
                timeSincelastAttack = 10;
            }

            if (!waitForAnimation)
            {
                timer += delta;
            }
            else
            {
                // Ends the wait once states allow movement; timeSincelastAttack is at least one
                // step here (e.g. 0.02 s, above 0.01) because it was incremented above even if
                // Attack1 reset it, and the forced interrupt picks a new behaviour at once.
                if (states.canMove)
                {
                    if (timeSincelastAttack > .01f)
                    {
                        waitForAnimation = false;
                        interuptCycle = true;
                    }
                }
            }

            if (timer > aiCycle || interuptCycle)
            {
                CloseEverything();
                timer = 0;
                interuptCycle = false;
                int index = 0;
                curBehavior = AIManager.singleton.GetBehavior(this, ref index);
                // GetBehavior fills index, which is mapped to an action; the behaviour's GetLife
                // sets how long it runs.
                waitForAnimation = curBehavior.waitForAnim;
                IndexToDelegate(index);

                aiCycle = curBehavior.GetLife();
            }

            if (!waitForAnimation)
            {
                // Within 0.8 units and over 0.5 s after the last attack, a roll below 80 (80 of
                // 101 values) switches to Attack1 and waits for its animation.
                if (distanceFromTarget < .8f)
                {
                    if (timeSincelastAttack > .5f)
                    {
                        int r = GetRan();
                        if (r < 80)
                        {
                            current = Attack1;
                            timer = 0;
                            waitForAnimation = true;
                        }
                    }
                }
            }

            // Jumping to meet the target has a 1 s cooldown: when ready, with the target airborne
            // and this fighter standing uncrouched, a 70-of-101 roll jumps, and either way the
            // cooldown restarts.
            if (!matchHeight)
            {
                mHeightTimer -= Time.deltaTime;
                if (mHeightTimer < 0)
                {
                    matchHeight = true;
                }
            }
            else
            {
                if (!states.targetStates.onGround)
                {
                    if (states.onGround)
                    {

                        if (!states.crouching)
                        {
                            int r = GetRan();
                            if (r < 70)
                            {
                                CloseEverything();
                                current = Jump;
                            }

                            matchHeight = false;
                            mHeightTimer = 1;
                        }
                    }
                }
            }

            if (current != null)
            {
                // The action runs every step, so Attack1 rerolls and holds timeSincelastAttack at
                // zero while it is current.
                current();
            }

            // Inputs are pushed before states.Tick so the tick sees this step's buttons.
            UpdateStates();
            states.Tick();
        }

        void IndexToDelegate(int index)
        {
            switch (index)
            {
                case 0:
                    current = CloseGap;
                    break;
                case 1:
                    current = RaiseGap;
                    break;
                case 2:
                    current = null;
                    break;
                case 3:
                    current = Jump;
                    break;
                case 4:
                    current = Attack1;
                    break;
                case 5:
                    current = Crouch;
                    break;
                // Unknown indices leave the previous action in place.
                default:
                    break;
            }
        }

        void CloseEverything()
        {
            left = false;
            right = false;
            up = false;
            down = false;
            inp1 = false;
            inp2 = false;
            inp3 = false;
        }

        /// <summary>
        /// Presses toward the side the fighter looks at, and inside 1 unit forces a new behaviour
        /// on the next step.
        /// </summary>
        void CloseGap()
        {
            if (states.lookingLeft)
            {
                left = true;
            }
            else
            {
                right = true;
            }

            if (distanceFromTarget < 1)
            {
                interuptCycle = true;
            }
        }

        /// <summary>
        /// Presses away from the side the fighter looks at.
        /// </summary>
        void RaiseGap()
        {
            if (states.lookingLeft)
            {
                right = true;
            }
            else
            {
                left = true;
            }
        }

        void Jump()
        {
            up = true;
        }

        void Crouch()
        {
            down = true;
        }

        /// <summary>
        /// Above 87 power a 35-of-101 roll presses only inp3; otherwise a roll below 50 (50 of 101
        /// values) presses inp1 and the rest inp2.
        /// </summary>
        void Attack1()
        {
            timeSincelastAttack = 0;

            if (states.power > 87)
            {
                int r = GetRan();
                if (r < 35)
                {
                    CloseEverything();
                    inp1 = false;
                    inp2 = false;
                    inp3 = true;
                    return;
                }
            }

            // Each step's roll replaces the last one's, so one attack button is held at a time.
            inp1 = false;
            inp2 = false;
            inp3 = false;
            int r2 = GetRan();
            if (r2 < 50)
            {
                inp1 = true;
            }
            else
            {
                inp2 = true;
            }

        }

        void UpdateStates()
        {
            // Jump is held only while states report the fighter on the ground.
            if (!states.onGround)
            {
                up = false;
            }

            states.jump = up;
            states.crouch = down;
            states.moveRight = right;
            states.moveLeft = left;
            states.inp1 = inp1;
            states.inp2 = inp2;
            states.inp3 = inp3;
        }

        public void EnableController()
        {
            loading = false;
            gameStarted = true;
        }

        /// <summary>
        /// Integer Random.Range excludes the max, so results run 0 to 100 inclusive.
        /// </summary>
        int GetRan()
        {
            return Random.Range(0, 101);
        }
    }
	
}
