/*
 * Keeps tab button and container pairs; clicking a button shows only its container and restyles
 * every button through TabButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabControl : MonoBehaviour {
    public List<TabControlPair> Tabs;
    public TabControlPair ActiveTab;

	// Use this for initialization
	void Start () 
    {
	    // With no button set, defaults to the first tab; an empty list throws.
	    if(ActiveTab.TabButton == null)
        {
            ActiveTab = Tabs[0];
        }
	}

    private void SetTabActive(TabControlPair tab, bool active)
    {
        tab.TabContainer.SetActive(active);
        tab.TabButton.GetComponent<TabButton>().SetTabActivity(active);
    }

    public void ActivateTab(GameObject TabButton)
    {
        foreach(TabControlPair NTab in Tabs)
        {
            // A button missing from the list hides every tab.
            SetTabActive(NTab, TabButton == NTab.TabButton);
        }
    }
}
