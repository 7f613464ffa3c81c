/*
 * A wave attack tied to a fighter. Init binds the hit box to its owner with 25 damage and parks
 * the animator in "close". Reset mirrors the wave to the owner's facing, plays "start" and re-arms
 * the hit box, so it needs Init to have set owner first.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class MerkelWave : MonoBehaviour
    {
        public Animator anim;
        public HitBox hb;

        StateManager owner;

        public void Init(StateManager st)
        {
            owner = st;
            hb.Init(st);
            hb.damage = 25;
            anim.Play("close");
        }

        public void Reset()
        {
            Vector3 sc = transform.localScale;
            sc.x = owner.lookingLeft ? -1 : 1;
            transform.localScale = sc;
            anim.Play("start");
            hb.canDoDamage = true;
        }
    }
}
