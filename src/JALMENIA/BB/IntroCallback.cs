/*
 * Hands the intro-finished signal on to the SelectScreenManager singleton.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class IntroCallback : MonoBehaviour {

        void IntroHasFinished()
        {
            SelectScreenManager.singleton.IntroFinished();
        }

    }
}
