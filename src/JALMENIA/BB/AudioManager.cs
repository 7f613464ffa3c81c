/*
 * Plays clips by string id through a fixed set of AudioSources, one per channel: stage music,
 * announcer, general effects, and per-player voice, effect, hit and landing. Awake indexes the
 * clip list by id. Every Play method looks up the id, swaps that channel's clip and restarts it,
 * so a new sound on a channel cuts off the previous one. ChangeVolume sets all channels together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALMENIA.BB
{
	public class AudioManager : MonoBehaviour 
	{

        public SoundFxScriptable sounds;
        public AudioSource stageSound;
        public AudioSource pl1;
        public AudioSource pl1fx;
        public AudioSource pl2;
        public AudioSource pl2fx;
        public AudioSource announcer;
        public AudioSource fx_general;
        public AudioSource flag;
        public AudioSource distThunder;
        public AudioSource pl1hit;
        public AudioSource pl2hit;
        public AudioSource pl1land;
        public AudioSource pl2land;

        Dictionary<string, int> audioFx = new Dictionary<string, int>();
		public static AudioManager singleton;
        float volume = 1;

        [Range(0,1)]
		public float maxVolume = 0.7f;
		public float volumeDifference = 0.4f;

		void Awake()
		{
			singleton = this;
            // Dictionary.Add throws if two entries share an id, so ids in the sound list must be
            // unique.
            for (int i = 0; i < sounds.audioFxs.Length; i++)
            {
                audioFx.Add(sounds.audioFxs[i].id, i);
            }
        }

		/// <summary>
		/// With has true and the default values, stage music gets 0.7 - 0.4 = 0.3 and every other
		/// channel gets 0.7; false sets the base volume to 0.
		/// </summary>
		public void ChangeVolume(bool has)
		{
			volume = (has) ? maxVolume : 0;

			stageSound.volume = volume - volumeDifference;
			pl1.volume = volume;
			pl2.volume = volume;
			announcer.volume = volume;
			fx_general.volume = volume;
			pl1fx.volume = volume;
			pl2fx.volume = volume;
			flag.volume = volume;
			distThunder.volume = volume;
            pl1hit.volume = volume;
            pl2hit.volume = volume;
            pl1land.volume = volume;
            pl2land.volume = volume;
		}

		public void PlayHitFx(string id, bool isPlayer1)
		{
            int i = GetIntFromId(id);
            AudioFX fx = sounds.audioFxs[i];

            // isPlayer1 picks between the two players' channels, so each player's sounds interrupt
            // only their own.
            AudioSource s = (isPlayer1) ? pl1hit : pl2hit;
            s.clip = fx.clip;
            s.Play();
		}

		public void StopPlayerFx(bool isPlayer1)
		{
			AudioSource source = (isPlayer1) ? pl1fx : pl2fx;
			source.Stop();
		}

        public void PlayLandFX(string id, bool isPlayer1)
        {
            int i = GetIntFromId(id);
            AudioFX fx = sounds.audioFxs[i];

            AudioSource s = (isPlayer1) ? pl1land : pl2land;
            s.clip = fx.clip;
            s.Play();
        }

        public void PlayAnnounce(string id)
		{
			int i = GetIntFromId(id);
			AudioFX fx = sounds.audioFxs[i];

			announcer.clip = fx.clip;
			announcer.Play();
		}

		public void PlayFxGeneral(string id)
		{
			int i = GetIntFromId(id);
			AudioFX fx = sounds.audioFxs[i];

			fx_general.clip = fx.clip;
			fx_general.Play();
		}

		public void PlayPlayerFx(string id, bool isPlayer1)
		{
			int i = GetIntFromId(id);
			AudioFX fx = sounds.audioFxs[i];

			AudioSource source = (isPlayer1) ? pl1fx : pl2fx;
			source.clip = fx.clip;
			source.Play();
		}


		public void PlayFX(string id, bool isPlayer1)
		{
            int i = GetIntFromId(id);
            AudioFX fx = sounds.audioFxs[i];

            AudioSource source = (isPlayer1) ? pl1 : pl2;
			source.clip = fx.clip;
			source.Play();
		}

		public void PlayClipForStage(string id, bool loop)
		{
			int i = GetIntFromId(id);
			stageSound.clip = sounds.audioFxs[i].clip;
			stageSound.loop = loop;
			stageSound.Play();
		}

		/// <summary>
		/// Only stage music and the two player voice channels stop; the effect, hit, landing and
		/// announcer channels keep playing.
		/// </summary>
		public void StopMusic()
		{
			stageSound.Stop();
			pl1.Stop();
			pl2.Stop();
		}

		/// <summary>
		/// TryGetValue leaves r at 0 for an unknown id, so a misspelled id plays the first clip in
		/// the list; a null id throws.
		/// </summary>
		int GetIntFromId(string id)
		{
			int r = 0;
			audioFx.TryGetValue(id, out r);
			return r ;
		}
    }

	[System.Serializable]
	public class AudioFX
	{
		public string id;
		public AudioClip clip;
	}

}
