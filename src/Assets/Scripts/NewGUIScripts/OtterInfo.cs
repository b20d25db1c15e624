/*
 * Shows an account's email and coin balance from one parsed service record, turning "%40" back
 * into "@" and dropping semicolons; a missing key throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class OtterInfo : MonoBehaviour {
    public Text UsernameText;
    public Text CoinsText;
	//Sets information
    public void SetInfo(Dictionary<string, string> data)
    {
        UsernameText.text = data["e_mail"].Replace("%40","@");
        CoinsText.text = data["ottercoin_balance"].Replace(";", string.Empty);
    }
}
