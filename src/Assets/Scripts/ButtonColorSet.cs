using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a button's state colours with its label colour, editable in the inspector.
/// </summary>
[Serializable]
public struct ButtonColorSet
{
    public ColorBlock ColorBlock;
    public Color TextColor;
}
