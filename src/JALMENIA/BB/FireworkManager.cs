/*
 * Switches a set of child Firework objects on and off and drives them. Start collects every
 * Firework below this object and hides them. OpenFireworks activates and restarts each one,
 * CloseFireworks hides them again, and Update ticks them with the frame delta only while isOpen.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class FireworkManager : MonoBehaviour
    {
        public bool isOpen;
        public Firework[] fireworks;

        public static FireworkManager singleton;

        void Awake()
        {
            singleton = this;
        }

        // Use this for initialization
        void Start()
        {
            // GetComponentsInChildren skips inactive objects by default, so fireworks must be
            // active when Start runs or they are never collected. This also replaces any array
            // assigned in the Inspector.
            fireworks = GetComponentsInChildren<Firework>();
            CloseFireworks();
        }

        public void OpenFireworks()
        {
            for (int i = 0; i < fireworks.Length; i++)
            {
                fireworks[i].gameObject.SetActive(true);
                fireworks[i].Init();
            }

            isOpen = true;
        }

        public void CloseFireworks()
        {
            for (int i = 0; i < fireworks.Length; i++)
            {
                fireworks[i].gameObject.SetActive(false);
            }

            isOpen = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (isOpen)
            {
                float delta = Time.deltaTime;
                for (int i = 0; i < fireworks.Length; i++)
                {
                    fireworks[i].Tick(delta);
                }
            }
        }
    }
}
