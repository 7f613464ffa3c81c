/*
 * Holds a level's horizontal bounds and two spawn transforms, exposed through a static singleton
 * that Awake overwrites, so the last LevelManager to wake wins.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class LevelManager : MonoBehaviour
    {
        public float minX = 0;
        public float maxX = 0;
        public Transform spawn1;
        public Transform spawn2;

        public static LevelManager singleton;

        void Awake()
        {
            singleton = this;
        }
    }
}
