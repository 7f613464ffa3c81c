/*
 * Serializable data holder with no behavior: two Animators, open and playing flags, and three
 * numeric fields.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    [System.Serializable]
    public class HitContainer
    {
        public float t;
        public int n1;
        public int n2;

        public Animator num1;
        public Animator num2;

        public bool isOpen;
        public bool isPlaying;
    }
}
