/*
 * Shows a carousel of city markers that the player can drag around a closed ring of anchor points,
 * and opens a city when they tap the marker sitting at the front slot. On each intent, Begin
 * either runs a scripted first-run guide or refreshes every city's lock state from the level data
 * and the player's progress, then animates the markers into place. Taps start a server request
 * whose callback writes the shared request fields. A coroutine polls those fields, plays any
 * unlock animation, checks and downloads the city's asset bundle, and then opens the city map. The
 * shared _handelAble flag is cleared while an animation, request or tip window is active and set
 * again when it ends, so drags and taps are ignored in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Handles drag events on top of the normal screen lifecycle: OnCreate builds the lookup data
    /// once, GetIntentHandle starts each showing, and OnStop detaches listeners and unloads the
    /// clips.
    /// </summary>
    public class UIMathWorldCityList : UIBase,IDragHandler,IEndDragHandler
    {
        /// <summary>
        /// One marker per city. Array order is the ring order that OpeningAnimation, OnDrag and
        /// OnEndDrag step through with wrap-around.
        /// </summary>
        [SerializeField]
        private CityChooseItem[] _cityItemArray;
        [SerializeField]
        private AudioClip _lockClip;                 //保留音频引用； 点击锁住的城市  
        [SerializeField]
        private AudioClip _waitUnLockClip;          //有解锁城市提示音
        [SerializeField]
        private AudioClip _guideClip;
        [SerializeField]
        private UIButton _returnBtn;
        [SerializeField]
        private CoinDisplayer _coinDisplayer;
        [SerializeField]
        private RectTransform _magnifiedArea;         //通过对放大区域的大小自动缩放改成适配
        /// <summary>
        /// City level data keyed by city id, filled by InitCityLockData. Indexing it with an id
        /// that is not in the level data throws.
        /// </summary>
        private Dictionary<string, MathWorldCityData> _cityDataDic = null;
        /// <summary>
        /// Progress of the latest city request. The network callback writes it, and IPrefabGotoCity
        /// polls it every frame.
        /// </summary>
        private enum RequestState
        {
            Wait,
            Success,
            Fail
        }
        private RequestState _requestState = RequestState.Wait;
        /// <summary>
        /// Scales the pointer delta into ring distance. Adapter rescales it once for screen width.
        /// </summary>
        private float _dragMove = 0.8f;
        /// <summary>
        /// Result of the last request. It is kept so the failure path can pass its code and message
        /// on, and a NetError result is made up when the wait times out.
        /// </summary>
        private NetResultData _requestError = null;
        /// <summary>
        /// Index into _cityItemArray of the city at front slot 0, where _pointArray[0] is. A value
        /// of -1 means no city has been picked yet.
        /// </summary>
        private int _firstCityIndex = -1;
        private bool _isNeedPlayUnlock = false;          //进入的时候是否需要播放动画（解锁动画，只有从城市图返回并首次解锁的城市过来的时候才播放）
        [SerializeField]
        private Transform[] _pointArray;
     
        [SerializeField]
        private Transform[] _pointInitialArray;     //开启动画时的初始对象，会有从小到大缩放和位移动作
        [SerializeField]
        private GameObject _guidePanel;             
        [SerializeField]
        private Animator _guideHand;
        [SerializeField]
        private Animator _mSXAnimator;
        [SerializeField]
        private GameObject _guideMask;
        /// <summary>
        /// Average of all the segment lengths, including the closing segment from the last point
        /// back to the first. One full step of drag moves the carousel by one slot.
        /// </summary>
        private float _lineAverageDistance;         //城市地点直接连线的平均距离
        /// <summary>
        /// Drag accumulated since the last OnEndDrag, already scaled by _dragMove. Its sign gives
        /// the direction.
        /// </summary>
        private float _dragDistace;
        /// <summary>
        /// PlayerPrefs flag. A value of 1 means the guide is finished, and any other value,
        /// including an unset key, means the guide is still needed.
        /// </summary>
        private const string _guideKey = "MathWorldGuideKey";

      
        /// <summary>
        /// The setup order matters: InitCityItemArray looks up each item's unlock level in
        /// _cityDataDic, so InitCityLockData has to run before it.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            _guidePanel.gameObject.SetActive(false);
            _guideHand.gameObject.SetActive(false);
            Adapter();
            AddListener();
            _coinDisplayer.Init(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal,true);
            InitCityLockData();
            InitCityItemArray();
        }

        protected override void GetIntentHandle(UIIntent intent)
        {
            base.GetIntentHandle(intent);
            UmengHandle.Instance.Event(UmengEvent.world);
            // The extra arrives as an object, so it is turned into a string and parsed. Anything
            // that does not parse counts as false, so the guide stays pending.
            if (intent.ExistExtra("GuideEnd"))              //是否引导过返回的（此时可能为false为活动用户）
            {
                bool isGuideEnd = false;
                bool.TryParse(intent.GetExtra("GuideEnd").ToString(), out isGuideEnd);
                if (isGuideEnd)
                {
                    SetHavedGuide();
                    UmengHandle.Instance.Event(UmengEvent.guide_end, "数学世界");
                }
            }
           
            // Runs on every intent, not only the first one, so the states and the opening
            // animation are refreshed whenever this screen is shown again.
            Begin();
        }

        public override void OnStop()
        {
            base.OnStop();
            RemoveListener();
            ReleaseAsset();
        }

        public override void OnBackPressed()
        {
            // Back is ignored while the guide is on screen, so the scripted sequence cannot be cut
            // short.
            if(_guidePanel.activeSelf)
            {
                return;
            }
            OnReturnClick();
        }
        private void AddListener()
        {
            BroadcastManager.AddListener<bool>(BroadcastType.LoginResultEvent, OnLoginEvent);
            _returnBtn.SetClickCallback(OnReturnClick);
        }

        private void RemoveListener()
        {
            BroadcastManager.RemoveListener<bool>(BroadcastType.LoginResultEvent, OnLoginEvent);
            _returnBtn.RemoveClickCallback(OnReturnClick);
        }

        /// <summary>
        /// Stops and unloads the audio data of each assigned clip.
        /// </summary>
        private void ReleaseAsset()
        {
            AudioClip[] audioClip = new AudioClip[] { _lockClip, _waitUnLockClip, _guideClip };
            for (int i = 0; i < audioClip.Length; ++i)
            {
                if (audioClip[i] != null)
                {
                    AudioManager.Instance.StopSound(audioClip[i]);
                    audioClip[i].UnloadAudioData();
                    audioClip[i] = null;
                }
            }
        }
        

        private void Adapter()
        {
            // Shrinks the magnified area and the guide panel when their designed height is taller
            // than the root. For example, 2000 / 1600 gives 1.25, so the scale is 0.8.
            if (_magnifiedArea.sizeDelta.y / UIRoot.UIRootSize.y > 1)             //因为对象的设计尺寸可能已经大于SDK的设计尺寸所以要缩放
            {
                float adapterScale =(1/( _magnifiedArea.sizeDelta.y /UIRoot.UIRootSize.y)) ;
                _magnifiedArea.transform.localScale = new Vector3(adapterScale, adapterScale, adapterScale);
                _guidePanel.transform.localScale = new Vector3(adapterScale, adapterScale, adapterScale);
            }
            // For example, with a build width of 1280 on a 1920-pixel screen, 0.8 becomes about
            // 0.53. The same finger movement then covers the same share of the ring on any screen
            // width.
            _dragMove = _dragMove * ConfigManager.Instance.BuildWidth / Screen.width;        //需要对实际场景的对象的移动动画进行分辨率适配
        }

        private void InitCityLockData()
        {
            _cityDataDic = new Dictionary<string, MathWorldCityData>();
            MathWorldCityData[] arrMathWorldCityContributionData = XmlManager.Instance.MathWorldCityData.GetAllData();
            for (int i = 0; i < arrMathWorldCityContributionData.Length; i++)
            {
                // If two rows share an id, the later row overwrites the earlier one.
                _cityDataDic[arrMathWorldCityContributionData[i].Id] = arrMathWorldCityContributionData[i];
            }
        }

        private void InitCityItemArray()
        {
            //**记录下各个城市标志地点之间的距离，主要是为了拖动动画的展现
            float totalDistance = 0;
            for (int i = 0; i < _pointArray.Length; i++)
            {
                int nextIndex = i + 1;
                if (nextIndex >= _pointArray.Length)
                {
                    // Wraps the last point back to the first, so the ring is measured as a closed
                    // loop.
                    nextIndex = 0;
                }
                totalDistance += Vector2.Distance(_pointArray[i].transform.position, _pointArray[nextIndex].transform.position);
            }
            _lineAverageDistance = totalDistance / _pointArray.Length;
            
            for (int i = 0; i < _cityItemArray.Length; i++)
            {
                // Each item's CityId must exist in the level data, or this lookup throws.
                _cityItemArray[i].Init(_cityDataDic[_cityItemArray[i].CityId].UnlockLevel, OnCityItemClick);
            }
        }

        /// <summary>
        /// Applies the current state to every city and decides which city goes to the front. The
        /// first city waiting to be unlocked wins, and its arrival sound plays once. If no city is
        /// waiting, the game info's LastDressCityId is read as a 1-based position.
        /// </summary>
        private void UpdateView()
        {
            _firstCityIndex = -1;
            CityChooseState state = CityChooseState.Lock;
            for (int i = 0; i < _cityItemArray.Length; i++)
            {
                state = GetCityState(_cityItemArray[i].CityId);
                _cityItemArray[i].ChangeState(state);

                if (state == CityChooseState.WaitUnLock && _firstCityIndex == -1)
                {
                    _firstCityIndex = i;               
                    AudioManager.Instance.PlaySound(_waitUnLockClip);            //播放    
                }
            }

            if (_firstCityIndex == -1)
            {
                string lastDressCityId = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.LastDressCityId;

                if (!string.IsNullOrEmpty(lastDressCityId))
                {
                    // For example, "3" gives index 2, and "0" gives -1, which the clamp turns into
                    // 0. When parsing fails, TryParse leaves 0 in the field and the method falls
                    // through.
                    if (int.TryParse(lastDressCityId, out _firstCityIndex))
                    {
                        _firstCityIndex--;
                        _firstCityIndex = Mathf.Clamp(_firstCityIndex, 0, _cityItemArray.Length - 1);
                        return;
                    }
                }
                else
                {
                    _firstCityIndex = 0;
                    return;
                }
            }           
        }

        private void Begin()
        {
            // Input stays blocked until the opening animation or the guide finishes and sets the
            // flag again.
            _handelAble = false;
            if (IsNeedGuide())
            {
                StartCoroutine(IShowGuide());
                UmengHandle.Instance.Event(UmengEvent.guide_begin, "数学世界");
            }
            else
            {
                UpdateView();
                OpeningAnimation(()=> {
                    _handelAble = true;
                });
            }
        }

        /// <summary>
        /// Moves each marker from its start pose to its ring slot over 1 second, starting from
        /// _firstCityIndex. For example, with 5 cities and a first index of 3, j runs 3, 4, 0, 1, 2
        /// and lands in slots 0 to 4. The callback fires 0.1 seconds after the tweens end.
        /// </summary>
        private void OpeningAnimation(Callback end=null)
        {
            float duration = 1;
            for (int i = _firstCityIndex; i < _cityItemArray.Length + _firstCityIndex; ++i)
            {
                int j = i;
                int index = i - _firstCityIndex;
                if (j >= _cityItemArray.Length)          //循环数组要进行下标重定向
                {
                    j -= _cityItemArray.Length;
                }
                // Index records the slot, and OnCityItemClick only accepts taps on slot 0.
                _cityItemArray[j].Index = index;
                _cityItemArray[j].transform.localPosition= _pointInitialArray[index].transform.localPosition;       //相当于初始化
                _cityItemArray[j].transform.localScale= _pointInitialArray[index].transform.localScale;       //相当于初始化
                _cityItemArray[j].transform.DOLocalMove(_pointArray[index].transform.localPosition, duration);
                _cityItemArray[j].transform.DOScale(_pointArray[index].transform.localScale, duration);
            }
            Delay.DelayInvoke(this, ()=> {
                end?.Invoke();
            }, duration+0.1f);
        }

        private bool IsNeedGuide()
        {
            return PlayerPrefs.GetInt(_guideKey) != 1;
        }

        private void SetHavedGuide()
        {
            PlayerPrefs.SetInt(_guideKey, 1);
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Scripted first run. Every city except the first is shown locked unless it is still in
        /// development, and city 0 is forced to be waiting for unlock whatever the player's level.
        /// The sequence then plays the intro voice, a hand tap, the unlock animation and a bump,
        /// and opens the city. The PlayerPrefs flag is only set later, when an intent returns with
        /// GuideEnd.
        /// </summary>
        IEnumerator IShowGuide()
        {
            CityChooseState state = CityChooseState.Lock;
            for (int i = 1; i < _cityItemArray.Length; i++)
            {
                state = GetCityState(_cityItemArray[i].CityId);
                if (state != CityChooseState.Develop)
                {
                    state = CityChooseState.Lock;
                }
                _cityItemArray[i].ChangeState(state);
            }
            CityChooseItem firstItem = _cityItemArray[0];
            firstItem.ChangeState(CityChooseState.WaitUnLock);
            _firstCityIndex = 0;
     
            bool isOpeningAnimatEnd = false;
            OpeningAnimation(()=> {
                isOpeningAnimatEnd = true;
            });
            while (!isOpeningAnimatEnd)
            {
                yield return null;
            }
            _guidePanel.gameObject.SetActive(true);
            // Waits one frame after the panel is enabled so that its animator is active before the
            // bool is set.
            yield return null;
            _mSXAnimator.SetBool("02",true);
            _guideMask.transform.position = firstItem.transform.position;
            _guideMask.gameObject.SetActive(true);
            AudioManager.Instance.PlaySound(_guideClip);
            yield return new WaitForSeconds(_guideClip.length);
            _mSXAnimator.gameObject.SetActive(false);
            _guideHand.gameObject.transform.position = firstItem.transform.position;
            // The hand is shown frozen on the first city, and its tap animation starts 0.7 seconds
            // later together with the click sound.
            _guideHand.enabled = false;
            _guideHand.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.7f);
            CommonAudioResManager.Instance.PlayAudio("Audio/ClickUIBtn");
            _guideHand.enabled = true;    
            // Waits exactly one length of the hand's current clip on layer 0.
            yield return new WaitForSeconds(_guideHand.GetCurrentAnimatorClipInfo(0)[0].clip.length);
            _guideHand.gameObject.SetActive(false);
            float unlockTime = firstItem.PlayUnlockAnimat();
            yield return new WaitForSeconds(unlockTime);
            // The unlock here only changes what is shown locally. No server request is sent.
            firstItem.ChangeState(CityChooseState.UnLock);
            yield return ScaleCity(firstItem);          
            bool isResOk=false;
            yield return ICheckResDown(firstItem.CityId,(result)=>{
                isResOk = result;
            });
            if (isResOk)
            {
                GotoCityUI(firstItem.CityId,true);
            }
            else
            {
                // If the bundle check was cancelled, the guide falls back to the normal view. The
                // guide flag is still unset, so the guide runs again on the next showing.
                UpdateView();
                OpeningAnimation(() => {
                    _handelAble = true;
                });
            }

            yield return null;
        }

        private void OnLoginEvent(bool result)
        {
            // A successful login can bring newer progress from the server, so the states and
            // positions are rebuilt.
            if (result)         //登录成功，因为之后后台数据下来可能新节点解锁，刷新
            {
                UpdateView();
                OpeningAnimation(()=> {
                    _handelAble = true;
                });
            }
            _handelAble = true;
        }

        //返回按钮点击事件
        private void OnReturnClick()
        {          
            if (_handelAble)
            {
                _handelAble = false;
                UIIntent intent = new UIIntent(EUITYPE.MainMenu);
                intent.LoadDoneCallback = (UIBase ui) => {
                    UIManager.Instance.CloseUI(this);
                };
                UIManager.Instance.OpenUI(intent);
                UmengHandle.Instance.Event(UmengEvent.world_return);
            }
        }

        /// <summary>
        /// Priority order: a level of -1 means in development; then the unlock record kept by
        /// ProxyMathWorld; then the player's level compared with the city's unlock level; otherwise
        /// locked. A player level equal to the unlock level counts as waiting for unlock.
        /// </summary>
        CityChooseState GetCityState(string cityId)
        {
            CityChooseState state = CityChooseState.Lock;
            MathWorldCityData cityDta = _cityDataDic[cityId];

            if (cityDta == null)
            {
                XMDebug.LogError("配置表没找到城市解锁信息 :",cityId);
                UIManager.Instance.CloseUI(this);
                return state;
            }
            if (cityDta.UnlockLevel == -1)             //开发中
            {
                state = CityChooseState.Develop;
            }
            else if (ProxyMathWorld.Instance.IsCityHaveUnlock(cityId))
            {
                state = CityChooseState.UnLock;
            }
            else if (ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel >= cityDta.UnlockLevel)
            {
                state = CityChooseState.WaitUnLock;
            }
            else
            {
                state = CityChooseState.Lock;
            }
            return state;
        }

        private void OnCityItemClick(CityChooseItem cityItem)
        {
            if (_handelAble == false)             //相当于局部锁
                return;
            // Only the marker at front slot 0 responds, so the player has to drag a city to the
            // front first.
            if (cityItem.Index != 0)         //必须是在第一的才可点
                return;

            UmengHandle.Instance.Event(UmengEvent.world_city_enter, cityItem.CityId);
            // The network check comes before the input flag is cleared, so returning here leaves
            // input enabled.
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            _handelAble = false;                
            if (!ProxyPlayer.Instance.IsLogin)
            {
                ShowLoginTip();
                return;
            }

            // Recomputes the state so that a refresh which happened after the last UpdateView is
            // taken into account before the case is chosen.
            CityChooseState state = GetCityState(cityItem.CityId);
            if (cityItem.State != state)
            {
                cityItem.ChangeState(state);
            }

            switch (cityItem.State)
            {
                case CityChooseState.Lock:

                    AudioManager.Instance.PlaySound(_lockClip);
                    // Input is enabled again by the tip window's close callback, or the screen
                    // closes if the player goes off to learn.
                    ShowGoToLearnTip();
                    break;

                case CityChooseState.UnLock:

                    _requestState = RequestState.Wait;
                    _requestError = null;
                    // The request and the polling coroutine start together. The coroutine waits
                    // until this callback moves _requestState out of Wait.
                    ProxyMathWorld.Instance.OnSendServerRequest(new GetCityArchiveRequest(cityItem.CityId, (resultData) =>
                    {

                        _requestError = resultData;
                        if (resultData.ErrorCode == EERRORCODE.RequestSuccess)
                        {
                            _requestState = RequestState.Success;
                        }
                        else
                        {
                            _requestState = RequestState.Fail;
                        }
                    }));
                    StartCoroutine(IPrefabGotoCity(cityItem));

                    break;

                case CityChooseState.WaitUnLock:

                    _requestState = RequestState.Wait;
                    _requestError = null;
                    // A two-step chain: unlock first, then fetch the archive. _requestState stays
                    // Wait during both steps, so the coroutine keeps polling until the archive
                    // result arrives.
                    ProxyMathWorld.Instance.OnSendServerRequest(new UnlockCityRequest(cityItem.CityId, ProxyMathWorld.Instance.DressXmlData.GetCityUnLockDressData(cityItem.CityId), (resultData) =>
                    {

                        _requestError = resultData;
                        if (resultData.ErrorCode == EERRORCODE.RequestSuccess)           
                        {
                            // The city counts as unlocked only when the local record shows it
                            // after a successful response. Only then does the unlock animation get
                            // flagged.
                            if (ProxyMathWorld.Instance.IsCityHaveUnlock(cityItem.CityId))         //服务器解锁，对应的本地城市才解锁
                            {
                                _isNeedPlayUnlock = true;
                                _requestError = null;
                                ProxyMathWorld.Instance.OnSendServerRequest(new GetCityArchiveRequest(cityItem.CityId, (result) =>{

                                    _requestError = result;
                                    if (result.ErrorCode == EERRORCODE.RequestSuccess)
                                    {
                                        _requestState = RequestState.Success;                                 
                                    }
                                    else
                                    {
                                        _requestState = RequestState.Fail;
                                    }
                                }));

                                UmengHandle.Instance.Event(UmengEvent.world_unlock);
                                return;
                            }
                            else
                            {
                                _requestState = RequestState.Fail;
                                XMDebug.LogError("异常：所解锁的城市id在本地缓存无记录");
                            }
                        }
                        else
                        {
                            _requestState = RequestState.Fail;

                        }

                    }));
                    StartCoroutine(IPrefabGotoCity(cityItem));

                    break;

                case CityChooseState.Develop:

                    CommonUtil.ShowToast("正在努力开发中");
                    _handelAble = true;
                    break;
            }
        }

        /// <summary>
        /// Waits up to about 10 seconds for the request, counted in frame time. Success bumps the
        /// city, checks its bundle and opens the map. Any failure shows the server message, unless
        /// the login handler takes the error code, resets the city's state and enables input again.
        /// </summary>
        private IEnumerator IPrefabGotoCity(CityChooseItem cityItem)
        {
            // Plays the unlock animation at most once per flagged unlock. Clearing the flag first
            // stops the polling loop from starting it again.
            IEnumerator IPlayUnlockAnimat()
            {
                if (cityItem.State == CityChooseState.WaitUnLock && _isNeedPlayUnlock)
                {
                    _isNeedPlayUnlock = false;
                    float unlockTime = cityItem.PlayUnlockAnimat();
                    yield return new WaitForSeconds(unlockTime);
                    cityItem.ChangeState(GetCityState(cityItem.CityId));                     //内部包含停止动画
                }
            }

            float checkTime = 0;
            while (_requestState == RequestState.Wait)
            {
                if (checkTime <= 10)
                {
                    checkTime += Time.deltaTime;
                }
                else
                {
                    // A timeout with no reply produces a NetError result, so the failure path
                    // below always has an error to read.
                    if (_requestError == null)
                    {
                        _requestError = new NetResultData();
                        _requestError.ErrorCode = EERRORCODE.NetError;
                    }
                    _requestState = RequestState.Fail;
                }
                // Waiting on the animation here lets the unlock play while the archive request is
                // still pending.
                yield return IPlayUnlockAnimat();
            }
            // Covers the case where the request finished before the loop ran even once.
            yield return IPlayUnlockAnimat();

            if (_requestState == RequestState.Success)
            {
                yield return ScaleCity(cityItem);
                bool isResOk = false;
                yield return ICheckResDown(cityItem.CityId, (result) => {
                    isResOk = result;
                });
                if (isResOk)
                {
                    GotoCityUI(cityItem.CityId);
                }
                else
                {
                    _requestError = null;
                    _requestState = RequestState.Fail;
                    cityItem.ChangeState(GetCityState(cityItem.CityId));
                    _handelAble = true;
                }
                yield break;
            }

            if (!LoginManager.Instance.DealLoginException(_requestError.ErrorCode))
            {
                CommonUtil.ShowToast(_requestError.Msg);
            }
            _requestError = null;
            _requestState = RequestState.Fail;
            cityItem.ChangeState(GetCityState(cityItem.CityId));
            _handelAble = true;
        }

        /// <summary>
        /// For example, a scale of 1.0 tweens to 1.1 over 0.4 seconds and then back to 1.0 over 0.4
        /// seconds. The wait of 0.6 seconds lets the caller continue while the shrink is still in
        /// progress.
        /// </summary>
        IEnumerator ScaleCity(CityChooseItem cityItem)
        {
            float scale = cityItem.transform.localScale.x + 0.1f;
            float scaleTime = 0.4f;
            cityItem.transform.DOScale(Vector3.one * scale, scaleTime).OnComplete(()=> {
                scale -= 0.1f;
                cityItem.transform.DOScale(Vector3.one * scale, scaleTime);        //缩放动作
            });
            yield return new WaitForSeconds(scaleTime * 2 - 0.2f);
        }

        IEnumerator ICheckResDown(string cityId,Callback<bool> result)
        {
            // The loading screen has 0.1 seconds to appear before the cancel listener is
            // registered.
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple);
            yield return new WaitForSeconds(0.1f);
            MathWorldCityData cityData = _cityDataDic[cityId];
            Callback onCancelLoading = null;
            bool isCancel = false;
            // The lambda refers to itself through the variable, so it can unregister itself when
            // the loading screen is cancelled.
            onCancelLoading = () =>
            {
                BroadcastManager.RemoveListener(BroadcastType.CancelLoadingUI, onCancelLoading);
                isCancel = true;
                result?.Invoke(false);
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            };
            BroadcastManager.AddListener(BroadcastType.CancelLoadingUI, onCancelLoading);
            // No result from the download is checked, so finishing without a cancel counts as
            // success; after a cancel nothing more is reported.
            yield return ResourcesHotUpdateManager.Instance.IE_CheckAndDownloadRes("mathworld/dressasset", cityData.AssetBundleName);
            if (isCancel) yield break;
            BroadcastManager.RemoveListener(BroadcastType.CancelLoadingUI, onCancelLoading);
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            result?.Invoke(true);
        }

        /// <summary>
        /// The map screen receives a callback that closes this list once the map has loaded, so one
        /// of the two screens is always on screen.
        /// </summary>
        void GotoCityUI(string cityId,bool isInGuide=false)
        {
            UIIntent intent = new UIIntent(EUITYPE.MathWorldCityMap);
            intent.PutExtra("CityId", cityId);
            Action onCityLoadDone = () => {
                UIManager.Instance.CloseUI(this);
            };
            intent.PutExtra("OnCityLoadDone", onCityLoadDone);
            intent.PutExtra("IsInGuide", isInGuide);
            UIManager.Instance.OpenUI(intent);
        }
        
        private void ShowLoginTip()
        {
            UIIntent intent = new UIIntent(EUITYPE.TipWindow);
            intent.PutExtra("tipWindowType", TipWindowType.Normal);
            intent.PutExtra("title", "登录提示");
            intent.PutExtra("content", "为了学习进度保存和多设备共享\n请先登录哦");
            // Close and Cancel both enable input again. The OK button does not, so after a login
            // the flag is set again by OnLoginEvent.
            Callback closeCallback = () => {
                _handelAble = true;
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            };
            intent.PutExtra("btnCloseCallback", closeCallback);
            intent.PutExtra("btnOkName", "登录");
            Callback btnOkCallBack = () =>
            {
                if (!CmdNetStageWarring.CheckNetStage())
                {
                    CmdNetStageWarring.ShowNoneNetWorkToast();
                    // Stays on the tip window without enabling input, so the player can try again
                    // or cancel.
                    return;
                }
                UmengHandle.Instance.Event(UmengEvent.Login_enter, "数学世界");
                LoginManager.Instance.OpenLoginPage();
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);          //登陆页子UI，关闭之前的父UI
            };
            intent.PutExtra("btnOkCallback", btnOkCallBack);
            intent.PutExtra("btnCancelName", "取消");
            Callback btnCancelCallback = () => {
                closeCallback();
            };
            intent.PutExtra("btnCancelCallback", btnCancelCallback);
            UIManager.Instance.OpenUI(intent);
        }

        private void ShowGoToLearnTip()
        {
            UIIntent intent = new UIIntent(EUITYPE.TipWindow);
            intent.PutExtra("tipWindowType", TipWindowType.Normal);

            intent.PutExtra("content", "等级不够哦，快去学习吧");

            Callback closeCallback = () => {
                _handelAble = true;
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            };
            intent.PutExtra("btnCloseCallback", closeCallback);
            intent.PutExtra("btnOkName", "去学习");
            Callback btnOkCallBack = () => {
                UIManager.Instance.OpenUI(EUITYPE.TeachLevelChoose, (ui) =>
                {
                    // Closes this screen and then the tip window once the level chooser has
                    // loaded.
                    UIManager.Instance.CloseUI(this);           //回到关卡选择页，会自动回到主页面，所有关闭之前的主页面
                    UIManager.Instance.CloseUI(EUITYPE.TipWindow);

                });
            };
            intent.PutExtra("btnOkCallback", btnOkCallBack);
            UIManager.Instance.OpenUI(intent);
        }

        #region 拖拽操作

        /// <summary>
        /// Moves every marker along the ring to match the total drag. For example, a drag of 250
        /// with an average of 100 gives num 2 and moveScale 0.5: the city two steps before the
        /// front starts at slot 0, halfway towards the next point. A drag of -250 gives num -2,
        /// because the cast truncates towards zero, and the same 0.5 towards the previous point.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {      
            if (_handelAble == false)
              return;
            _dragDistace += eventData.delta.x * _dragMove;
            int num = (int)(_dragDistace / _lineAverageDistance);      
            float moveScale = Mathf.Abs((_dragDistace - num * _lineAverageDistance) / _lineAverageDistance);
            // num % Length keeps the offset above -Length and below Length, so one correction by
            // SetCorrectIndexOfCircle is enough.
            int index = _firstCityIndex - num % _cityItemArray.Length;
            SetCorrectIndexOfCircle(_cityItemArray.Length, ref index);     
            int otherIndex;
            for (int j = 0; j < _pointArray.Length; ++j)
            {
                _cityItemArray[index].Index = j;        //要放在本段代码的前面，因为改变index之后层级关系会改变，此行代码不一定在后面
                otherIndex = _dragDistace > 0 ? j + 1 : j - 1;          //如果移动方向是向右的取它的下一个，否则取上一个
                SetCorrectIndexOfCircle(_pointArray.Length, ref otherIndex);
                _cityItemArray[index].Move(_pointArray[j], _pointArray[otherIndex], moveScale);      //进行cityItemArray数组元素的位置移动+层级变动
                index = (index + 1) % _cityItemArray.Length;
            }
            //以下代码时动态更改层级，避免渲染问题（所以不能直接cityItemArray数组元素进行层级的排序）
            List<CityChooseItem> items = new List<CityChooseItem>();
            // Insertion sort by local y, highest first. On equal y, an item goes in front of ones
            // already placed. Each item is then moved to last sibling in this order, so markers
            // lower on screen are drawn over the higher ones behind them.
            foreach (var item in _cityItemArray)
            {
                int insertIndex = items.Count;
                for (int i = 0; i < items.Count; i++)
                {
                    if (item.transform.localPosition.y >= items[i].transform.localPosition.y)
                    {
                        insertIndex = i;
                        break;
                    }
                }
                items.Insert(insertIndex, item);
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Snaps the carousel: the marker nearest slot 0 becomes the new front, and the rest follow
        /// in array order, tweening into their slots over 0.2 seconds. Resetting _dragDistace makes
        /// the next drag start from this layout.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
           if (_handelAble == false)
               return;
            int num = 0;
            //找到第一个位置对应的cityItem的index号
            float minDistance = float.MaxValue;
            for (int i = 0; i < _cityItemArray.Length; i++)            
            {
                float curDistance = Vector2.Distance(_cityItemArray[i].transform.localPosition, _pointArray[0].transform.localPosition);
                if (curDistance < minDistance)
                {
                    minDistance = curDistance;
                    num = i;
                }
            }
            for (int i = 0; i < _cityItemArray.Length; i++)
            {
                var index = i + num;
                if (index >= _cityItemArray.Length)
                {
                    index -= _cityItemArray.Length;
                }
                if (index < 0)
                {
                    index = _cityItemArray.Length + index;   
                }
                _cityItemArray[index].Index = i;
                _cityItemArray[index].transform.DOLocalMove(_pointArray[i].transform.localPosition,0.2f);
                _cityItemArray[index].transform.DOScale(_pointArray[i].transform.localScale, 0.2f);
            }

            _dragDistace = 0;
            _firstCityIndex = num;
        }
        /// <summary>
        /// Wraps by one length at most. For example, with length 5, 6 becomes 1 and -1 becomes 4.
        /// Callers keep the value within one length of the range.
        /// </summary>
        void SetCorrectIndexOfCircle(int arrayLength, ref int index)
        {
            if (index >= arrayLength)
            {
                index = index - arrayLength;
            }
            if (index < 0)
            {
                index = arrayLength + index;
            }
        }
        #endregion
    }
}
