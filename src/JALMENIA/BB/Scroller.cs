/*
 * Moves its object sideways by speed every frame and wraps it to the opposite edge once local x
 * passes max or -max.
 */
using UnityEngine;

namespace JALMENIA.BB
{
	public class Scroller : MonoBehaviour {
		public float max = 2.84f;
		public float speed = .05f;

		void Update () {

			Vector3 p = transform.localPosition;
			p.x += speed;
			if (p.x > max) {
				p.x = -max; 
			}

			if (p.x < -max) {
				p.x = max; 
			}

			transform.localPosition = p;
		
		}
	}
}
