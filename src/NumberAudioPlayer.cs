/*
 * Speaks integers from 0 to 999 by chaining clips. The serialized array is indexed by digit for 0
 * to 9; index 10 is used after a tens digit and index 11 after a hundreds digit. Play stops any
 * current playback, builds the clip list, returns the sum of the clip lengths as the duration and
 * starts a coroutine that plays the clips back to back. Stop ends both the coroutine and the
 * AudioManager sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 数字音频播放
/// </summary>
public class NumberAudioPlayer : MonoBehaviour
{
    private const int TEN_AUDIO_INDEX = 10;
    [SerializeField]    //数字音频资源列表
    private AudioClip[]  _numberAudios;
   
    private Coroutine _audioGroupPlayCor;  //数字音频组播的协程

    /// <summary>
    /// Unloads the audio data of every clip in the array when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_numberAudios != null)
        {
            for (int i = 0; i < _numberAudios.Length; i++)
            {
                _numberAudios[i].UnloadAudioData();
            }
            _numberAudios = null;
        }
    }

    /// <summary>
    /// 播放数字音频，最多1000以内
    /// </summary>

    public float Play(int number)
    {
        // 0 to 10 each have a single clip, played without a coroutine.
        if (number >=0 && number <= TEN_AUDIO_INDEX)
        {
            Stop();
            AudioClip clip = _numberAudios[number];
            AudioManager.Instance.PlaySound(clip);
             
            return clip.length;
        }
        else if (number < 20)
        {
            // 11 to 19 are spoken as the tens clip followed by the units digit, so 15 gives clips
            // 10 and 5.
            Stop();
            float duration = 0;

            List<AudioClip> clips = new List<AudioClip>();
            clips.Add(_numberAudios[TEN_AUDIO_INDEX]);

            int itemValue = number % 10;
            clips.Add(_numberAudios[itemValue]);

            for (int i = 0; i < clips.Count; i++)
            {
                duration += clips[i].length;                
            }

            _audioGroupPlayCor = StartCoroutine(IE_AudioGroupPlay(clips));

            return duration;
        }
        else if (number < 1000)
        {
            Stop();
            float duration = 0;

            List<AudioClip> clips = new List<AudioClip>();

            // For example, 305 gives hundreds 3, tens 0 and units 5.
            int hValue = number / 100 % TEN_AUDIO_INDEX;
            int tValue = number / TEN_AUDIO_INDEX % TEN_AUDIO_INDEX;
            int iValue = number % TEN_AUDIO_INDEX;

            if (hValue > 0)
            {
                clips.Add(_numberAudios[hValue]);
                clips.Add(_numberAudios[11]);

                // 340 plays clips 3, 11, 4, 10, and 347 adds 7 at the end.
                if (tValue > 0)
                {
                    clips.Add(_numberAudios[tValue]);
                    clips.Add(_numberAudios[TEN_AUDIO_INDEX]);

                    if (iValue > 0)
                    {
                        clips.Add(_numberAudios[iValue]);
                    }
                }
                else
                {
                    // A zero tens digit between a hundreds digit and a non-zero units digit
                    // inserts clip 0, so 305 plays 3, 11, 0, 5, while 300 plays only 3, 11.
                    if (iValue > 0)
                    {
                        clips.Add(_numberAudios[0]);
                        clips.Add(_numberAudios[iValue]);
                    }
                }
            }
            else
            {
                // Two-digit numbers from 20 up: 47 plays 4, 10, 7.
                clips.Add(_numberAudios[tValue]);
                clips.Add(_numberAudios[TEN_AUDIO_INDEX]);

                if (iValue > 0)
                {
                    clips.Add(_numberAudios[iValue]);
                }
            }

            for (int i = 0; i < clips.Count; i++)
            {
                duration += clips[i].length;
            }

            _audioGroupPlayCor = StartCoroutine(IE_AudioGroupPlay(clips));

            return duration;
        }
        else
        {
            Debug.LogError("不支持1000及以上的数字读音播放");
            // Returns a zero duration, so callers waiting on it do not wait.
            return 0;
        }
        
    }

    public void Stop()
    {
        if (_audioGroupPlayCor != null)
        {
            StopCoroutine(_audioGroupPlayCor);
        }
        // Cuts a single clip played directly as well as the current clip of a sequence.
        AudioManager.Instance.StopSound();
    }

    private IEnumerator IE_AudioGroupPlay(List<AudioClip> audios)
    {
        for (int i = 0; i < audios.Count; i++)
        {
            AudioManager.Instance.PlaySound(audios[i]);
            // Waits each clip's full length so clips do not overlap, which makes the total match
            // the duration Play returned.
            yield return new WaitForSeconds(audios[i].length);
        }
    }
}
