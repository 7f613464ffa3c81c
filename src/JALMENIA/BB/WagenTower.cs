/*
 * Places a tower attack next to the opponent. Init binds the hit box to the owner with 25 damage.
 * Reset activates the tower on the ground at the target's x, shifted by off, mirrors it to the
 * owner's facing, plays "start" and re-arms the hit box.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class WagenTower : MonoBehaviour
    {

        public Animator anim;
        public HitBox hit;

        StateManager states;

        public float off = 1;

        public void Init(StateManager st)
        {
            states = st;
            hit.Init(st);
            hit.damage = 25;
        }

        public void Reset()
        {
            gameObject.SetActive(true);
            Vector3 t = states.target.position;
            t.y = 0;

            Vector3 s = Vector3.one;
            if (states.lookingLeft)
                s.x = -1;
            transform.localScale = s;

            // The shift is +off when the owner looks left and -off otherwise. For example, with
            // the target at x = 3, off = 1 and the owner looking right, the tower stands at x = 2.
            t.x += states.lookingLeft ? off : -off;
            transform.position = t;
            anim.Play("start");
            hit.canDoDamage = true;
        }
    }
}
