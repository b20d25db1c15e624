using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class OtterCoinHandler : MonoBehaviour {
    public TabControl TabsControl;
    public InputField RegisterUsername;
    public InputField RegisterPassword;
    public InputField RegisterConfirmPassword;
    public Button LoginButton;
    public Button RegisterButton;

    public GameObject LoginForm;
    public GameObject RegisterForm;
    public InputField LoginUserName;
    public InputField LoginPassword;

    public GameObject AccountInfo;
	
    public static string OtterSystemURL = "http://coin-service.example/coinsystem/coinsystem.php";
    public GameObject NotificationPrefab;


	// Use this for initialization
	void Start () {
        print("Saved otter username: " + PlayerPrefs.GetString("SavedOtterUser"));
        if (PlayerPrefs.GetString("SavedOtterUser") != string.Empty)
        {
            Invoke("SetSavedUsername",.5f);
        }
	}

    private void SetSavedUsername()
    {
        print("name: " + gameObject.name);
        TabsControl.ActivateTab(LoginButton.gameObject);
        LoginUserName.text = PlayerPrefs.GetString("SavedOtterUser");
        LoginPassword.text = PlayerPrefs.GetString("SavedPassword");
    }

    // Update is called once per frame
	void Update () {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            CloseCoinWindow();
        }

        //Debug to add coin//
#if UNITY_EDITOR
        if (Input.GetKeyUp(KeyCode.Home))
        {
            var handler = FindObjectOfType<OtterCoinHandler>();
            if (handler != null)
            {
                Instantiate(NotificationPrefab);
                PlayerPrefs.SetInt("PendingCoins", PlayerPrefs.GetInt("PendingCoins") + 1);
                handler.AddCoin(1);
                print("Add coin");
            }
        }
#endif

    }

    private void PeriodicRefresh()
    {
    }

    public void CloseCoinWindow()
    {
        if (GetComponent<Canvas>().enabled)
        {
            gameObject.GetComponent<Canvas>().enabled = false;
            Welsato.Tracking.SendEvent("OtterCoin", "CloseCoinWindow");
            GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(
                        new EventHitBuilder()
                          .SetEventCategory("OtterCoin")
                          .SetEventAction("CloseCoinWindow"));
        }
    }


    public void OpenCoinWindow()
    {
        print("Open Coin Window");
        gameObject.GetComponent<Canvas>().enabled = true;
        StartCoroutine(GetAccountInfo(LoginUserName.text, LoginPassword.text));
        Welsato.Tracking.SendEvent("OtterCoin", "OpenCoinWindow");
        GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(
                    new EventHitBuilder()
                      .SetEventCategory("OtterCoin")
                      .SetEventAction("OpenCoinWindow"));

        Welsato.Tracking.SendScreenView("OtterCoin", null);
        GoogleAnalyticsHandler.GoogleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName("OtterCoin"));
    }

    public void SubmitRegistrationClick()
    {
        if (!ValidEmail(RegisterUsername.text))
        {
            print("Invalid email");
            return;
        }
        if (RegisterPassword.text.Length < 5)
        {
            print("Password too short");
            return;
        }

        if (RegisterPassword.text != RegisterConfirmPassword.text)
        {
            print("Password not matching");
            return;
        }


        StartCoroutine(SubmitRegistration(RegisterUsername.text, RegisterPassword.text));
    }

    public void LoginClick()
    {
        if (!ValidEmail(LoginUserName.text))
        {
            print("Invalid email");
            return;
        }
        if (LoginPassword.text.Length < 5)
        {
            print("Password too short");
            return;
        }

        StartCoroutine(GetAccountInfo(LoginUserName.text, LoginPassword.text));
    }

    public void AddCoin(int coinAddition)
    {
        print("Coin addition: " + coinAddition);
        StartCoroutine(AddCoinService(LoginUserName.text, LoginPassword.text, coinAddition));
    }

    #region Webservice calls

    private IEnumerator AddCoinService(string username, string password, int coinAddition)
    {
        WWWForm form = new WWWForm();
        form.AddField("EMail", username);
        form.AddField("PasswordHash", WebCallUtils.MD5Hash(password));
        form.AddField("CoinAddition", coinAddition.ToString());
        form.AddField("Service", "ADD_COIN");

        WWW serviceCall = new WWW(OtterSystemURL, form);

        print("yield for coin addition service");

        yield return serviceCall;

        print("SERVICE RESULT: " + serviceCall.text);

        if (serviceCall.error != null)
        {
            throw new System.Exception("Unable to add coin");
        }

        ParseWebserviceResult(serviceCall.text);
        print("CoinAdded");

        PlayerPrefs.SetInt("PendingCoins", 0);
    }

    private bool ValidEmail(string candidate)
    {
        return true;
    }

    private IEnumerator SubmitRegistration(string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("EMail", username);
        form.AddField("PasswordHash", WebCallUtils.MD5Hash(password));
        form.AddField("Service", "REGISTER");

        WWW serviceCall = new WWW(OtterSystemURL, form);

        yield return serviceCall;

        print("SERVICE RESULT: " + serviceCall.text);

        if (serviceCall.error != null)
        {
            throw new System.Exception("Unable to register");
        }

        LoginUserName.text = RegisterUsername.text;
        LoginPassword.text = RegisterPassword.text;
        LoginClick();

        Welsato.Tracking.SendEvent("OtterCoin", "Registration");
        GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(
                    new EventHitBuilder()
                      .SetEventCategory("OtterCoin")
                      .SetEventAction("Registration"));

    }

    private IEnumerator GetAccountInfo(string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("EMail", username);
        form.AddField("PasswordHash", WebCallUtils.MD5Hash(password));
        form.AddField("Service", "ACCOUNT_INFO");

        WWW serviceCall = new WWW(OtterSystemURL, form);

        yield return serviceCall;

        print("SERVICE RESULT: " + serviceCall.text);

        if (serviceCall.error != null)
        {
            throw new System.Exception("Unable to register");
        }

        try
        {
            SetAccountData(ParseWebserviceResult(serviceCall.text)[0]);
            print("pending coins " + PlayerPrefs.GetInt("PendingCoins"));
            if (PlayerPrefs.GetInt("PendingCoins") > 0)
            {
                AddCoin(PlayerPrefs.GetInt("PendingCoins"));
            }

            Welsato.Tracking.SendEvent("OtterCoin", "GetAccountInfo");
            GoogleAnalyticsHandler.GoogleAnalytics.LogEvent(
                        new EventHitBuilder()
                          .SetEventCategory("OtterCoin")
                          .SetEventAction("GetAccountInfo"));
        }
        catch (System.Exception e)
        {
            print(e.Message);
        }


    }


    private void SetAccountData(Dictionary<string, string> retrievedData)
    {
        print("SetAccountData  call with a retrieved data in a set of " + retrievedData.Count);
        LoginForm.SetActive(false);
        RegisterForm.SetActive(false);
        AccountInfo.SetActive(true);
        AccountInfo.GetComponent<OtterInfo>().SetInfo(retrievedData);
        LoginButton.gameObject.SetActive(false);
        RegisterButton.gameObject.SetActive(false);

        PlayerPrefs.SetString("SavedOtterUser",LoginUserName.text);
        PlayerPrefs.SetString("SavedPassword",LoginPassword.text);
    }

    /// <summary>
    /// /Parses a webservice return value into a KeyValue pair dictionary
    /// </summary>
    /// <param name="resultText">The plaintext returned the webservice</param>
    /// <returns>A dictionary containing the key value pairs inside the result code. In order to have separated Key-Value pairs there is always one.</returns>
    public static List<Dictionary<string, string>> ParseWebserviceResult(string resultText)
    {
        var retrievedData = new List<Dictionary<string, string>>();

        string[] resultCodeAndData = resultText.Split(':');

        if (resultCodeAndData.Length < 2)
        {
            throw new System.Exception("No status message returned in the service code: " + resultText);
        }
        if (resultCodeAndData.Length > 2)
        {
            throw new System.Exception("Malformed (multiple) status message in webservice: " + resultText);
        }

        string resultCode = resultCodeAndData[0];
        switch (resultCode)
        {
            case "OK":
                break;
            case "ERROR":
                throw new System.Exception("Webservice Error: " + resultCodeAndData[1]);
            default:
                break;
        }
        string serviceReturnData = resultCodeAndData[1];

        var ReturnedElements = serviceReturnData.Split('?');

        foreach (var element in ReturnedElements)
        {
            var keyValuePairs = element.Split(',');
            var resultingElement = new Dictionary<string, string>();
            foreach (var keyValuePair in keyValuePairs)
            {
                var keyval = keyValuePair.Split('=');
                resultingElement.Add(keyval[0], keyval[1]);
            }
            retrievedData.Add(resultingElement);
        }

            return retrievedData;
    }

    #endregion
}
