/*
 * Replays one named animation state on a timer. Init plays it at once with a 1-second wait, and
 * each Tick past the wait replays it and picks a new wait between 1 and 1.8 seconds.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Firework : MonoBehaviour
    {
        public Animator anim;
        public string firework = "firework1";
        float ranT = 1;
        float t;

        public void Init()
        {
            ranT = 1;
            anim.Play(firework);
            t = 0;
        }

        public void Tick(float delta)
        {
            t += delta;
            if(t > ranT)
            {
                t = 0;
                anim.Play(firework);
                ranT = Random.Range(1f,1.8f);
            }
        }
    }
}
