/*
 * Holds two GameObject references, a tab button and its container, serializable so Unity can show
 * and set them in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public struct TabControlPair
{
    public GameObject TabButton;
    public GameObject TabContainer;
}
