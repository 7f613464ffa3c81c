/*
 * A trigger on a fighter's attack that damages the opposing fighter on contact or deflects
 * projectiles. OnTriggerEnter2D acts only while canDoDamage is set; on a landed hit it calls the
 * enemy's DoDamage, resets its one-shot flags, may push the attacker back, fires and clears onHit,
 * raises freeze frame, power and the hit counter, places the hit effect and disables itself.
 * Colliders without a StateManager parent, or on the same fighter, fall through to projectile and
 * Gnome deflection.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class HitBox : MonoBehaviour
    {

        public delegate void OnHit();

        private StateManager states;

        /// <summary>
        /// One-shot callback: every branch that uses it calls it and then sets it to null.
        /// </summary>
        public HitBox.OnHit onHit;

        public int damage = 5;
        public float i_frames = .5f;

        public bool addPush;
        public bool deflectProjectile;
        public bool addPushBack;
        public bool addForceUpOnEnemy;
        public bool ignoreHitFx;
        public bool dontFreezeframe;
        public bool islidnerSpecial;

        /// <summary>
        /// Gate for all contact handling; cleared after each landed hit, so one activation deals
        /// damage at most once.
        /// </summary>
        public bool canDoDamage = false;

        public void Init(StateManager st)
        {
            states = st;
            addPush = true;
        }

        public void ClearDelegate()
        {
            onHit = null;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer == 8)
            {
                return;
            }

            if (!canDoDamage)
            {
                return;
            }

            // Finds the fighter that owns the touched collider, which may sit on a child object.
            StateManager enemyStates = other.transform.GetComponentInParent<StateManager>();
            if (enemyStates != null)
            {
                HitBox hit = other.transform.GetComponent<HitBox>();
                // Touching another attack's hit box only proceeds for deflecting hit boxes.
                if (hit != null)
                {
                    if (!deflectProjectile)
                    {
                        return;
                    }
                }

                if (enemyStates != states)
                {
                    // The launch (5 up, Hurt Jump on body and shadow, ground and crouch flags
                    // cleared) runs before the invisibility and noDamage returns below and is
                    // skipped for invisible and noDamage targets, which take no hit.
                    if (addForceUpOnEnemy)
                    {
                        if (!enemyStates.noDamage && !enemyStates.isInvisible)
                        {
                            enemyStates.damageVelocity += Vector2.up * 5;
                            enemyStates.anim.Play("Hurt Jump");
                            enemyStates.shadow.anim.Play("Hurt Jump");
                            enemyStates.onGround = false;
                            enemyStates.crouch = false;
                            enemyStates.crouching = false;
                            enemyStates.isCrouching = false;
                        }
                    }


                    if (enemyStates.isInvisible == true)
                    {
                        return;
                    }

                    if (enemyStates.noDamage)
                    {
                        // A noDamage Lidner meeting a deflecting attack's hit box plays the return
                        // animation chosen by lidnerFrame (1 to 3; 0 plays none), shows the effect
                        // at the attack's x and this box's height, stops its player sound and
                        // fires onHit; any noDamage target then takes no damage.
                        if (enemyStates.isLidner)
                        {
                            if (deflectProjectile)
                            {
                                HitBox hbx = other.GetComponent<HitBox>();

                                if (hbx != null)
                                {
                                    switch (enemyStates.lidnerFrame)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            enemyStates.anim.Play("lidner_return 1");
                                            enemyStates.shadow.anim.Play("lidner_return 1");
                                            break;
                                        case 2:
                                            enemyStates.anim.Play("lidner_return_2");
                                            enemyStates.shadow.anim.Play("lidner_return_2");
                                            break;
                                        case 3:
                                            enemyStates.anim.Play("lidner_return_3");
                                            enemyStates.shadow.anim.Play("lidner_return_3");
                                            break;
                                    }

                                    Vector3 pos = hbx.transform.position;
                                    pos.y = transform.position.y;
                                    states.fxHit.transform.position = pos;
                                    states.fxHit.transform.localScale = states.transform.localScale;
                                    states.fxHitAnim.Play("play");
                                    AudioManager.singleton.StopPlayerFx(enemyStates.isPlayer1);
                                    this.enabled = false;

                                    if (onHit != null)
                                    {
                                        onHit();
                                        onHit = null;
                                    }
                                }
                            }

                        }

                        return;
                    }
                    
                    // Damage uses this box's push, invulnerability time, attacker character and
                    // damage; the one-shot flags are reset right after so the next activation
                    // starts clean.
                    enemyStates.DoDamage(addPush, i_frames, states.character, damage, addForceUpOnEnemy,islidnerSpecial);
                    islidnerSpecial = false;
                    canDoDamage = false;
                    addForceUpOnEnemy = false;

                    if (addPushBack)
                    {
                        // The attacker recoils away from the side it faces: 5 units on the ground,
                        // 1.5 in the air, e.g. (5, 0) when looking left on the ground.
                        Vector2 dir = states.lookingLeft ? Vector2.right : Vector2.left;

                        if (states.onGround)
                        {
                            states.damageVelocity = dir * 5;
                        }
                        else
                        {
                            states.damageVelocity = dir * 1.5f;
                        }
                    }

                    if (onHit != null)
                    {
                        onHit();
                        onHit = null;
                    }

                    if (states != null)
                    {

                        if (!dontFreezeframe)
                        {
                            // Freeze frame also makes AIHandler skip its steps while it is set.
                            states.isFreezeFrame = true;
                        }
                        // The counter is opened for the side opposite this box's owner.
                        GameManager.singleton.OpenHitCounter(!states.isPlayer1);
                        // Each landed hit adds 31.8 power, so three hits from zero give 95.4, past
                        // the 87 AIHandler needs before it may press inp3.
                        states.power += 31.8f;
                        Vector3 pos = other.transform.position;
                        // The effect sits at the victim collider's x but at this box's height.
                        pos.y = transform.position.y;
                        if (!ignoreHitFx)
                        {
                        states.fxHit.transform.position = pos;
                        states.fxHit.transform.localScale = states.transform.localScale;
                        states.fxHitAnim.Play("play");
                        }
                        this.enabled = false;
                    }

                    return;
                }
            }


            // Reached when the collider has no StateManager parent or belongs to this box's own
            // fighter; a projectile is closed and a Gnome notified, each showing the hit effect
            // and firing onHit.
            if (deflectProjectile)
            {
                Projectile p = other.transform.GetComponentInParent<Projectile>();
                if (p != null)
                {
                    Vector3 pos = other.transform.position;
                    pos.y = transform.position.y;
                    states.fxHit.transform.position = pos;
                    states.fxHit.transform.localScale = states.transform.localScale;
                    states.fxHitAnim.Play("play");
                    this.enabled = false;
                    p.Close();

                    if (onHit != null)
                    {
                        onHit();
                        onHit = null;
                    }
                }

                Gnome g = other.transform.GetComponentInParent<Gnome>();
                if (g != null)
                {
                    Vector3 pos = other.transform.position;
                    pos.y = transform.position.y;
                    states.fxHit.transform.position = pos;
                    states.fxHit.transform.localScale = states.transform.localScale;
                    states.fxHitAnim.Play("play");
                    this.enabled = false;
                    g.OnHit();

                    if (onHit != null)
                    {
                        onHit();
                        onHit = null;
                    }
                }
            }
        }
    }
	
}
