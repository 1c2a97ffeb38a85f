using System;
using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Shows and hides a UI panel through its appear and disappear coroutine functions, or else through its
	/// animation clips, and reports when each has finished.
	/// </summary>
	[AddComponentMenu("RenreRia/Global Common/UI/Transition Player")]
	public class TallenorUITransitionPlayer : MonoBehaviour
	{
		private enum TransitionStatus
		{
			Hided,
			Appearing,
			Showed,
			Disappearing,
		}

		public string appearAnimationClip;
		public string disappearAnimationClip;

		/// <summary>
		/// Coroutine functions that play a transition themselves; they are given the normalized start time
		/// and call the end action once done.
		/// </summary>
		public Func<float, Action, IEnumerator> appearCoroutneFunc;
		public Func<float, Action, IEnumerator> disappearCoroutneFunc;

		public event Action<TallenorUITransitionPlayer> onUIAppeared;
		public event Action<TallenorUITransitionPlayer> onUIDisappeared;

		private TransitionStatus mStatus = TransitionStatus.Hided;

		public bool IsShowed
		{
			get { return mStatus == TransitionStatus.Showed; }
		}

		public bool IsHided
		{
			get { return mStatus == TransitionStatus.Hided; }
		}

		public void Appear()
		{
			if (mStatus == TransitionStatus.Appearing || mStatus == TransitionStatus.Showed)
			{
				return;
			}
			StopAllCoroutines();
			StartCoroutine(PlayTransition(true));
		}

		public void Disappear()
		{
			if (mStatus == TransitionStatus.Disappearing || mStatus == TransitionStatus.Hided)
			{
				return;
			}
			StopAllCoroutines();
			StartCoroutine(PlayTransition(false));
		}

		private IEnumerator PlayTransition(bool pAppear)
		{
			mStatus = pAppear ? TransitionStatus.Appearing : TransitionStatus.Disappearing;
			Func<float, Action, IEnumerator> tFunc = pAppear ? appearCoroutneFunc : disappearCoroutneFunc;
			string tClipName = pAppear ? appearAnimationClip : disappearAnimationClip;
			Animation tAnimation = GetComponent<Animation>();
			if (tFunc != null)
			{
				bool tFinished = false;
				StartCoroutine(tFunc(0f, () => { tFinished = true; }));
				while (!tFinished)
				{
					yield return null;
				}
			}
			else if (tAnimation != null && !string.IsNullOrEmpty(tClipName) && tAnimation.GetClip(tClipName) != null)
			{
				tAnimation.Play(tClipName);
				while (tAnimation.IsPlaying(tClipName))
				{
					yield return null;
				}
			}
			else
			{
				yield return null;
			}

			mStatus = pAppear ? TransitionStatus.Showed : TransitionStatus.Hided;
			Action<TallenorUITransitionPlayer> tEvent = pAppear ? onUIAppeared : onUIDisappeared;
			if (tEvent != null)
			{
				tEvent(this);
			}
		}
	}
}
