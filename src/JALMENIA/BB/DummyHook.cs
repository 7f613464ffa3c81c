/*
 * Switches a single assigned Animator on and off, and also offers a set of named parameterless,
 * int and string methods. Only DisableAnimator and EnableAnimatorOnLand change anything: they flip
 * the Animator's enabled flag. SchultzTrain and LidnerGrasshoper reach the same effect by calling
 * DisableAnimator. No other method in this class calls any member, and Init receives a
 * StateManager but does not keep it. Because both effects go through anim, that field has to be
 * assigned before either is triggered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALMENIA.BB
{
    public class DummyHook : MonoBehaviour
    {
        /// <summary>
        /// Every state change in this class goes through this reference; if it is left unassigned,
        /// DisableAnimator and EnableAnimatorOnLand throw on their first use.
        /// </summary>
        public Animator anim;

        public void Init(StateManager st)
        {

        }

        /// <summary>
        /// Turning the component off stops the Animator from evaluating, so the sprite holds
        /// whatever pose it last had until EnableAnimatorOnLand turns it back on.
        /// </summary>
        public void DisableAnimator()
        {
            anim.enabled = false;
        }

        public void PassDelegate(int i)
        {

        }

        public void ClearDelegates()
        {
        }

        void AssignDelegate(ref HitBox.OnHit d, int i)
        {
        }

        public void CreateProjectile(int i)
        {
           
        }

        void ShakeEnvCamera()
        {
           
        }

        /// <summary>
        /// Freezes the current pose by way of DisableAnimator.
        /// </summary>
        void SchultzTrain()
        {
            DisableAnimator();
        }

        void MerkelJumpAttack()
        {
        }

        /// <summary>
        /// Has the same single effect as SchultzTrain: the animator is paused through
        /// DisableAnimator.
        /// </summary>
        void LidnerGrasshoper()
        {
            DisableAnimator();
        }

        void ShcultzUppercut()
        {
        }

        void EnableNoVelocity()
        {
           
        }

        void LidnerSelfie()
        {
          
            
        }

        void StopVelocity()
        {
         
        }

        void SlowMotionStart()
        {
          
        }
        void SlowMotionEnd()
        {
        
        }

        void PlaySpecialFx()
        {
          
        }

        void MerkelWave()
        {
          
        }

        void WagenSpecial1()
        {
         
        }

        /// <summary>
        /// Reverses DisableAnimator, so animation resumes from the state it was paused in.
        /// </summary>
        void EnableAnimatorOnLand()
        {
            anim.enabled = true;

        }

        void ShcultzUppercutInit()
        {
            
        }

        void EnableDamageAgain()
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
           
        }

        void SchultzDisableAnimator()
        {
        
        }

        void WagenSpecial2()
        {
          
        }


        void PlaySoundFx(string s)
        {
          
        }

        void PassLidnersInt(int i)
        {
           

        }

        void ClearHitboxesOnHit()
        {
         
        }

        void PlayPlayerFx(string s)
        {
         
        }

        void PlaySoundsFxActual(string s)
        {
          
        }
        void PlayPlayerFxActual(string s)
        {
           
        }
        void PlayWalkFx()
        {
            
        }

        void OpenCanBlend()
        {
           
        }
        void CloseCanBlend()
        {
            
        }

        void PlaySoundFxRandom(string id)
        {

        }

        void PlayPlayerFxRandom(string id)
        {
           
        }

        void GaulandCharge()
        {
        }
        void IsGrounded()
        {
           

        }
    }
}
