/*
 * Public hooks on a child of a FallingProjectile that act on that parent. CloseCollider disables
 * its hit box, CloseProjectile also hides the parent object, StartFalling starts the drop, and
 * ShakeCamera_ triggers the shared camera shake.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    public class Project_Anim_Hook : MonoBehaviour
    {
        public void CloseCollider()
        {
            FallingProjectile fp = transform.GetComponentInParent<FallingProjectile>();
            if (fp != null)
            {
                fp.Close();
            }
        }

        public void CloseProjectile()
        {
            FallingProjectile fp = transform.GetComponentInParent<FallingProjectile>();
            if (fp != null)
            {
                fp.Close();
            }
            // GetComponentInParent above also searches this object itself, while this line always
            // acts on the direct parent, so a parent is required here.
            transform.parent.gameObject.SetActive(false);
        }

        public void StartFalling()
        {
            // This requires the direct parent to carry a FallingProjectile.
            transform.parent.gameObject.GetComponent<FallingProjectile>().move = true;
        }

        public void ShakeCamera_()
        {
            ShakeCamera.singleton.Shake();
        }
    }
}
