using UnityEngine;

/// <summary>
/// Plays a pet's animations.
/// </summary>
public class GameAnimPlayerController : MonoBehaviour
{
}
