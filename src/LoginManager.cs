using UnityEngine;
using UnityFramework;

/// <summary>
/// Sign-in flow. OpenLoginPage stands in for the native sign-in page, which is not rebuilt: it
/// signs in the server's test account (ProxyPlayer.TestLogin), and the result is broadcast on 3005.
/// </summary>
public class LoginManager
{
    private static LoginManager _instance;

    public static LoginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LoginManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A login error (invalid or expired pauth) clears the login and opens the sign-in page, and
    /// gives true; callers then show nothing more. Every other code gives false.
    /// </summary>
    public bool DealLoginException(EERRORCODE code)
    {
        if (code != EERRORCODE.PAuthInvalid && code != EERRORCODE.LoginExpired)
        {
            return false;
        }
        Debug.Log("Login error " + code + ": signing in again");
        ProxyPlayer.Instance.Logout();
        OpenLoginPage();
        return true;
    }

    public void OpenLoginPage()
    {
        Debug.Log("Sign-in page (stand-in): signing in the test account");
        ProxyPlayer.Instance.TestLogin();
    }
}
