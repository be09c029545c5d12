using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityFramework;

/// <summary>
/// Runs HTTP requests as coroutines on CoroutineManager. Global, so that a file importing
/// UnityEngine.Networking and UnityFramework still finds it unqualified.
/// </summary>
public class NetworkManager
{
    private static NetworkManager _instance;

    public static NetworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NetworkManager();
            }
            return _instance;
        }
    }

    public void HttpAction(HttpHandle handle)
    {
        CoroutineManager.Instance.StartCoroutine(IE_HttpAction(handle));
    }

    /// <summary>
    /// Sends a command of the server protocol: a POST of the form to ServerUrl + cmd. The reply
    /// is read with CmdRequestData.GetResultData.
    /// </summary>
    public void SendCmd(string cmd, Dictionary<string, string> form, Callback<HttpHandle> onDone)
    {
        HttpHandle handle = new HttpHandle(ConfigManager.Instance.ServerUrl + cmd, onDone, EHTTPACTIONHANDLETYPE.POST);
        handle.Form = form;
        HttpAction(handle);
    }

    private IEnumerator IE_HttpAction(HttpHandle handle)
    {
        UnityWebRequest request = handle.ActionType == EHTTPACTIONHANDLETYPE.POST
            ? UnityWebRequest.Post(handle.Url, handle.Form ?? new Dictionary<string, string>())
            : UnityWebRequest.Get(handle.Url);
        yield return request.SendWebRequest();
        if (request.isNetworkError)
        {
            Debug.Log("Http request failed: " + handle.Url);
            handle.Finish(EHTTPHANDLESTATE.FAIL, "");
        }
        else if (handle.ActionType == EHTTPACTIONHANDLETYPE.LOADFILE)
        {
            // The file is complete and closed before the callback hashes or moves it.
            EHTTPHANDLESTATE state = EHTTPHANDLESTATE.DONE;
            try
            {
                string file = Path.Combine(handle.Path, handle.FileName);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, request.downloadHandler.data);
            }
            catch (IOException)
            {
                state = EHTTPHANDLESTATE.FAIL;
            }
            handle.Finish(state, "");
        }
        else
        {
            handle.Finish(EHTTPHANDLESTATE.DONE, request.downloadHandler.text);
        }
        request.Dispose();
    }
}
