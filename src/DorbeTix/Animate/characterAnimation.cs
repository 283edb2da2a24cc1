/*
 * Caches the base layer's current animator state in every Update, so isState can test it by name
 * without querying the animator again.
 */
using UnityEngine;

namespace DorbeTix.Animate
{
	public class characterAnimation : MonoBehaviour 
	{
		public AnimatorStateInfo stateInfo;
		public Animator animate;

		void Update()
		{
			stateInfo = animate.GetCurrentAnimatorStateInfo(0);
		}

		public bool isState(string stateName)
		{
			return stateInfo.IsName(stateName);
		}
	}
}
