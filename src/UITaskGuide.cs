/*
 * Plays a narrated guide made of timed steps, then closes itself. On receiving its intent, the
 * window stores an optional end callback, hides every timed object and the animator, scales for
 * short screens and starts the IShow coroutine. For each step, IShow moves the animator to that
 * step's anchor, plays the step's clip and reveals its objects at their set times. The step ends
 * when the clip's length has elapsed. OnDestroy runs the stored callback and stops and unloads the
 * clip that was playing last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class UITaskGuide : UIBase
{
    /// <summary>
    /// Steps run in array order. Each step supplies an anchor transform, a voice clip whose length
    /// sets the step's duration, an animator bool parameter name, objects to reveal over time and
    /// objects to hide when it ends.
    /// </summary>
    [SerializeField] private StepInfo[] _stepInfoArray;
    [SerializeField] private Animator _mSXAnimator;
    [SerializeField] private GameObject _adapter;
    [SerializeField] private GameObject _adaptiveAnchor;

    private Callback _endCallback;
    private AudioClip _currentAudio;



    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("EndCallback"))
        {
            _endCallback = intent.GetExtra("EndCallback") as Callback;
        }
        // Every timed object starts hidden so that IShow can reveal them one at a time; the
        // animator object also stays hidden until the first step positions it.
        for (int i = 0; i < _stepInfoArray.Length; i++)
        {
            for (int j = 0; j < _stepInfoArray[i].ShowObjArray.Length; j++)
            {
                _stepInfoArray[i].ShowObjArray[j].Obj.SetActive(false);
            }
        }
        _mSXAnimator.gameObject.SetActive(false);
        AdapterUI();
        StartCoroutine(IShow());
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The end callback fires on destroy, so it runs however the window was closed; the last
        // step's clip is then stopped and its audio data unloaded.
        if (_endCallback != null) _endCallback();
        if (_currentAudio != null)
        {
            AudioManager.Instance.StopSound(_currentAudio);
            _currentAudio.UnloadAudioData();
            _currentAudio = null;
        }
    }

    /// <summary>
    /// The back key is ignored while the guide runs.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    private void AdapterUI()
    {
        // The UI only ever scales down, with 720 as the reference height: a root height of 540
        // gives 0.75 for both objects, and taller screens keep their scale.
        if (UIRoot.UIRootSize.y < 720f)
        {
            float scale = UIRoot.UIRootSize.y / 720f;
            _adapter.transform.localScale = Vector3.one * scale;
            _adaptiveAnchor.transform.localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// Runs the steps one after another and closes the window after the last one.
    /// </summary>
    IEnumerator IShow()
    {
        for (int i = 0; i < _stepInfoArray.Length; i++)
        {
            _mSXAnimator.transform.position = _stepInfoArray[i].Pos.transform.position;
            _mSXAnimator.transform.localEulerAngles = _stepInfoArray[i].Pos.transform.localEulerAngles;
            _mSXAnimator.gameObject.SetActive(true);

            _currentAudio = _stepInfoArray[i].Audio;
            AudioManager.Instance.PlaySound(_currentAudio);
            _mSXAnimator.enabled = true;
            _mSXAnimator.SetBool(_stepInfoArray[i].AnimatorName, true);

            float audioTime = _currentAudio.length;
            float timer = 0;
            int index = 0;
            // The timer sums frame deltas until it reaches the clip length, and at most one object
            // is revealed per frame. With WhenTimeShow values 0, 2 and 5 on a 6 second clip,
            // object 0 appears on the first frame, is swapped for object 1 once the timer reaches
            // 2, and for object 2 at 5. The last object stays visible unless it is listed in
            // CloseObjArray.
            while (timer < audioTime)
            {
                if (index < _stepInfoArray[i].ShowObjArray.Length)
                {
                    if (timer >= _stepInfoArray[i].ShowObjArray[index].WhenTimeShow)
                    {
                        if (index - 1 >= 0)
                        {
                            _stepInfoArray[i].ShowObjArray[Mathf.Clamp(index - 1, 0, _stepInfoArray[i].ShowObjArray.Length)].Obj.SetActive(false);
                        }
                        _stepInfoArray[i].ShowObjArray[index].Obj.SetActive(true);
                        index++;
                    }
                }
                timer += Time.deltaTime;
                yield return null;
            }
            for (int j = 0; j < _stepInfoArray[i].CloseObjArray.Length; j++)
            {
                _stepInfoArray[i].CloseObjArray[j].SetActive(false);
            }
            _mSXAnimator.SetBool(_stepInfoArray[i].AnimatorName, false);
            _mSXAnimator.enabled = false;

            // The animator object stays visible when the next step reuses the same anchor, so it
            // is not hidden and shown again in one spot; the 0.3 second gap is skipped after the
            // last step.
            if (i + 1 < _stepInfoArray.Length && _stepInfoArray[i].Pos != _stepInfoArray[i + 1].Pos)
            {
                _mSXAnimator.gameObject.SetActive(false);
            }
            if (i != _stepInfoArray.Length - 1)
            {
                yield return new WaitForSeconds(.3f);
            }
        }

        yield return null;

        UIManager.Instance.CloseUI(this);
    }

    [System.Serializable]
    class StepInfo
    {
        public string Name;
        public ObjShow[] ShowObjArray;
        public GameObject[] CloseObjArray;
        public Transform Pos;
        public AudioClip Audio;
        public string AnimatorName;
    }

    [System.Serializable]
    class ObjShow
    {
        public GameObject Obj;
        public float WhenTimeShow;
    }
}
