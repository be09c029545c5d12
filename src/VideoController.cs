using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Plays a lesson video. The device's video player is not rebuilt: this stand-in prints what it
/// is asked, fetches the file, takes the clip's length from it (an MP4's mvhd box) and runs the
/// clip's clock while playing. Time and Duration are seconds; both are 0 until prepared.
/// </summary>
public class VideoController : MonoBehaviour
{
    private Callback _onPrepared;
    private Callback _onFinished;

    public float Time { get; private set; }
    public float Duration { get; private set; }
    public bool IsPlaying { get; private set; }

    public void AddOnPreparedCallback(Callback onPrepared)
    {
        _onPrepared += onPrepared;
    }

    public void AddOnFinishedCallback(Callback onFinished)
    {
        _onFinished += onFinished;
    }

    /// <summary>
    /// A clip that cannot be fetched or read is never prepared. The stand-in fetches the file
    /// whatever isStream says and plays only on Play (its one caller passes autoPlay false).
    /// </summary>
    public void Prepare(string url, bool autoPlay, bool isStream)
    {
        Debug.Log("Video (stand-in): prepare " + url);
        StartCoroutine(IE_Prepare(url));
    }

    /// <summary>Plays from the current time once prepared.</summary>
    public void Play()
    {
        if (Duration > 0 && !IsPlaying)
        {
            Debug.Log("Video (stand-in): play at " + Time.ToString("0.0"));
            IsPlaying = true;
        }
    }

    public void Pause()
    {
        if (IsPlaying)
        {
            Debug.Log("Video (stand-in): pause at " + Time.ToString("0.0"));
            IsPlaying = false;
        }
    }

    /// <summary>normalized: the fraction of the clip, 0 to 1.</summary>
    public void Seek(float normalized)
    {
        Time = normalized * Duration;
        Debug.Log("Video (stand-in): seek to " + Time.ToString("0.0"));
    }

    private void Update()
    {
        if (!IsPlaying)
        {
            return;
        }
        Time = System.Math.Min(Time + UnityEngine.Time.deltaTime, Duration);
        if (Time >= Duration)
        {
            IsPlaying = false;
            Debug.Log("Video (stand-in): finished");
            if (_onFinished != null)
            {
                _onFinished();
            }
        }
    }

    private IEnumerator IE_Prepare(string url)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        Duration = request.isNetworkError ? 0 : ClipLength(request.downloadHandler.data);
        if (Duration <= 0)
        {
            Debug.LogError("Video (stand-in): no clip at " + url);
            yield break;
        }
        if (_onPrepared != null)
        {
            _onPrepared();
        }
    }

    /// <summary>The duration over the time scale of the movie header (mvhd, version 0); 0 when there is none.</summary>
    private static float ClipLength(byte[] data)
    {
        for (int i = 4; i + 24 <= data.Length; i++)
        {
            if (data[i] == 'm' && data[i + 1] == 'v' && data[i + 2] == 'h' && data[i + 3] == 'd')
            {
                uint timeScale = BigEndian(data, i + 16);
                return timeScale == 0 ? 0 : (float)BigEndian(data, i + 20) / timeScale;
            }
        }
        return 0;
    }

    private static uint BigEndian(byte[] data, int at)
    {
        return (uint)(data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]);
    }
}
