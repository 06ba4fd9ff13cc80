using UnityEngine;

/// <summary>
/// Marks a trailer that a bus can hook (Player.HookTrailer); it holds no data of its own.
/// </summary>
public class Trailer : MonoBehaviour
{
}
