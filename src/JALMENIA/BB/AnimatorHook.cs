/*
 * Hooks that let a fighter's animations act on its StateManager: they set callbacks and flags on
 * the fighter's hit boxes, launch or place projectiles, add velocity, toggle the Animator, and
 * trigger camera shake, slow motion and sounds. Init must run first because every hook reads the
 * stored StateManager and its Animator; only PassDelegate and ClearDelegates check for it. HitBox
 * consumes and mostly resets the hit-box flags set here when a hit lands.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class AnimatorHook : MonoBehaviour
    {

        Animator anim;
        StateManager states;
        public bool canBlend;

        /// <summary>
        /// anim is taken from states.anim, so DisableAnimator and the Merkel hook act on the
        /// fighter's own Animator.
        /// </summary>
        public void Init(StateManager st)
        {
            states = st;
            anim = states.anim;
        }

        public void DisableAnimator()
        {
            anim.enabled = false;
        }

        /// <summary>
        /// Replaces onHit on every hit box with the delegate for index i; indices other than 0
        /// yield null and so clear it.
        /// </summary>
        public void PassDelegate(int i)
        {
            if (states == null)
            {
                return;
            }

            HitBox.OnHit d = null;
            AssignDelegate(ref d, i);
            foreach (HitBox hb in states.hitBoxes)
            {
                hb.onHit = d;
            }
        }

        public void ClearDelegates()
        {
            if (states == null)
            {
                return;
            }

            foreach (HitBox hb in states.hitBoxes)
            {
                hb.ClearDelegate();
            }
        }

        void AssignDelegate(ref HitBox.OnHit d, int i)
        {
            switch (i)
            {
                case 0:
                    d = MerkelJumpAttack;
                    break;
                case 1:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 0 drops the falling projectile at the target's position, 1 fires the projectile from
        /// this fighter, 2 activates the Gnome before resetting it; each passes the facing flag.
        /// </summary>
        public void CreateProjectile(int i)
        {
            switch (i)
            {
                case 0:
                    states.fallingProjectile.Reset(states.target.position, states.lookingLeft);
                    states.projectile.SetActive(true);
                    break;
                case 1:
                    states.projectile.GetComponent<Projectile>().Reset(states.mTransform.position, states.lookingLeft);
                    states.projectile.SetActive(true);
                    break;
                case 2:
                    states.projectile.SetActive(true);
                    states.projectile.GetComponent<Gnome>().Reset(states.mTransform.position, states.lookingLeft);
                    break;
                default:
                    break;
            }
        }

        void ShakeEnvCamera()
        {
            ShakeCamera.singleton.Shake();
        }

        /// <summary>
        /// Marks the special as grounded, stops the Animator and hands off to the Train projectile
        /// placed at this object.
        /// </summary>
        void SchultzTrain()
        {
            states.specialIsGrounded = true;
            DisableAnimator();
            Train t = states.projectile.GetComponent<Train>();
            t.Reset(transform.position);
        }

        void MerkelJumpAttack()
        {
            if (!states.onGround)
            {
                anim.Play("merkel_jump_attack_2");
                states.shadow.anim.Play("merkel_jump_attack_2");
            }
        }

        void LidnerGrasshoper()
        {
            states.specialIsGrounded = true;
            DisableAnimator();
            Grasshoper g = states.projectile2.GetComponent<Grasshoper>();
            g.Reset(transform.position);
        }

        void ShcultzUppercutInit()
        {
            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                states.hitBoxes[i].dontFreezeframe = true;
                states.hitBoxes[i].addForceUpOnEnemy = true;
            }
        }

        /// <summary>
        /// Assignment replaces any existing onHit, then += appends SchulzBlend, so a hit shakes the
        /// camera and then tries the blend; the push adds 5 up plus 1 toward the facing side, e.g.
        /// (1, 5) facing right.
        /// </summary>
        void ShcultzUppercut()
        {
            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                states.hitBoxes[i].dontFreezeframe = true;
                states.hitBoxes[i].addForceUpOnEnemy = true;
                states.hitBoxes[i].onHit = ShakeEnvCamera;
                states.hitBoxes[i].onHit += SchulzBlend;
            }

            states.noVelocity = false;
            states.extraVelocity += Vector2.up * 5;
            states.extraVelocity += (states.lookingLeft) ? -Vector2.right : Vector2.right;
        }

        /// <summary>
        /// Plays the hit follow-up only inside a window opened by OpenCanBlend, and only once per
        /// window.
        /// </summary>
        void SchulzBlend()
        {
            if (canBlend)
            {
                states.anim.Play("schulz_special_1_hit");
                canBlend = false;
            }
        }

        void ClearHitboxesOnHit()
        {
            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                HitBox hb = states.hitBoxes[i];
                hb.onHit = null;
            }
        }

        void EnableNoVelocity()
        {
            states.noVelocity = true;
        }

        /// <summary>
        /// Zeroes horizontal speed but keeps vertical speed.
        /// </summary>
        void StopVelocity()
        {
            Vector3 vel = states.rigid.velocity;
            vel.x = 0;
            states.rigid.velocity = vel;
        }

        void SlowMotionStart()
        {
            GameManager.singleton.EnableSlowMotion();
        }

        void SlowMotionEnd()
        {
            GameManager.singleton.DisableSlowMotion();
        }

        void PlaySpecialFx()
        {
            GameManager.singleton.PlayFx(states.lookingLeft);
        }

        void MerkelWave()
        {
            states.specialIsGrounded = true;
            MerkelWave m = states.projectile2.GetComponent<MerkelWave>();
            m.Reset();
        }

        /// <summary>
        /// Like the uppercut but with 4 up, not grounded and skipGround set; hit boxes launch the
        /// enemy and skip the freeze frame.
        /// </summary>
        void WagenSpecial1()
        {
            states.specialIsGrounded = false;
            states.noVelocity = false;
            states.extraVelocity += Vector2.up * 4;
            states.extraVelocity += (states.lookingLeft) ? -Vector2.right : Vector2.right;
            states.skipGround = true;

            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                HitBox h = states.hitBoxes[i];
                h.addForceUpOnEnemy = true;
                h.dontFreezeframe = true;
            }
        }

        void EnableAnimatorOnLand()
        {
        }

        void HoldVelocity()
        {
        }

        void GiveVelocity()
        {
        }

        void SelfHarm()
        {
            states.DoSelfDamage();
        }

        /// <summary>
        /// Leaves re-enabling to states through enableAnimatorOnLand.
        /// </summary>
        void SchultzDisableAnimator()
        {
            anim.enabled = false;
            states.enableAnimatorOnLand = true;
        }

        void WagenSpecial2()
        {
            states.specialIsGrounded = true;
            WagenTower wt = states.projectile.GetComponent<WagenTower>();
            wt.Reset();
        }

        /// <summary>
        /// Reopens damage on every hit box; HitBox clears canDoDamage after each landed hit.
        /// </summary>
        void EnableDamageAgain()
        {
            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                HitBox h = states.hitBoxes[i];
                h.canDoDamage = true;
            }
        }

        /// <summary>
        /// HitBox passes this flag to DoDamage and clears it after the hit.
        /// </summary>
        void LidnerSelfie()
        {
            for (int i = 0; i < states.hitBoxes.Length; i++)
            {
                HitBox h = states.hitBoxes[i];
                h.islidnerSpecial = true;
            }
        }

        void PlaySoundsFxActual(string s)
        {
            AudioManager.singleton.PlayFX(s, states.isPlayer1);
        }

        void PlayPlayerFxActual(string s)
        {
            AudioManager.singleton.PlayPlayerFx(s, states.isPlayer1);
        }

        void PlaySoundFx(string s)
        {
        }

        void PlayPlayerFx(string s)
        {
        }

        /// <summary>
        /// lidnerFrame picks which lidner_return animation HitBox plays when a deflecting attack
        /// meets this fighter; 0 plays none.
        /// </summary>
        void PassLidnersInt(int i)
        {
            states.lidnerFrame = i;
        }

        void PlayWalkFx()
        {
            states.PlayWalkFx();
        }

        void OpenCanBlend()
        {
            canBlend = true;
        }

        void CloseCanBlend()
        {
            canBlend = false;
        }

        /// <summary>
        /// Random.Range(0, 10) gives 0 to 9 and only 0, 1 or 2 pass, so the sound plays 30% of the
        /// time.
        /// </summary>
        void PlaySoundFxRandom(string id)
        {
            int r = Random.Range(0, 10);
            if(r>2)
            {
                return;
            }

            AudioManager.singleton.PlayFX(id, states.isPlayer1);
        }

        void PlayPlayerFxRandom(string id)
        {
            int r = Random.Range(0, 10);
            if (r > 2)
            {
                return;
            }

            AudioManager.singleton.PlayPlayerFx(id, states.isPlayer1);
        }

        /// <summary>
        /// Places projectile2 0.3 units below the fighter with the fighter's scale, so any flip in
        /// scale carries over, then starts its gnome state.
        /// </summary>
        void GaulandCharge()
        {
            states.projectile2.SetActive(true);
            Vector3 p = states.transform.position;
            p.y -= .3f;
            states.projectile2.transform.position = p;
            states.projectile2.transform.localScale = states.transform.localScale;
            Animator anim2 = states.projectile2.GetComponent<Animator>();
            anim2.Play("gnome");
        }

        /// <summary>
        /// Sets walloper and both the current and previous ground flags together.
        /// </summary>
        void IsGrounded()
        {
            states.walloper = true;
            states.onGround = true;
            states.prevGround = true;
        }
    }

}
