/*
 * Thin public relays: OpenHighlight plays the "high" state on the assigned Animator, and the other
 * methods forward a sound id to the AudioManager singleton, passing false where a player flag is
 * taken.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class AudioHook : MonoBehaviour
    {

        public Animator high;

        public void OpenHighlight()
        {
            high.Play("high");
        }

        public void PlayFx(string id)
        {
            AudioManager.singleton.PlayFxGeneral(id);
        }

        public void PlaySoundFx(string id)
        {
            AudioManager.singleton.PlayFX(id, false);
        }

        public void PlayAnnounce(string id)
        {
            AudioManager.singleton.PlayAnnounce(id);
        }

        public void PlaySoundSec(string id)
        {
            AudioManager.singleton.PlayPlayerFx(id, false);
        }
    }
	
}
