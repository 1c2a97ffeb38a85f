using UnityEngine;

/// <summary>
/// The face feature and the preset that a role icon applies.
/// </summary>
public class RoleItemData : MonoBehaviour
{
	public RoleTypes RoleType;
	public int index;
}
