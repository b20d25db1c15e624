using UnityEngine;

public class OtterCoinNotification : MonoBehaviour {
    private OtterCoinHandler CoinHandlerRef;
	// Use this for initialization
	void Start () {
        CoinHandlerRef = FindObjectOfType<OtterCoinHandler>();
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OtterCoinNotificationClick()
    {
        CoinHandlerRef.OpenCoinWindow();
    }
}
