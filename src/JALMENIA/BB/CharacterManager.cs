/*
 * Holds the game's data tables (arcade progression, stages, characters and their movesets), with
 * lookups and index stepping over them. It also builds the character-specific projectile objects a
 * StateManager needs. A StateManager obtains its setup routine through AssignDelegate, and the
 * routine takes the StateManager it sets up. Each routine instantiates that character's prefabs,
 * passes the StateManager to the component's Init, stores the objects on the StateManager and sets
 * its character flags. Most projectiles start inactive under GameManager's destroyablesParent,
 * while Merkel's wave is attached to the camera and recorded in destroyThis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALMENIA.BB
{
	public class CharacterManager : MonoBehaviour 
	{
		public int progressionIndex;
		public ArcadeProgression[] progression;
		public int stageIndex;
		public Stages[] stages;

		public Character[] characters;
		public CharactersMoveset[] moves;

        public GameObject merkelProjectile;
        public GameObject lidnerProjectile1;
        public GameObject lidnerGrasshoper;
        public GameObject schultz_train;
        public GameObject merkelWave;
        public GameObject wagenTower;
        public GameObject gaulandProjectile;
        public GameObject gaulGnome;

        public static CharacterManager singleton;

        /// <summary>
        /// Holds objects that are not under destroyablesParent; Merkel_Init adds its
        /// camera-attached wave here.
        /// </summary>
        public List<GameObject> destroyThis = new List<GameObject>();

		void Awake()
		{
			singleton = this;
		}

		public Stages GetCurrentStage()
		{
			return stages[stageIndex];
		}

		public ArcadeProgression GetCurrentArcade()
		{
            return progression[progressionIndex];
		}

		/// <summary>
		/// Advances only while a later entry exists and reports whether it did; with three entries
		/// the index goes 0, 1, 2, then the method returns false and the index stays at 2.
		/// </summary>
		public bool LoadNextProgresion()
		{
			if (progressionIndex < progression.Length - 1)
			{
				progressionIndex++;
				return true;
			}
			return false;
		}

		public Stages GetNextStage(bool next)
		{
			if (next)
            {
                stageIndex++;
            }
			else
            {
                stageIndex--;
			}

			// Wraps in both directions: with four stages, next from 3 gives 0 and previous from 0
			// gives 3. This needs at least one stage, or the final array read fails.
			if (stageIndex > stages.Length - 1)
            {
                stageIndex = 0;
			}

			if (stageIndex < 0)
            {
                stageIndex = stages.Length - 1;
			}
			
            return stages[stageIndex];
		}

        /// <summary>
        /// Linear search that returns the first entry with a matching id, or null when none
        /// matches, so callers must handle null.
        /// </summary>
        public CharactersMoveset GetMoveset(string id)
        {
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i].id == id)
                {
                    return moves[i];
                }
            }
            return null;
        }

		public Character GetChar(string id)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				if (characters[i].id == id)
				{
					return characters[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Only indices 0 through 4 assign a routine; any other value leaves d as it was.
		/// </summary>
		public void AssignDelegate(ref StateManager.InitDelegate d, int i)
		{
            switch (i)
			{
				case 0:
                d = Merkel_Init;
				break;
				case 1:
                d = Lidner_Init;
                break;
                case 2:
                d = Schultz_Init;
                break;
                case 3:
                d = WagenInit;
                break;
                case 4:
                d = Gauland_Init;
                break;
			}
		}


		void Merkel_Init(StateManager st)
		{
            st.specialIsGrounded = true;
            //initialize merkel here.
            st.projectile = GameObject.Instantiate(merkelProjectile);
            // The prefab must carry this component, or GetComponent returns null and the Init call
            // throws.
            FallingProjectile fp = st.projectile.GetComponent<FallingProjectile>();
            fp.Init(st);
            st.fallingProjectile = fp;
            // Created inactive under destroyablesParent, so it stays hidden until something
            // activates it.
            st.projectile.gameObject.SetActive(false);
            st.projectile.transform.parent = GameManager.singleton.destroyablesParent.transform;

            // The wave stays active and moves with the camera, five units in front of it in local
            // space.
            st.projectile2 = GameObject.Instantiate(merkelWave);
            st.projectile2.transform.parent = CameraHolder.singleton.camTrans;
            st.projectile2.transform.localPosition = new Vector3(0, 0, 5);

            destroyThis.Add(st.projectile2);
            MerkelWave mw = st.projectile2.GetComponent<MerkelWave>();
            mw.Init(st);

            st.def_walkTimer = 0.35f;
            st.isMerkel = true;
		}

        /// <summary>
        /// Unlike the other routines, this one does not reparent the tower and sets no character
        /// flag on the StateManager.
        /// </summary>
        void WagenInit(StateManager st)
        {
            st.projectile = GameObject.Instantiate(wagenTower);
            WagenTower p = st.projectile.GetComponent<WagenTower>();
            p.Init(st);
            st.projectile.SetActive(false);
        }

        void Lidner_Init(StateManager st)
        {
            st.specialIsGrounded = true;
            //initialize lidner here
            st.projectile = GameObject.Instantiate(lidnerProjectile1);
            Projectile p = st.projectile.GetComponent<Projectile>();
            p.Init(st);
            st.projectile.gameObject.SetActive(false);
            st.projectile.transform.parent = GameManager.singleton.destroyablesParent.transform;

            //grashopper init
            st.projectile2 = GameObject.Instantiate(lidnerGrasshoper);
            Grasshoper g = st.projectile2.GetComponent<Grasshoper>();
            g.Init(st);
            st.projectile2.gameObject.SetActive(false);
            st.projectile2.transform.parent = GameManager.singleton.destroyablesParent.transform;

            st.isLidner = true;
        }

        void Schultz_Init(StateManager st)
        {
            st.projectile = GameObject.Instantiate(schultz_train);
            Train p = st.projectile.GetComponent<Train>();
            p.Init(st);
            st.projectile.gameObject.SetActive(false);
            st.projectile.transform.parent = GameManager.singleton.destroyablesParent.transform;
            st.isSchulz = true;
        }

        void Gauland_Init(StateManager st)
        {
            st.specialIsGrounded = true;

            st.projectile = GameObject.Instantiate(gaulandProjectile);
            Gnome g = st.projectile.GetComponent<Gnome>();
            g.Init(st);
            st.projectile.gameObject.SetActive(false);
            st.projectile.transform.parent = GameManager.singleton.destroyablesParent.transform;

            // The second Gauland object gets no Init call and is not reparented; it is only
            // created inactive.
            st.projectile2 = GameObject.Instantiate(gaulGnome);
            st.projectile2.SetActive(false);

            st.isGauland = true;
        }

	}
	

	[System.Serializable]
	public class Character
	{
		public string id;
		public int delegateId;
		public AnimatorOverrideController animatorController;
        public Sprite icon;
        public Sprite bigIcon;
		public Sprite outline_left;
		public Sprite outline_right;
		public Sprite cardleft;
		public Sprite cardRight;
		public Sprite stageName;
		public Sprite announcerName;
		public Sprite beat;
		public Sprite alternateWin;
		public Sprite dialog;
		public string[] ohs;
		public string nameFx;
		public string jumpFx;
		public string ko_fx;
		public string[] walk_fx;
        public string wins;
        public string hit;
        /// <summary>
        /// Defaults to "merkel_vs" unless a character sets its own value.
        /// </summary>
        public string vs_anim = "merkel_vs";
	}
	

	[System.Serializable]
	public class CharactersMoveset
	{
		public string id;
		public Moveset[] moveset;

		/// <summary>
		/// Returns the first move whose keyComb equals k, or null if the character has no move for
		/// that combination.
		/// </summary>
		public Moveset GetMoveset(KeyComb k)
		{
			for (int i = 0; i < moveset.Length; i++)
			{
				if (moveset[i].keyComb == k)
				{
					return moveset[i];
				}
			}
			return null;
		}
	}
	

	[System.Serializable]
	public class Stages
	{
		public string levelName;
		public Sprite stageThumb;
		public string music;
	}
	
	[System.Serializable]
	public class Moveset
	{
		public KeyComb keyComb;
		/// <summary>
		/// Field initializers give new moves 5 damage and 0.5 i_frames unless they are set
		/// otherwise.
		/// </summary>
		public int damage = 5;
		public float i_frames = 0.5f;
		public bool dontAddPush;
        public string[] sound_fx;
	}
}
