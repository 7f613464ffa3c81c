/*
 * Shared string keys. NumToString maps a digit from 0 to 9 to its English word, and the public
 * fields name cues so every caller uses one spelling.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public static class Statics
    {
        /// <summary>
        /// Any value outside 0–9, including negatives and numbers of 10 or more, takes the default
        /// branch and returns the same name as 0. For example, NumToString(12) gives "zero", so
        /// multi-digit numbers must be split into digits before the call.
        /// </summary>
        public static string NumToString(int v)
        {
            switch (v)
            {
                case 0:
                    return zero;
                case 1:
                    return one;
                case 2:
                    return two;
                case 3:
                    return three;
                case 4:
                    return four;
                case 5:
                    return five;
                case 6:
                    return six;
                case 7:
                    return seven;
                case 8:
                    return eight;
                case 9:
                    return nine;
                default:
                    return zero;
            }
        }

        static string zero = "zero";
        static string one = "one";
        static string two = "two";
        static string three = "three";
        static string four = "four";
        static string five = "five";
        static string six = "six";
        static string seven = "seven";
        static string eight = "eight";
        static string nine = "nine";

        /// <summary>
        /// These are mutable public static fields, not constants, so any code can reassign a cue
        /// name at runtime and every later reader sees the change.
        /// </summary>
        public static string intro = "intro";
        public static string vsScreen = "vs_screen";
        public static string ui_select = "ui_select";
        public static string ui_select_alt = "ui_select_alternate";
        public static string ui_approve = "ui_approve";
        public static string lighting = "lighting";
        public static string whoosh1 = "whoosh1";
    }
}
