/*
 * Lets the announcer object open the high score screen through GameManager.
 */
using UnityEngine;

namespace JALMENIA.BB
{
	public class AnnouncerAnimatorHook : MonoBehaviour{

        public void OpenHighScore()
        {
            GameManager.singleton.OpenHighscore();
        }

    }
}
