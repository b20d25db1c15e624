/*
 * Gates a window behind a password that a web service checks. The password's MD5 hash is posted,
 * and the window is hidden only if the reply is exactly "true".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;



public class PRHandler : MonoBehaviour {
    public GameObject PRWindow;
    public InputField PassInput;
    public GameObject ErrorText;
    /// <summary>
    /// This is static, so after one success every later PRHandler destroys itself on Start, for
    /// example after a scene reload.
    /// </summary>
    private static bool _AlreadyClearedPassword;
    void Start()
    {
        if (_AlreadyClearedPassword)
        {
            Destroy(gameObject);
        }
    }
    public void SubmitPRrequest()
    {
        StartCoroutine(_SubmitPRrequest(PassInput.text));
    }

    private IEnumerator _SubmitPRrequest(string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("PasswordHash", WebCallUtils.MD5Hash(password));
        form.AddField("Service", "PR_ACCESS");

        WWW serviceCall = new WWW("http://access-service.example/praccess/praccess.php", form);

        yield return serviceCall;

        if (serviceCall.error != null)
        {
            // A network error ends the coroutine with this exception, and the error text is not
            // shown.
            throw new System.Exception("Unable to determine password");
        }

        print("Service call: " + serviceCall.text);

        if (serviceCall.text == "true")
        {
            PRWindow.SetActive(false);
            _AlreadyClearedPassword = true;
        }
        else
        {
            ErrorText.SetActive(true);
        }

    }
}
