using UnityEngine;

/// <summary>
/// Marks the pre-game canvas, which the menus find by this type
/// </summary>
public class PreGameUI : MonoBehaviour
{
}
