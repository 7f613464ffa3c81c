/*
 * Picks the AI's next behavior by weighted random choice. Each call rescores every configured
 * behavior from the handler's distance to its target, time since its last attack, health and
 * crouch state. It then draws a number below the summed score and walks the list to find whose
 * share the number falls in. The scoring methods write each score back into the behavior's weight
 * field, and the draw reads those fields, so scoring must run before selection within the same
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALMENIA.BB
{

	public class AIManager : MonoBehaviour 
	{
		public AIBehavior[] behaviors;

        /// <summary>
        /// Maps each behaviorId string to the case number CalculateWeight switches on; a new
        /// behavior needs both an entry here and a matching case there.
        /// </summary>
        Dictionary<string, int> behavior_id = new Dictionary<string, int>();
		public static AIManager singleton;
		void Awake()
		{
			singleton = this;
			behavior_id.Add("closeGap", 0);
			behavior_id.Add("raiseGap", 1);
			behavior_id.Add("doNothing", 2);
            behavior_id.Add("jump", 3);
            behavior_id.Add("attackNormal", 4);
            behavior_id.Add("crouch", 5);
        }
		
		/// <summary>
		/// Returns -1 for a null or unknown key, which falls through CalculateWeight's switch to a
		/// weight of 0.
		/// </summary>
		int StringToIndex(string key)
		{
			int ret = -1;
			if (key == null || !behavior_id.TryGetValue(key, out ret))
			{
				ret = -1;
			}
			return ret;
		}
		
		/// <summary>
		/// Writes the chosen index into the caller's variable as well as returning the matching
		/// entry.
		/// </summary>
		public AIBehavior GetBehavior(AIHandler ai, ref int index)
		{
			index = GetBehaviorIndex(ai);
			return behaviors[index];
		}
		
		public int GetBehaviorIndex(AIHandler ai)
		{
			// If every weight is zero, v is 0, no running sum exceeds it, and this default of
			// index 0 is returned.
			int newBehavior = 0;
			int totalWeight = 0;
			for (int i = 0; i < behaviors.Length; i++)
			{
				int w = CalculateWeight(behaviors[i], ai);
				totalWeight += w;
			}
            // The upper bound is exclusive, so v runs 0..totalWeight - 1 and always falls in one
            // entry's share. With weights 50, 15, 20, v may be 0..84.
            int v = Random.Range(0, totalWeight);
			int candWeight = 0;
			for (int i = 0; i < behaviors.Length; i++)
			{
				// Zero-weight entries are skipped so they can never be chosen. For example, with
				// weights 50, 15, 20 and v = 60, the running sums are 50 and then 65, so index 1
				// is picked.
				if (behaviors[i].weight == 0)
				{
					continue;
				}

				candWeight += behaviors[i].weight;
				if (candWeight > v)
				{
					newBehavior = i;
					break;
				}
			}

			return newBehavior;
		}
		
		int CalculateWeight(AIBehavior b, AIHandler ai)
		{
			switch (StringToIndex(b.behaviorId))
			{
				case 0:
				return w_CloseGap(b, ai);
				case 1:
				return w_RaiseGap(b, ai);
				case 2:
				return w_DoNothing(b, ai);
                case 3:
                return w_Jump(b, ai);
                case 4:
                return w_AttackNormal(b, ai);
                case 5:
                return w_Crouch(b, ai);
			}

            return 0;
		}
        int w_AttackNormal(AIBehavior b, AIHandler ai)
        {
            // Example: a distance of 0.3 scores 120, but more than 3 seconds without attacking
            // replaces either value with 180.
            if (ai.distanceFromTarget < 0.5f)
                b.weight = 120;
            else
                b.weight = 60;

            if (ai.timeSincelastAttack > 3)
                b.weight = 180;

            return b.weight;
        }

		int w_CloseGap(AIBehavior b, AIHandler ai)
		{
			if (ai.distanceFromTarget > 1)
			{
				b.weight = 50;
			}
			else
			{
				b.weight = 0;
			}
			return b.weight;
		}
		
		int w_RaiseGap(AIBehavior b, AIHandler ai)
		{
			if (ai.distanceFromTarget > 3)
			{
				b.weight = 0;
			}
			else
			{
				b.weight = 15;
			}


			// Low health raises the retreat score: at distance 2 and health 40 it becomes 15 + 15
			// = 30.
			if (ai.states.health < 50)
			{
				b.weight += 15;
			}

			return b.weight;
		}

		int w_DoNothing(AIBehavior b, AIHandler ai)
		{
            b.weight = 20;

            return b.weight;
		}

        int w_Jump(AIBehavior b, AIHandler ai)
        {
            b.weight = 25;
            // Jump and crouch both drop to zero while the character is already crouching.
            if (ai.states.crouching) b.weight = 0;

            return b.weight;
        }

        int w_Crouch(AIBehavior b, AIHandler ai)
        {
            b.weight = 25;
            if (ai.states.crouching) b.weight = 0;

            return b.weight;
        }

    }

    [System.Serializable]
	public class AIBehavior
	{
		public string behaviorId;
		public int weight;
		public float minLife; 
		public float maxLife;

		public bool waitForAnim;


        /// <summary>
        /// Random.Range on floats includes both ends, so the result lies between minLife and
        /// maxLife inclusive.
        /// </summary>
        public float GetLife()
		{
			return Random.Range(minLife, maxLife);
		}
	}
}
