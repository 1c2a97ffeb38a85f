using UnityEngine;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// A character that takes part in a scene's animation flow.
	/// </summary>
	public class TallenorAnimationFlowRole
	{
		public TallenorAnimationFlowRole(GameObject pRoleObject, string pRootBoneName)
		{
			RoleObject = pRoleObject;
			RootBoneName = pRootBoneName;
		}

		public GameObject RoleObject { get; private set; }
		public string RootBoneName { get; private set; }

		public Animation RoleAnimation
		{
			get { return RoleObject.GetComponent<Animation>(); }
		}
	}

	/// <summary>
	/// A clip of a role in a scene's animation flow.
	/// </summary>
	public class TallenorSceneRoleAnimFlowClipInfo
	{
	}

	/// <summary>
	/// Plays the animation flow of a scene's roles.
	/// </summary>
	public class TallenorSceneRoleAnimationFlowController : MonoBehaviour
	{
	}

	/// <summary>
	/// Keeps an object at a target's position.
	/// </summary>
	public class TallenorSceneObjectFollow : MonoBehaviour
	{
	}
}
