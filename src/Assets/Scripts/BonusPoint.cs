/*
 * Builds reason plus signed points, for example "Combo" and 5 give "Combo+5", while -3 gives "-3".
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusPoint : MonoBehaviour
{

	public Text BonusText;

	public void SetText(int Points, string reason = "")
	{
		BonusText.text = reason + (Points >= 0 ? "+" : string.Empty) + Points.ToString();
	}
}
