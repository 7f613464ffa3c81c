/*
 * Drops an object from a fixed height straight down to y = 0. Reset places it above the target
 * point and arms its hit box. Project_Anim_Hook.StartFalling sets move, and Update then pulls the
 * object down and plays "land". Init must run once beforehand so the HitBox knows its owner.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class FallingProjectile : MonoBehaviour
    {

        public Animator anim;
        public Collider2D damageCollider;
        public float speed = 2;
        public bool move;
        public float startY = 0.81f;
        public float targetY;
        public SpriteRenderer spriteHolder;
        public int damage = 20;

        float t;
        public HitBox hitBox;

        public void Close()
        {
            hitBox.enabled = false;
        }

        public void Reset(Vector3 targetPos, bool lookingLeft)
        {
            t = 0;
            // The drop always starts at startY whatever the target's own height, and z is shifted
            // by -0.2.
            targetPos.y = startY;
            targetPos.z -= 0.2f;
            transform.position = targetPos;
            Vector3 s = Vector3.one;
            if (lookingLeft)
                s.x = -1;
            transform.localScale = s;
            damageCollider.enabled = false;
            hitBox.damage = damage;
            anim.enabled = true;
            hitBox.enabled = true;
            hitBox.canDoDamage = true;
        }

        public void Init(StateManager states)
        {
            t = 0;
            hitBox.Init(states);
            hitBox.damage = damage;
            anim.enabled = false;
            hitBox.canDoDamage = true;
        }

        void Update()
        {
            if (!move)
                return;

            // The target keeps the current x and z, so the fall is purely vertical.
            Vector3 target = transform.position;
            target.y = 0;

            // Here t is the maximum distance per frame passed to MoveTowards, not a fraction, and
            // it grows every frame. At speed 2 and 60 fps it adds about 0.033 per frame, so the
            // 0.81 drop is covered after roughly 7 frames. "land" waits until t passes 1, about 30
            // frames in.
            t += Time.deltaTime*speed;
            if(t > 1)
            {
                t = 1;
                anim.Play("land");
                move = false;
            }
            Vector3 v = Vector3.MoveTowards(transform.position, target, t);
            transform.position = v;
        }
    }
}
