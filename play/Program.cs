/*
 * The start program: builds the main scene under the stand-in engine, then reads typed keys from
 * stdin a line at a time and runs game time at 60 frames a second, printing what a player would see
 * and hear.
 *   W A S D C V B        player 1 (up down left right Fire1 Fire2 Fire3)
 *   Up Down Left Right I O P   player 2
 *   M sound, Escape back
 * A line holds keys pressed together and an optional number of seconds (default 0.1), after
 * which they are released for two frames, or
 * "wait N", or "look". Blank lines and lines starting with # are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using JALMENIA.BB;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            World.Trace = true;
            Scenes.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Run(line);
            }
            Frames(1);
        }

        /// <summary>
        /// Runs one line of input: keys held for some seconds, a wait, or a look.
        /// </summary>
        public static void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "look")
            {
                Console.Write(Look());
                return;
            }
            float seconds = 0.1f;
            List<KeyCode> keys = new List<KeyCode>();
            for (int i = 0; i < words.Length; i++)
            {
                float f;
                KeyCode k;
                if (float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    seconds = f;
                }
                else if (words[i] != "wait" && Key(words[i], out k))
                {
                    keys.Add(k);
                }
                else if (words[i] != "wait")
                {
                    Console.WriteLine("unknown key " + words[i]);
                }
            }
            Input.held.UnionWith(keys);
            Frames(Mathf.FloorToInt(seconds * 60 + 0.5f));
            Input.held.Clear();
            if (keys.Count > 0)
            {
                Frames(2);
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < Math.Max(n, 1); i++)
            {
                World.Frame();
            }
        }

        static bool Key(string word, out KeyCode k)
        {
            string w = word.ToLowerInvariant();
            string[] arrows = { "up", "down", "left", "right" };
            int a = Array.IndexOf(arrows, w);
            if (a >= 0)
            {
                k = KeyCode.UpArrow + a;
                return true;
            }
            if (w == "esc")
            {
                w = "escape";
            }
            return Enum.TryParse(w, true, out k) && k != KeyCode.None && !w.EndsWith("arrow");
        }

        /// <summary>
        /// The screens shown now, the sound icon and the screen size and, in a match, the clock and
        /// each fighter's health, power and round wins.
        /// </summary>
        public static string Look()
        {
            GameManager gm = GameManager.singleton;
            SelectScreenManager ss = SelectScreenManager.singleton;
            StringBuilder sb = new StringBuilder();
            sb.Append("  screens:");
            GameObject[] screens = { ss.intro, ss.introCanvas, ss.credits, ss.tutCard, ss.selectCanvas, ss.stage, gm.vsScreenCanvas,
                gm.gameCanvas, ss.winCards, ss.social, gm.highScoreObject };
            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i].activeInHierarchy)
                {
                    sb.Append(" " + screens[i].name);
                }
            }
            sb.Append("\n  sound " + ss.soundOptions.sprite.name + ", screen " + Screen.width + "x" + Screen.height + "\n");
            if (ss.introCanvas.activeInHierarchy)
            {
                sb.Append("  mode: " + ss.modeImage.sprite.name + (ss.modeImage.color == ss.orange ? " (selected)" : "") + "\n");
            }
            if (ss.selectCanvas.activeInHierarchy)
            {
                sb.Append("  select: " + gm.p1id + (ss.pl1Selected ? " (picked)" : "") + " vs " + gm.p2id + (ss.pl2Selected ? " (picked)" : "")
                    + ", stage " + ss.stageImage.sprite.name + (ss.levelSelected ? " (picked)" : "") + "\n");
            }
            if (gm.gameCanvas.activeInHierarchy && gm.inp1.states != null && gm.inp2.states != null)
            {
                sb.Append("  clock " + gm.timerN2.sprite.name + gm.timerN1.sprite.name + (gm.isSuddenDeath ? " (sudden death)" : "") + "\n");
                Fighter(sb, "player 1", gm.inp1.states, gm.winsLeft);
                Fighter(sb, "player 2", gm.inp2.states, gm.winsRight);
            }
            return sb.ToString();
        }

        static void Fighter(StringBuilder sb, string who, StateManager st, Transform[] wins)
        {
            int won = 0;
            for (int i = 0; i < wins.Length; i++)
            {
                if (wins[i].gameObject.activeSelf)
                {
                    won++;
                }
            }
            sb.Append("  " + who + " " + st.character.id + ": health " + st.health + ", power " + Mathf.Round(st.power)
                + ", wins " + won + ", x " + st.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + st.anim.playing + "\n");
        }
    }
}
