/*
 * A ScriptableObject asset whose only data is a serialized string array.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// 문자열 관리 클래스.
	/// </summary>
	public class TallenorStringHolder : ScriptableObject
	{
		#region ---------- public members ----------
		public string[]		content;
		#endregion ---------- public members ----------
	}
}
