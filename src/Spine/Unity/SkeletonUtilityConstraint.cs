using UnityEngine;

namespace Spine.Unity {
	/// <summary>Base class for SkeletonUtility constraints. It registers itself with the SkeletonUtility found in its parents.</summary>
	[RequireComponent(typeof(SkeletonUtilityBone))]
	[ExecuteInEditMode]
	public abstract class SkeletonUtilityConstraint : MonoBehaviour {
		protected SkeletonUtilityBone utilBone;
		protected SkeletonUtility skeletonUtility;

		public abstract void DoUpdate ();

		/// <summary>
		/// This also runs in the editor. It needs a SkeletonUtility on this object or one of its
		/// parents, or the registration call fails.
		/// </summary>
		protected virtual void OnEnable () {
			utilBone = GetComponent<SkeletonUtilityBone>();
			skeletonUtility = transform.GetComponentInParent<SkeletonUtility>();
			skeletonUtility.RegisterConstraint(this);
		}

		protected virtual void OnDisable () {
			// Unregisters from the helper found in OnEnable.
			skeletonUtility.UnregisterConstraint(this);
		}

	}
}
