/*
 * Holds one fighter's state: inputs, stats, health, power and timers. Each Tick turns that state
 * into animator plays, collider switches and a Rigidbody2D velocity. Init has to run first,
 * because it wires the animator controller, the rigidbody, the AnimatorHook, every child HitBox,
 * the character's init delegate from CharacterManager and a hit-effect instance. Within a Tick the
 * order is fixed: timers, the health gate, the red, invulnerability and freeze timers, facing,
 * ground detection and landing, and then, only when the fighter may act, jump, movement, crouch,
 * attacks and animation, before one-shot velocities are added and written to the rigidbody.
 * DoDamage and DoSelfDamage apply incoming hits between ticks, and LateUpdate clamps the final
 * position into the arena.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALMENIA.BB
{
    public class StateManager : MonoBehaviour
    {
        /// <summary>
        /// Init resets health to 100. DoDamage subtracts the hit value, or 2 when the hit is
        /// blocked, and Tick stops handling input and movement once health is below 1.
        /// </summary>
        [Header("Game Stats")]
        public int health;
        /// <summary>
        /// Passed to CharacterManager.AssignDelegate in Init to choose which InitDelegate, if any,
        /// runs for this fighter.
        /// </summary>
        public int initDelegateId;
        /// <summary>
        /// Builds up only when hits are received, by 15.9 unblocked or 11.13 blocked. HandleAttacks
        /// spends it on specials and resets it to 0.
        /// </summary>
        public float power;
        public bool isPlayer1;
        public bool isAI;
        /// <summary>
        /// DoDamage overwrites this with the attacker's i_frames. _iframes counts up while
        /// isInvisible is set and ends the window once it passes this value.
        /// </summary>
        public float iFrames;
        float _iframes;
        /// <summary>
        /// Set while a special attack plays. It makes OnGround report false (unless
        /// enableAnimatorOnLand is set), keeps downCollider active and suppresses the landing
        /// reaction. It is cleared the next time Tick lets the fighter act.
        /// </summary>
        public bool noDamage;
        public Character character;

        [Header("Inputs")]
        public bool moveRight;
        public bool moveLeft;
        public bool jump;
        public bool crouch;
        public bool inp1;
        public bool inp2;
        public bool inp3;
        bool holdingJump;
        /// <summary>
        /// These character flags pick speeds, jump forces, landing animations, sorting order, KO
        /// behaviour and whether specials exist at all (Grune has none).
        /// </summary>
        public bool isGrune;
        public bool isWagen;
        public bool isMerkel;
        public bool isLidner;
        public bool isGauland;
        public bool isSchulz;



        [Header("States")]
        public bool canMove;
        public bool crouching;
        public bool isCrouching;
        /// <summary>
        /// HandleJump sets skipGround so that OnGround reports false for half a second. Without
        /// this, the raycast would still hit the floor on the frames right after take-off and
        /// cancel the jump.
        /// </summary>
        public bool skipGround;
        float skipTimer;
        public bool jumping;
        public bool prevGround;
        public bool lookingLeft;
        /// <summary>
        /// While set, DoDamage ignores hits and Tick skips input handling.
        /// </summary>
        public bool isInvisible;
        /// <summary>
        /// Hitstop: while set, Tick keeps both animators disabled until freezeFrameTimer has
        /// passed.
        /// </summary>
        public bool isFreezeFrame;
        float freezeTimer;
        public bool attacking;
        public Color defaultColor;
        public CharactersMoveset moveset;

        [Header("Required References")]
        public AnimatorOverrideController animController;
        public Animator anim;
        public SpriteRenderer spriteHolder;
        [HideInInspector]
        public Rigidbody2D rigid;
        [HideInInspector]
        public Transform mTransform;
        [HideInInspector]
        public AnimatorHook a_hook;
        /// <summary>
        /// Despite its name, this is used as the raycast include-mask. It selects every layer
        /// except 8, 9 and 10.
        /// </summary>
        [HideInInspector]
        public LayerMask ignoreLayers;
        [HideInInspector]
        public float delta;
        public HitBox[] hitBoxes;
        public GameObject downCollider;
        public GameObject upCollider;
        public Transform target;
        public StateManager targetStates;

        /// <summary>
        /// healthSlider shows health immediately, while redSlider eases toward it in Update to show
        /// recent damage as a trailing bar.
        /// </summary>
        public Slider healthSlider;
        public Slider redSlider;
        /// <summary>
        /// Copied from GameManager in Init. The stronger special requires power to be at least this
        /// value.
        /// </summary>
        float maxPower;
        float redFrame;
        bool isRed;
        public bool specialIsGrounded;

        [Header("Stats")]
        public float s_speed = 2;
        public float c_speed = 1;
        public float a_speed = 2;
        public float j_force = 2;
        public float grune_j_force = 3.5f;
        /// <summary>
        /// Length of the downward ground ray. The ray starts 0.04 above the pivot, so with 0.2 it
        /// reaches 0.16 below the pivot.
        /// </summary>
        public float ground_distance = .2f;
        public float ground_check_delay = .3f;
        public float freezeFrameTimer = .1f;
        public float redframeTime = .1f;

        public bool onGround = true;

        /// <summary>
        /// Init overwrites both bounds with -2.3 and 2.3, so inspector values for them have no
        /// effect after Init.
        /// </summary>
        public float minX = -2;
        public float maxX = 2;

        public float gruneSpeed = 2;
        public float schultzSpeed = 2;

        #region Prefabs, etc    

        public GameObject fxHitPrefab;
        [HideInInspector]
        public GameObject fxHit;
        [HideInInspector]
        public Animator fxHitAnim;
        public GameObject projectile;
        public GameObject projectile2;
        [HideInInspector]
        public FallingProjectile fallingProjectile;
        #endregion

        /// <summary>
        /// Run once from Init with this fighter, after its hitboxes and hook are initialised, to
        /// apply per-character setup.
        /// </summary>
        public delegate void InitDelegate(StateManager st);
        public InitDelegate initDelegate;
        /// <summary>
        /// One-frame additive velocity. Tick adds it to the computed velocity and then zeroes it,
        /// so each assignment affects one physics update.
        /// </summary>
        [HideInInspector]
        public Vector2 extraVelocity;
        public Shadow shadow;
        public bool noVelocity;
        /// <summary>
        /// When set, the next grounded Tick re-enables both animators, clears this flag and stops
        /// horizontal drift for that frame.
        /// </summary>
        public bool enableAnimatorOnLand;
        public bool inputIsDisabled;
        /// <summary>
        /// Only read for Schulz: when it is set, the next landing plays no land animation or sound
        /// and clears the flag.
        /// </summary>
        public bool walloper;
        public float shculz_jump;
        /// <summary>
        /// Knockback set by DoDamage or OverTimeForce. Tick adds it after noVelocity has zeroed x,
        /// so a push still moves a fighter that is otherwise held in place.
        /// </summary>
        public Vector2 damageVelocity;
        /// <summary>
        /// Prevents a second OverTimeForce coroutine from starting while one is already running.
        /// OverTimeForce clears it when it ends.
        /// </summary>
        bool isAdding;
        /// <summary>
        /// Animator parameter names shared by Init, Tick, HandleAnimation and DoDamage.
        /// </summary>
        string a_hor = "horizontal";
        string a_canMove = "canMove";
        string a_attacking = "attacking";

        /// <summary>
        /// Must run before the first Tick, because Tick and DoDamage use anim, shadow, rigid and
        /// the hitboxes that are set up here. It also needs the GameManager and CharacterManager
        /// singletons to exist.
        /// </summary>
        public void Init()
        {
            anim.runtimeAnimatorController = animController;

            anim.SetBool(a_canMove, true);
            rigid = GetComponentInChildren<Rigidbody2D>();
            a_hook = GetComponentInChildren<AnimatorHook>();
            a_hook.Init(this);

            mTransform = this.transform;
            // Clears bits 8, 9 and 10 in an all-ones mask, so ground raycasts hit every layer
            // except those three.
            ignoreLayers = ~(1 << 8 | 1 << 9 | 1 << 10);
            HitBox[] hits = transform.GetComponentsInChildren<HitBox>();
            foreach (HitBox h in hits)
            {
                h.Init(this);
            }
            health = 100;
            maxPower = GameManager.singleton.maxPower;
            prevGround = true;
            // The delegate is passed by ref and may come back null, which is why it is invoked
            // only after a null check.
            CharacterManager.singleton.AssignDelegate(ref initDelegate, initDelegateId);

            if (initDelegate != null)
            {
                initDelegate.Invoke(this);
            }

            // Each fighter gets its own hit-effect instance, placed under GameManager's
            // destroyablesParent rather than under the fighter, together with its Animator.
            fxHit = Instantiate(fxHitPrefab);
            fxHit.transform.parent = GameManager.singleton.destroyablesParent.transform;
            fxHitAnim = fxHit.GetComponent<Animator>();

            minX = -2.3f;
            maxX = 2.3f;
        }

        /// <summary>
        /// Ends control of this fighter. It disables input, clears every input flag and stops the
        /// red, invulnerability and freeze timers, then restores both animators and the default
        /// sprite colour so the fighter is left in a neutral look.
        /// </summary>
        public void Close()
        {
            inputIsDisabled = true;
            jump = false;
            crouch = false;
            moveRight = false;
            moveLeft = false;
            inp1 = false;
            inp2 = false;
            inp3 = false;
            isFreezeFrame = false;

            anim.enabled = true;
            shadow.anim.enabled = true;

            isInvisible = false;
            isRed = false;
            redFrame = 0;
            _iframes = 0;
            freezeTimer = 0;
            spriteHolder.color = defaultColor;
        }

        /// <summary>
        /// Update calls Tick only while inputIsDisabled is true. At any other time Tick runs only
        /// if other code calls it.
        /// </summary>
        void Update()
        {

            if (inputIsDisabled)
            {
                Tick();
            }

            // If either slider is missing, the rest of Update is skipped, including its update of
            // delta.
            if (healthSlider == null)
                return;

            if (redSlider == null)
                return;

            delta = Time.deltaTime;
            healthSlider.value = health;

            if (!isInvisible)
            {
                // Eases the trailing bar about 5 times per second of the remaining gap. For
                // example, with the bar at 100, health at 80 and a delta of 0.016, t is 0.08 and
                // the bar moves to 98.4. It stays still while the fighter is invulnerable.
                redSlider.value = Mathf.Lerp(redSlider.value, health, delta * 5);
            }
        }

        /// <summary>
        /// Runs after Update each frame and writes back a clamped position. For example, x = 3
        /// becomes maxX (2.3 after Init), and y is never allowed below -0.022.
        /// </summary>
        private void LateUpdate()
        {
            //update position here.
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, minX, maxX);

            if (pos.y < -.022f)
                pos.y = -.022f;


            transform.position = pos;
        }

        /// <summary>
        /// Advances one frame of this fighter's state, combining input, ground and one-shot
        /// velocities into rigid.velocity at the end.
        /// </summary>
        public void Tick()
        {
            // These fallbacks let Tick run before Init. Note that rigid is searched only on this
            // GameObject here, whereas Init also searches its children.
            if (mTransform == null)
            {
                mTransform = this.transform;
            }

            if (rigid == null)
            {
                rigid = this.GetComponent<Rigidbody2D>();
            }

            delta = Time.deltaTime;

            HandleWalkTimer();


            // Mirroring is allowed by default and is read from the animator's canMirror bool only
            // when the animator is active, so a disabled animator does not block facing changes.
            bool canMirror = true;
            if(anim.isActiveAndEnabled)
                canMirror = anim.GetBool("canMirror");

            // Looks up and caches the opponent's StateManager the first time a target is present.
            if(!targetStates && target != null)
            {
                targetStates = target.GetComponent<StateManager>();
            }

            //handle Health
            if (health < 1)
            {
                // When health is below 1, these four characters have their horizontal velocity
                // zeroed.
                if (isSchulz||isGrune||isMerkel||isGauland)
                {
                    Vector3 vel = rigid.velocity;
                    vel.x = 0;
                    rigid.velocity = vel;

                   
                }
                // Returning here skips every timer, facing, ground, input and velocity step, so
                // from now on the rigidbody is moved only by physics and direct writes such as
                // KO_Player.
                return;
            }

            // Red tint lasts redframeTime seconds after a hit: with 0.1 at 60 fps it is about 6
            // frames before defaultColor is restored.
            if(isRed)
            {
                spriteHolder.color = Color.red;
                redFrame += delta;
                if(redFrame> redframeTime)
                {
                    isRed = false;
                    spriteHolder.color = defaultColor;
                }
            }
            // Invulnerability started by DoDamage ends once _iframes exceeds iFrames, and the
            // counter is reset for the next hit.
            if(isInvisible)
            {
                _iframes += delta;
                if(_iframes> iFrames)
                {
                    _iframes = 0;
                    isInvisible = false;
                }
            }

            // Hitstop. The animators are disabled on every frame until freezeFrameTimer (0.1 by
            // default) is exceeded, and then both are re-enabled and the timer is reset.
            if(isFreezeFrame)
            {
                freezeTimer += delta;
                
                if(freezeTimer> freezeFrameTimer)
                {
                    anim.enabled = true;
                    shadow.anim.enabled = true;

                    freezeTimer = 0;
                    isFreezeFrame = false;
                }
                else
                {
                    
                    anim.enabled = false;
                    shadow.anim.enabled = false;
                }
            }


            //handle looking direction
            if(target != null)
            {
                // The fighter faces left whenever it stands to the right of its target.
                lookingLeft = (mTransform.position.x > target.position.x);
            }
           
            // Facing is applied by setting localScale.x to exactly -1 or 1. Any other x scale
            // magnitude on this transform is overwritten whenever mirroring is allowed.
            Vector3 rot = transform.localScale;
            rot.x = (lookingLeft) ? -1 : 1;

            if(canMirror)
                transform.localScale = rot;

            //Handling ground
            onGround = OnGround();

            // While the animator is disabled (hitstop, paused pose), canMove and attacking keep
            // their previous values.
            if(anim.isActiveAndEnabled)
                canMove = anim.GetBool(a_canMove);

            if(anim.isActiveAndEnabled)
                attacking = anim.GetBool(a_attacking);    

            // During a special, noDamage makes OnGround return false. This lets a special force
            // the fighter to count as grounded instead.
            if (specialIsGrounded && noDamage)
            {
                onGround = true;
            }

            // Landing is detected as the rising edge of onGround and is not checked during
            // specials. The branches choose the landing animation and sound per character, and
            // every landing freezes horizontal movement and input for this frame.
            if (onGround && !prevGround && !noDamage)
            {
                if (!isGrune && !isSchulz)
                {
                    anim.Play("Jump Land");
                    shadow.anim.Play("Jump Land");
                   
                    PlayWalkFx();

                }
                else if(isSchulz)
                {
                    if(!walloper)
                    {
                        anim.Play("Jump Land");
                        shadow.anim.Play("Jump Land");
                        PlayWalkFx();
                    }
                    else
                    {
                        walloper = false;
                    }
                    
                }
                else
                {
                    anim.Play("grune_land");
                    shadow.anim.Play("grune_land");
                    
                    AudioManager.singleton.PlayLandFX("merkel_jump2", isPlayer1);
                }
                noVelocity = true;
                canMove = false;
            }

            // Must be updated after the landing check, or the rising edge would never be seen.
            prevGround = onGround;

            // Resumes animation that was paused in the air (see DummyHook and AnimatorHook calls)
            // on the first grounded frame.
            if(enableAnimatorOnLand && onGround)
            {
                anim.enabled = true;
                shadow.anim.enabled = true;
                enableAnimatorOnLand = false;
                noVelocity = true;
            }
            // Starts from the rigidbody's current velocity so that gravity's y component carries
            // over between frames.
            Vector2 v = rigid.velocity;

            //handle inputs   
            if (canMove && !attacking && !isInvisible )
            {
                // special were active
                if (noDamage)
                {
                    // Being able to act again means any special has finished, so its flags are
                    // cleared here.
                    noDamage = false;
                }

                // cleaning noVelocity
                if (noVelocity)
                {
                    noVelocity = false;
                }

                // The order matters: HandleJump adds upward velocity, Movement sets x, Crouching
                // can then zero x, and attacks are checked last using the updated onGround and
                // crouching.
                v = HandleJump(v);
                v = Movement(v);
                v = Crouching(v);
                bool at = HandleAttacks();
                // An attack has started: pending inputs are consumed so they don't fire again next
                // frame, and the attacker is drawn in front at order 4.
                if (at)
                {
                    jump = false;
                    crouch = false;
                    spriteHolder.sortingOrder = 4;
                    inp1 = false;


                    inp2 = false;
                    inp3 = false;
                    canMove = false;
                }
                else {

                    // When not attacking, the resting sort order is 3 for Grune, 1 for Wagen and 2
                    // for everyone else.
                    if(!isGrune)
                    {
                        if(!isWagen)
                            spriteHolder.sortingOrder = 2;
                        else
                            spriteHolder.sortingOrder = 1;
                    }
                    else
                    {
                        spriteHolder.sortingOrder = 3;
                    }
                }
               
                // Animation parameters are updated only when no attack started, so
                // HandleAnimation's jump, crouch or walk transitions can't override an attack
                // animation.
                if (at)
                {
                    canMove = false;
                }
                else
                {
                    HandleAnimation();
                }
            }
            else if (onGround)
            {
                // A grounded fighter that can't act stops sliding horizontally, while one in the
                // air keeps its momentum.
                v.x = 0;
            }

            // disabling colliders
            if(!onGround && !noDamage)
            {
                // The lower collider is turned off in the air, except during specials.
                downCollider.SetActive(false);
            }
            else
            {
                downCollider.SetActive(true);
            }

            // The upper collider is turned off while crouching.
            if (crouching)
                upCollider.SetActive(false);
            else
                upCollider.SetActive(true);

            #region Velocity    

            // Consumed exactly once. Because it is added before noVelocity, an extra x push is
            // cancelled on any frame where noVelocity is set, and only its y part survives.
            if (extraVelocity != Vector2.zero)
            {
                v += extraVelocity;
                extraVelocity = Vector2.zero;
            }


            // Holds the fighter in place horizontally for this frame, for example after a landing,
            // a jump start or a crouch change.
            if (noVelocity)
            {
                v.x = 0;
            }

            // Knockback is added last, so noVelocity does not cancel it, and it is then cleared.
            if (damageVelocity != Vector2.zero)
            {
                v += damageVelocity;
                damageVelocity = Vector2.zero;
            }

            // handle velocity
            rigid.velocity = v;

            #endregion
        }

        /// <summary>
        /// Plays the KO reaction only once health is at or below 0. It clears inputs and crouch
        /// state, forces the lower collider on and raises gravity to 3.
        /// </summary>
        public void KO_Player()
        {
            if (health > 0)
                return;

            crouch = false;
            jump = false;
            moveLeft = false;
            moveRight = false;
            crouching = false;
            isCrouching = false;
            inp1 = false;
            inp2 = false;
            inp3 = false;

            downCollider.SetActive(true);
            anim.Play("KO");
            shadow.anim.Play("KO");

            rigid.gravityScale = 3;
            if(!isMerkel&&!isGauland&&!isGrune&&!isSchulz)
            {
                // Every other character is launched away from the opponent: a fighter looking left
                // gets (1, 2), and one looking right gets (-1, 2).
                Vector2 push = (lookingLeft)? Vector2.right:Vector2.left;
                push *= 1;
                push.y = 2;
                rigid.velocity = push;

                damageVelocity = Vector3.zero;
                extraVelocity = Vector3.zero;
            }
            else
            {
                // Merkel, Gauland, Grune and Schulz drop straight down with no launch.
                damageVelocity = Vector3.zero;
                extraVelocity = Vector3.zero;
                rigid.velocity = Vector3.zero;
            }
            if(isGauland)
            {
                shadow.gameObject.SetActive(false);
            }
            // Draws the KO'd fighter behind the opponent. The KO sound comes from the Character
            // asset.
            spriteHolder.sortingOrder = 1;

            extraVelocity = Vector3.zero;

            AudioManager.singleton.PlayPlayerFx(character.ko_fx, isPlayer1);
        }

        /// <summary>
        /// Builds the horizontal velocity from input. If both directions are held, moveRight wins
        /// because it is checked second. With a direction held, x is set to ±1 and scaled: for
        /// example Schulz, grounded, not crouching and holding right gets 1 × schultzSpeed (2 by
        /// default) = 2, and in the air any character uses a_speed.
        /// </summary>
        Vector2 Movement(Vector2 curVel)
        {
            Vector2 v = curVel;
            if (moveLeft)
                v.x = -1;

            if (moveRight)
                v.x = 1;

            // Grounded with no direction held, the fighter stops instead of sliding.
            if (!moveLeft && !moveRight && onGround)
                v.x = 0;

            // In the air with no direction held, the kept x is not scaled again.
            if (!moveLeft && !moveRight && !onGround)
                return v;

            float speed =0;
            if(!isGrune)
            {
                if (!isSchulz)
                    speed = (onGround) ? (crouching) ? c_speed : s_speed : a_speed;
                else
                    speed = (onGround) ? (crouching) ? c_speed : schultzSpeed : a_speed;
            }
            else
                speed = (onGround) ? (crouching) ? c_speed : gruneSpeed : a_speed;

            v.x *= speed;

            return v;

        }

        /// <summary>
        /// Acts only when grounded and a jump is requested. It marks jumping for HandleAnimation,
        /// consumes the jump input and starts the skipGround window so the next OnGround calls
        /// don't cancel the take-off. Then it adds the character's upward force: for example with
        /// curVel.y = 0 and j_force 2 the result's y is 2.
        /// </summary>
        Vector2 HandleJump(Vector2 curVel)
        {
            if (!onGround)
                return curVel;
            if (jump)
            {
                jumping = true;
            }
            else
                return curVel;

            skipGround = true;
            onGround = false;
            jump = false;
            if(!isGrune)
            {
                if (!isSchulz)
                    return curVel + Vector2.up * j_force;
                else
                    return curVel + Vector2.up * shculz_jump;
            }
            else
                return curVel + Vector2.up * grune_j_force;

        }

        /// <summary>
        /// In the air, crouching is always cleared. On the ground it follows the crouch input, and
        /// crouching removes all horizontal speed while keeping y.
        /// </summary>
        Vector2 Crouching(Vector2 curVel)
        {
            if (!onGround)
            {
                crouching = false;
                return curVel;
            }

            crouching = crouch;

            if (crouching)
            {
                Vector2 crouchVel = new Vector2();
                crouchVel.x = 0;
                crouchVel.y = curVel.y;
                return crouchVel;
            }

            return curVel;
        }

        /// <summary>
        /// Returns false during the 0.5 s skipGround window and during specials (unless
        /// enableAnimatorOnLand is set). Otherwise it casts a short ray downward from just above
        /// the pivot.
        /// </summary>
        bool OnGround()
        {
            if(skipGround)
            {
                // The window is measured with Time.deltaTime: at 60 fps it covers about 30 frames
                // before the raycast is used again.
                if(skipTimer<.5f)
                {
                    skipTimer += Time.deltaTime;
                    return false;
                }
                else
                {
                    skipTimer = 0;
                    skipGround = false;
                }
                   
            }

            if (noDamage && !enableAnimatorOnLand)
                return false;

            Vector2 origin = mTransform.position;
            Vector2 dir = Vector2.down;

            origin.y = mTransform.position.y + .04f;
            Debug.DrawRay(origin, dir * ground_distance);
            RaycastHit2D hit = Physics2D.Raycast(origin, dir, ground_distance, ignoreLayers);

            if (hit)
            {

                // A hit on another fighter's collider does not count as ground, so a fighter can't
                // stand on the opponent. Hitting its own collider still counts.
                StateManager s = hit.transform.GetComponentInParent<StateManager>();
                if(s != null && s!= this)
                {
                    return false;
                }
            }

            // A RaycastHit2D converts to true when it hit a collider.
            return hit;
        }

        /// <summary>
        /// Drives the animator from the current input. It does nothing if the animator is inactive,
        /// for example during hitstop.
        /// </summary>
        void HandleAnimation()
        {
            if (!anim.isActiveAndEnabled)
                return;

            float h = 0;
            if (moveLeft)
                h = -1;
            if (moveRight)
                h = 1;
            if (!moveLeft && !moveRight)
                h = 0;

            // The horizontal value is made relative to facing, so positive means forward. For
            // example, a fighter looking left and holding left has h = -1 and lookDir = 1.
            float lookDir = lookingLeft ? -h : h;
            // Walk sounds play only when moving on the ground and standing, and PlayWalkFx
            // throttles them with walkTimer.
            if (lookDir != 0 && onGround && !crouching)
            {
                PlayWalkFx();
            }

            anim.SetFloat(a_hor, lookDir);
            shadow.anim.SetFloat(a_hor, lookDir);
            // Consumes the jumping flag set by HandleJump: it plays the jump start and sound once,
            // holds x for this frame and cancels any crouch.
            if (jumping && !attacking)
            {
                AudioManager.singleton.PlayPlayerFx(character.jumpFx, isPlayer1);
                anim.Play("Jump Start");
                shadow.anim.Play("Jump Start");
                noVelocity = true;
                jumping = false;
                crouching = false;
                isCrouching = false;
            }

            if (crouching)
            {
                // isCrouching tracks which crouch animation is showing, so the transition
                // animations play only once per change.
                if(!isCrouching)
                {
                    anim.Play("To Crouch");
                    shadow.anim.Play("To Crouch");
                    isCrouching = true;
                    noVelocity = true;
                }
            }
            else
            {
                if(isCrouching)
                {
                    anim.Play("To Stand");
                    shadow.anim.Play("To Stand");
                    isCrouching = false;
                    noVelocity = true;
                }
            }
        }

        /// <summary>
        /// Waits 0.1 s and, only if the fighter is still grounded, starts a jump by adding j_force
        /// upward through extraVelocity and the skipGround window.
        /// </summary>
        IEnumerator AddJumpVelocity()
        {
            yield return new WaitForSeconds(.1f);
            if (onGround)
            {
                skipGround = true;
                onGround = false;
                extraVelocity += Vector2.up * j_force;
            }
        }

        /// <summary>
        /// Copies the chosen move's damage, invulnerability time and push settings onto every child
        /// hitbox. It also turns off the Lidner special and upward-force flags and allows damage
        /// again. dontFreeze is passed as true only by the air attacks.
        /// </summary>
        void UpdateHitboxesDamage(Moveset m, bool addPushBack, bool dontFreeze = false)
        {
            for (int i = 0; i < hitBoxes.Length; i++)
            {
                hitBoxes[i].i_frames = m.i_frames;
                hitBoxes[i].dontFreezeframe = dontFreeze;
                hitBoxes[i].addPushBack = addPushBack;
                hitBoxes[i].addPush = !m.dontAddPush;
                hitBoxes[i].damage = m.damage;
                hitBoxes[i].addForceUpOnEnemy = false;
                hitBoxes[i].islidnerSpecial = false;
                hitBoxes[i].canDoDamage = true;
            }
        }

        /// <summary>
        /// Starts at most one attack per call and returns true if it did. Air attacks come first,
        /// then crouch attacks, then ground specials and normal attacks. Within each group inp1 is
        /// checked before inp2.
        /// </summary>
        bool HandleAttacks()
        {
            if(onGround == false)
            {
                if (inp1)
                {
                    anim.Play("Jump Attack 1");
                    shadow.anim.Play("Jump Attack 1");
                    canMove = false;

                    // Air attacks keep horizontal momentum: unlike the ground attacks they don't
                    // set noVelocity.
                    Moveset m = moveset.GetMoveset(KeyComb.a_attack_1);
                    UpdateHitboxesDamage(m, true, true);
                    spriteHolder.sortingOrder = 4;
                    PlaySoundFx(m);
                    return true;
                }
                else if (inp2)
                {
                    anim.Play("Jump Attack 2");
                    shadow.anim.Play("Jump Attack 2");
                    canMove = false;

                    Moveset m = moveset.GetMoveset(KeyComb.a_ttack_2);
                    PlaySoundFx(m);
                    UpdateHitboxesDamage(m, true, true);
                    spriteHolder.sortingOrder = 4;


                    return true;
                }
                else
                    return false;
            }

            if (crouching)
            {
                // Grune has no crouch attacks, so this case falls through to return false.
                if (isGrune)
                {
                   
                }
                else
                {
                    if (inp1)
                    {
                        anim.Play("Crouch Attack 1");
                        shadow.anim.Play("Crouch Attack 1");
                        canMove = false;

                        Moveset m = moveset.GetMoveset(KeyComb.c_attack_1);
                        PlaySoundFx(m);
                        UpdateHitboxesDamage(m, true);
                        spriteHolder.sortingOrder = 4;
                        noVelocity = true;

                        return true;
                    }
                    else if (inp2)
                    {
                        anim.Play("Crouch Attack 2");
                        shadow.anim.Play("Crouch Attack 2");
                        canMove = false;

                        Moveset m = moveset.GetMoveset(KeyComb.c_attack_2);
                        PlaySoundFx(m);

                        UpdateHitboxesDamage(m, true);
                        spriteHolder.sortingOrder = 4;
                        noVelocity = true;

                        return true;
                    }
                }
                  
            }
            else
            {

                if(!isGrune)
                {
                    // A full bar (power ≥ maxPower) plays "Special Attack 2" with the special_1
                    // move. Above 87 it plays "Special Attack" with special_2 instead. Both empty
                    // the bar and set noDamage. For example, if maxPower were 100, a power of 90
                    // would take the second branch.
                    if (inp3 && power >= maxPower)
                    {
                        noDamage = true;
                        anim.Play("Special Attack 2");
                        shadow.anim.Play("Special Attack 2");
                        canMove = false;
                        power = 0;

                        Moveset m = moveset.GetMoveset(KeyComb.special_1);
                        // Specials pass addPushBack as false and play no move sound from here.
                        UpdateHitboxesDamage(m, false);
                        spriteHolder.sortingOrder = 4;
                        noVelocity = true;

                        return true;
                    }
                    else if (inp3 && power > 87)
                    {
                        noDamage = true;
                        anim.Play("Special Attack");
                        shadow.anim.Play("Special Attack");
                       
                        canMove = false;
                        power = 0;

                        Moveset m = moveset.GetMoveset(KeyComb.special_2);
                        UpdateHitboxesDamage(m, false);
                        spriteHolder.sortingOrder = 4;

                        noVelocity = true;

                        return true;
                    }
                }
                else if (inp3 && power>1)
                {
                    // Grune has no special: with power above 1, pressing inp3 plays a clip and
                    // empties power without attacking.
                    AudioManager.singleton.PlayPlayerFx("keine", isPlayer1);
                    power = 0;
                }

                // Pressing inp3 without enough power still blocks the normal attacks on this
                // frame.
                if (inp3)
                    return false;

                if (inp1)
                {
                    anim.Play("Attack 1");
                    shadow.anim.Play("Attack 1");
                    canMove = false;

                    Moveset m = moveset.GetMoveset(KeyComb.g_attack_1);
                    PlaySoundFx(m);
                    UpdateHitboxesDamage(m, true);
                    spriteHolder.sortingOrder = 4;
                    noVelocity = true;


                    return true;
                }
                else if (inp2)
                {
                    anim.Play("Attack 2");
                    shadow.anim.Play("Attack 2");
                    canMove = false;                

                    Moveset m = moveset.GetMoveset(KeyComb.g_attack_2);
                    PlaySoundFx(m);

                    UpdateHitboxesDamage(m, true);
                    spriteHolder.sortingOrder = 4;
                    noVelocity = true;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks one of the move's sounds at random. Random.Range with ints excludes the upper
        /// bound, so sound_fx must hold at least one entry.
        /// </summary>
        void PlaySoundFx(Moveset m)
        {
            int r = Random.Range(0, m.sound_fx.Length);
            AudioManager.singleton.PlayPlayerFx(m.sound_fx[r], isPlayer1);
        }

        /// <summary>
        /// Applies a push for about one second: each frame it sets damageVelocity to dir × 3, which
        /// Tick adds once and clears. For example, dir = left gives (-3, 0) per frame. At the end
        /// it allows a new coroutine through isAdding.
        /// </summary>
        IEnumerator OverTimeForce(Vector3 dir)
        {
            float t = 0;
            while(t<1)
            {
                damageVelocity = dir * 3;
                t += Time.deltaTime;
                yield return null;
            }
           
            isAdding = false;
        }

        #region Do damage    

        /// <summary>
        /// Applies a hit. It returns false only when the fighter is already invulnerable, and true
        /// otherwise. A hit starts invulnerability and hitstop and blocks input until the
        /// animator's canMove is restored.
        /// </summary>
        public bool DoDamage(bool addPush, float i_frames, Character c, int v = 0, bool dontPlayAnim = false, bool isLidnerSpecialAttack =false)
        {
            if (isInvisible)
                return false;

            // Draws the defender behind the attacker, which uses order 4.
            spriteHolder.sortingOrder = 1;
            isInvisible = true;
            canMove = false;
            anim.SetBool(a_canMove, false);
            isFreezeFrame = true;

            bool isBlocking = false;
            // Holding away from the opponent blocks: if looking left, holding right blocks, and if
            // looking right, holding left blocks.
            if (lookingLeft)
            {
                if (moveRight)
                {
                    PlayBlock();
                    isBlocking = true;
                }
            }
            else {
                if (moveLeft)
                {
                    PlayBlock();
                    isBlocking = true;
                }
            }
            // The AI's direction input is cleared after the block check, so an AI holding back
            // still blocks. While crouching it also blocks in 70 of 100 cases (r ranges over
            // 0–99).
            if(isAI)
            {
                moveLeft = false;
                moveRight = false;

                if(crouching)
                {
                    int r = Random.Range(0, 100);
                    if (r < 70)
                    {
                        PlayBlock();
                        isBlocking = true;
                    }
                }
            }

            // Knockback points away from the opponent. In the air it is 0.5 blocked or 1
            // unblocked, and on the ground 3 blocked or 5 unblocked: for example an unblocked
            // grounded hit while looking right gives (-5, 0).
            if (addPush && !dontPlayAnim)
            {
                damageVelocity = (lookingLeft) ? Vector2.right : Vector2.left;
                if (!onGround)
                {
                    if (isBlocking)
                        damageVelocity *= .5f;
                    else
                        damageVelocity *= 1;
                }
                else
                {
                    if (isBlocking)
                        damageVelocity *= 3;
                    else
                        damageVelocity *= 5;
                }
               
                // The Lidner special replaces the one-frame push with a one-second push from
                // OverTimeForce at strength 3. isAdding keeps overlapping hits from starting a
                // second one.
                if(isLidnerSpecialAttack && !isAdding)
                {
                    damageVelocity = (lookingLeft) ? Vector2.right : Vector2.left;
                    StartCoroutine(OverTimeForce(damageVelocity));
                    isAdding = true;
                }
            }

            // A blocked hit always costs 2. Otherwise the hit value v is subtracted, which
            // defaults to 0.
            health -= (isBlocking) ? 2 : v;

            isRed = !isBlocking;
            redFrame = 0;

            // The attacker's invulnerability time overwrites iFrames, and Tick uses it to end
            // isInvisible.
            iFrames = i_frames;
            // On a KO the method returns before any power is gained, a hurt animation is played or
            // a damage sound is played.
            if (health < 1)
            {
                anim.Play("KO");
                shadow.anim.Play("KO");
                return true;
            }

            // A blocked hit gains less power and plays no hurt animation or damage sound, because
            // the block animation and sound already played in PlayBlock.
            if (isBlocking)
            {
                power += 11.13f;
                return true;
            }
            else
            {
                power += 15.9f;
               
                // The hit sound comes from the attacker's Character and plays on the opponent's
                // channel (!isPlayer1).
                if (c != null)
                {
                    AudioManager.singleton.PlayHitFx(c.hit, !isPlayer1);
                }
            }

            if (!dontPlayAnim)
            {
                string s = "Hurt Stand";
                if (!onGround)
                {
                    s = "Hurt Jump";
                }

                // The crouch reaction takes precedence over the air reaction.
                if (crouching)
                {
                    s = "Hurt Crouch";
                }
                anim.Play(s);
                shadow.anim.Play(s);
            }
            PlayDamageSound();
            return true;
        }

        /// <summary>
        /// Takes a fixed 10 health and triggers the red flash. Unlike DoDamage it grants no
        /// invulnerability, hitstop or power, and it cannot be blocked.
        /// </summary>
        public void DoSelfDamage()
        {
            canMove = false;
            anim.SetBool(a_canMove, false);
            health -= 10;
            isRed = true;
            redFrame = 0;
            if (health < 1)
            {
                anim.Play("KO");
                shadow.anim.Play("KO");
                return;
            }

           
               
        }
        #endregion


        /// <summary>
        /// Stops all motion and plays the block animation for the current situation. It uses
        /// isCrouching (the crouch animation state) rather than the crouch input.
        /// </summary>
        void PlayBlock()
        {
            rigid.velocity = Vector2.zero;

            if (onGround)
            {
                if (isCrouching)
                {
                    AudioManager.singleton.PlayHitFx("alle_block", isPlayer1);
                    anim.Play("Block Crouch");
                    shadow.anim.Play("Block Crouch");
                    canMove = false;
                    return;

                }
                AudioManager.singleton.PlayHitFx("alle_block", isPlayer1);
                anim.Play("Block Stand");
                shadow.anim.Play("Block Stand");

                canMove = false;
                return;
            }

            AudioManager.singleton.PlayHitFx("alle_block", isPlayer1);
            anim.Play("Block Air");
            shadow.anim.Play("Block Air");
            canMove = false;
        }


        /// <summary>
        /// Counts the walk-sound cooldown down by delta and floors it at 0. Tick sets delta just
        /// before calling it.
        /// </summary>
        void HandleWalkTimer()
        {
            if(walkTimer<=0)
            {
                walkTimer = 0;
            }
            else
            {
                walkTimer -= delta;
            }
        }

        /// <summary>
        /// Minimum gap in seconds between walk or landing sounds: with 1, at most one plays per
        /// second.
        /// </summary>
        public float def_walkTimer = 1;
        float walkTimer;
        /// <summary>
        /// Shared by walking in HandleAnimation and by landing. It is skipped while the cooldown
        /// runs or when the character has no walk clips, and otherwise plays a random clip and
        /// restarts the cooldown.
        /// </summary>
        public void PlayWalkFx()
        {
            if (walkTimer > 0)
                return;

            if (character.walk_fx.Length == 0)
                return;

            walkTimer = def_walkTimer;
            int r = Random.Range(0, character.walk_fx.Length);


            AudioManager.singleton.PlayLandFX(character.walk_fx[r], isPlayer1);
        }

        /// <summary>
        /// Plays a random pain clip from the Character, or nothing if it has none.
        /// </summary>
        void PlayDamageSound()
        {
            if (character.ohs.Length == 0)
                return;

            int r = Random.Range(0, character.ohs.Length);
            AudioManager.singleton.PlayPlayerFx(character.ohs[r], isPlayer1);
        }

        [HideInInspector]
        public int lidnerFrame;
    }
}
