/*
 * Serializable data holder pairing a character id with a stage name, a stage index and a music
 * name.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    [System.Serializable]
	 public class ArcadeProgression
	{
		 public string characterId;
		 public string stage;
		 public int stageIndex;
		 public string music;
	}
}
