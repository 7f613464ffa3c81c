/*
 * Asset type holding an array of AudioFX entries authored in the editor.
 */
using UnityEngine;

namespace JALMENIA.BB
{
	 public class SoundFxScriptable : ScriptableObject
	{
		 public AudioFX[] audioFxs;
	}
}
