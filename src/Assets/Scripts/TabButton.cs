/*
 * Restyles a button as an active or inactive tab by applying one of two color sets to the button
 * and to its child text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TabButton : MonoBehaviour {

    public ButtonColorSet ActiveTabColorSet;
    public ButtonColorSet InactiveTabColorSet;

    /// <summary>
    /// Call this from the tab button script when clicked
    /// </summary>
    /// <param name="Active"></param>
    public void SetTabActivity(bool Active)
    {
        if(Active)
        {
            ApplyColorSet(ActiveTabColorSet);
        }
        else
        {
            ApplyColorSet(InactiveTabColorSet);
        }
    }

    /// <summary>
    /// Replaces the whole ColorBlock; the text color changes only if a child Text exists.
    /// </summary>
    private void ApplyColorSet(ButtonColorSet set)
    {
        Button TheButton = GetComponent<Button>();
        TheButton.colors = set.ColorBlock;
        Text ButtonText = TheButton.GetComponentInChildren<Text>();
        if(ButtonText != null)
        {
            ButtonText.color = set.TextColor;
        }
    }
}
