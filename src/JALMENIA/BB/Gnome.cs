/*
 * Pooled projectile: Init binds it once to its owner's StateManager and hit box, then each Reset
 * places it beside the owner and restarts it. Update slides it a fixed step per frame and
 * deactivates it after more than 5 units, while a hit stops it in place and plays the break
 * animation and sound.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Gnome : MonoBehaviour
    {
        private StateManager states;
        public HitBox hitBox;
        public Animator anim;
        public bool move;
        private bool left;
        public float moveAmount = 0.01f, startX = 0.3f, startY = 1;
        Vector3 startPosition;

        /// <summary>
        /// Must run before Reset, which reads states for the spawn offset and OnHit for the owner's
        /// side.
        /// </summary>
        public void Init(StateManager st)
        {
            states = st;
            hitBox.Init(st);
            hitBox.damage = 20;
            hitBox.onHit = OnHit;
            anim.enabled = false;
            hitBox.deflectProjectile = true;
        }

        public void Reset(Vector3 targetPos, bool lookingLeft)
        {
            var position = targetPos;
            position.y += startY;
            position.x += states.lookingLeft ? -startX : startX;
            
            transform.position = position;
            startPosition = transform.position;
            left = lookingLeft;

            // A negative x scale mirrors the sprite to face left.
            Vector3 scale = Vector3.one;
            if (lookingLeft)
                scale.x = -1;

            hitBox.canDoDamage = true;
            transform.localScale = scale;

            hitBox.onHit = OnHit;
            hitBox.damage = 20;
            anim.enabled = true;
            hitBox.enabled = true;
            move = true;
            anim.Play("projectile_loop");
        }

        void Update()
        {
            if (!move) return;

            // Projectile Travel Distance
            float dis = Vector3.Distance(transform.position, startPosition);
            Vector3 tp = Vector3.right * moveAmount;
            if (left)
                tp.x = -tp.x;

            transform.position += tp;

            if (dis > 5)
            {
                left = !left;
                CloseObject();
            }
        }

        public void OnHit()
        {
            anim.Play("projectile_destroyed");
            // In this class only the distance check in Update deactivates the object, so once
            // stopped it stays active.
            move = false;
            AudioManager.singleton.PlayFX("gaul_proj_hit", states.isPlayer1);
        }

        void CloseObject()
        {
            gameObject.SetActive(false);
        }

    }
}
