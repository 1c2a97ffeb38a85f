using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// An idle animation of a character.
	/// </summary>
	public class TallenorRoleIdleAnimData
	{
		public TallenorRoleIdleAnimData(string pAnimName)
		{
			AnimName = pAnimName;
		}

		public string AnimName { get; private set; }
	}

	/// <summary>
	/// The idle animations that a character plays in a pose, the first one being its special one.
	/// </summary>
	public class TallenorRoleIdleAnimPlayerData
	{
		public TallenorRoleIdleAnimPlayerData(params TallenorRoleIdleAnimData[] pAnimDatas)
		{
			AnimDatas = pAnimDatas;
		}

		public TallenorRoleIdleAnimData[] AnimDatas { get; private set; }
	}

	/// <summary>
	/// The sound that goes with an idle animation.
	/// </summary>
	public class TallenorRoleIdleAnimAudioData
	{
		public TallenorRoleIdleAnimAudioData(string pAudioResourceName, bool pAudioIsLoop)
		{
			AudioResourceName = pAudioResourceName;
			AudioIsLoop = pAudioIsLoop;
		}

		public string AudioResourceName { get; private set; }
		public bool AudioIsLoop { get; private set; }
	}

	/// <summary>
	/// Plays a character's idle animations one after another on its Animation while enabled.
	/// </summary>
	public class TallenorRoleIdleAnimationPlayer : MonoBehaviour
	{
		private TallenorRoleIdleAnimPlayerData mAnimPlayerData;
		private int mCurrentIndex = -1;

		public string CurrentAnimName
		{
			get { return mAnimPlayerData != null && mCurrentIndex >= 0 ? mAnimPlayerData.AnimDatas[mCurrentIndex].AnimName : null; }
		}

		/// <summary>
		/// Takes the animations of a pose; pSwitchNow plays one at once, pIsSpecial starts with the pose's own one.
		/// </summary>
		public void UpdateAnimationDatas(TallenorRoleIdleAnimPlayerData pAnimPlayerData, bool pSwitchNow, bool pIsSpecial)
		{
			mAnimPlayerData = pAnimPlayerData;
			mCurrentIndex = -1;
			if (pSwitchNow)
			{
				SwitchAnimation(pIsSpecial);
			}
		}

		/// <summary>
		/// Plays the next idle animation, or the first one when pFromStart.
		/// </summary>
		public void SwitchAnimation(bool pFromStart)
		{
			if (!enabled || mAnimPlayerData == null || mAnimPlayerData.AnimDatas.Length == 0)
			{
				return;
			}
			mCurrentIndex = pFromStart ? 0 : (mCurrentIndex + 1) % mAnimPlayerData.AnimDatas.Length;
			Animation tAnimation = GetComponent<Animation>();
			if (tAnimation != null)
			{
				tAnimation.Play(mAnimPlayerData.AnimDatas[mCurrentIndex].AnimName);
			}
		}

		public void StopAnimation()
		{
			Animation tAnimation = GetComponent<Animation>();
			if (tAnimation != null)
			{
				tAnimation.Stop();
			}
		}

		private void Update()
		{
			Animation tAnimation = GetComponent<Animation>();
			if (mAnimPlayerData != null && tAnimation != null && !tAnimation.isPlaying)
			{
				SwitchAnimation(false);
			}
		}
	}

	/// <summary>
	/// A shadow that stays on the ground under the bone it follows.
	/// </summary>
	public class TallenorSceneObjectShadow : MonoBehaviour
	{
		public Transform followingRootTrans;
		public Vector3 targetScale = Vector3.one;
		public float mShadowPositionY;

		public float ShadowPositionY
		{
			get { return mShadowPositionY; }
			set { mShadowPositionY = value; }
		}

		private void LateUpdate()
		{
			if (followingRootTrans != null)
			{
				Vector3 tPosition = followingRootTrans.position;
				tPosition.y = transform.parent != null ? transform.parent.position.y + mShadowPositionY : mShadowPositionY;
				transform.position = tPosition;
			}
			transform.localScale = targetScale;
		}
	}
}
