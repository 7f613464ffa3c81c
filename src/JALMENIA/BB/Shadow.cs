/*
 * Keeps a shadow at a fixed ground height under the target set by Init, scaling it with the
 * target's vertical distance from height 1.27.
 */
using UnityEngine;

namespace JALMENIA.BB
{
	public class Shadow :MonoBehaviour {
		 public Animator anim;
		 public Transform target;

		 Transform mTransform;

		public void Init(StateManager st){
			target = st.transform;
			mTransform = transform;
		}

		void Update(){
			if (target == null) {
				return;
			}
			if (mTransform == null) {
				mTransform = transform;
			}

			Vector3 s = target.localScale;
			Vector3 p = target.transform.position;
			p.y = -0.058f;
			Vector3 zero = target.transform.position;
			zero.y = 1.27f;
			float d = Vector3.Distance (zero, target.transform.position);
			if (d == 0) {
				d = .001f;
			}
			// ratio is |y − 1.27| / 1.27, so a target at y 0 gives 1 and one at y 0.635 gives 0.5.
			// The y offset uses ratio before the 0.43 floor is applied; only the scale is floored.
			float ratio = d/ (1.27f);
			 p.y = -0.058f * ratio;
			if (ratio < .43f) {
				ratio = .43f;
			}
			s *= ratio;
			mTransform.localScale = s;
			mTransform.position = p;
		}


	}

}
