/*
 * A boomerang-style projectile. Reset launches it from an offset above and in front of the given
 * position. Update moves it a fixed amount each frame and turns it around once it is more than 5
 * units from the launch point. It then notes when it passes back within 0.2 of that point and
 * hides itself after going 5 units beyond it. A landed hit calls Close, which hides it at once.
 * Init must run once first to supply the owner.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Projectile : MonoBehaviour
    {
        public Animator anim;
        public Collider2D damageCollider;
        public bool move;
        public float startY = 0.8f;
        public float startX = 0.2f;
        public SpriteRenderer spriteHolder;
        public int damage = 20;
        public float moveAmount = 0.2f;
        StateManager states;
        public Rigidbody2D rigid;

        bool left;
        public bool reached;

        Vector3 startPosition;

        public HitBox hitBox;

        bool hideOnNext;

        /// <summary>
        /// This is the hit box's onHit, so a hit removes the projectile immediately, and Reset must
        /// run again before reuse.
        /// </summary>
        public void Close()
        {
            hitBox.enabled = false;
            anim.enabled = false;
            gameObject.SetActive(false);
        }

        public void Reset(Vector3 targetPos, bool lookingLeft)
        {
            Vector3 t = targetPos;
            t.y += startY;
            // The side of the x offset follows the owner's facing stored by Init, while the travel
            // direction and sprite flip use the lookingLeft argument.
            t.x += (states.lookingLeft) ? -startX : startX;
            transform.position = t;

            startPosition = transform.position;
            left = lookingLeft;
            hideOnNext = false;
            reached = false;
            Vector3 s = Vector3.one;
            if (lookingLeft)
                s.x = -1;
            transform.localScale = s;
            damageCollider.enabled = true;
            hitBox.damage = damage;
            anim.enabled = true;
            hitBox.enabled = true;
            hitBox.canDoDamage = true;
            hitBox.onHit = Close;
            move = true;
        }

        public void Init(StateManager st)
        {
            states = st;
            hitBox.Init(st);
            hitBox.damage = damage;
            anim.enabled = false;
            hitBox.onHit = Close;
            hitBox.deflectProjectile = true;
        }

        void Update()
        {
            if (!move)
                return;

            // Distance is measured before this frame's step, so each check lags one step behind
            // the drawn position.
            float distance = Vector3.Distance(transform.position, startPosition);

            // The step is per frame and not scaled by deltaTime. At moveAmount 0.2 the outbound
            // leg takes about 26 frames to exceed 5 units.
            Vector3 m = Vector3.right * moveAmount;

            if (left)
                m.x = -m.x;

            transform.position += m;

            if (!reached)
            {
                if (distance > 5)
                {
                    left = !left;
                    reached = true;
                }
            }
            else
            {
                if (!hideOnNext)
                {
                    // The window around the launch point is 0.4 wide, so steps larger than 0.4 can
                    // jump over it, and then the final hide never triggers.
                    if (distance < 0.2f)
                        hideOnNext = true;
                }
                else
                {
                    if (distance > 5)
                    {
                        move = false;
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
