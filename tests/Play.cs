/*
 * Test helpers: start the game as the start program does, press keys, and reach the screens the
 * tests begin from.
 */
using JALMENIA.BB;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        public static GameManager gm { get { return GameManager.singleton; } }
        public static SelectScreenManager ss { get { return SelectScreenManager.singleton; } }
        public static AudioManager am { get { return AudioManager.singleton; } }

        /// <summary>
        /// Loads the main scene with a fixed seed and runs its first frame.
        /// </summary>
        public static void Boot()
        {
            World.Trace = false;
            Random.InitState(7);
            global::Play.Scenes.Boot();
            Frames(1);
        }

        public static void Keys(string line)
        {
            global::Play.Program.Run(line);
        }

        public static void Frames(int n)
        {
            global::Play.Program.Frames(n);
        }

        public static void Wait(float seconds)
        {
            Frames(Mathf.FloorToInt(seconds * 60 + 0.5f));
        }

        /// <summary>
        /// Skips the intro and the title glide, leaving the mode menu taking input.
        /// </summary>
        public static void ToModeMenu()
        {
            Boot();
            Keys("C");
            Keys("C");
            Wait(0.2f);
        }

        /// <summary>
        /// From the mode menu, picks versus and skips the how-to-play card.
        /// </summary>
        public static void ToVersusSelect()
        {
            ToModeMenu();
            Keys("D");
            Keys("C");
            Wait(0.6f);
            Keys("C");
            Wait(0.1f);
        }

        /// <summary>
        /// Versus: player 1 keeps merkel, player 2 keeps lidner, the first stage; waits until both
        /// fighters are under player control.
        /// </summary>
        public static void ToVersusMatch()
        {
            ToVersusSelect();
            Keys("C");
            Keys("I");
            Keys("C");
            Wait(5);
        }

        /// <summary>
        /// Arcade: player 1 picks merkel against the first progression entry; waits until the
        /// match is under control.
        /// </summary>
        public static void ToArcadeMatch()
        {
            ToModeMenu();
            ArcadeFromModeMenu("");
        }

        /// <summary>
        /// From the mode menu, arcade: player 1 moves the selector by the given keys and picks.
        /// </summary>
        public static void ArcadeFromModeMenu(string selectorKeys)
        {
            Keys("C");
            Wait(0.6f);
            Keys("C");
            Wait(0.1f);
            if (selectorKeys != "")
            {
                Keys(selectorKeys);
            }
            Keys("C");
            Wait(5);
        }

        public static StateManager P1 { get { return gm.inp1.states; } }
        public static StateManager P2 { get { return gm.inp2.states; } }
    }
}
