/*
 * Shows one city's map as a UI screen: it loads the city prefab, draws each land from the city
 * archive, and opens the DIY screen for a clicked land or the city list on return. OnCreate hides
 * the guide objects, registers the login and land-update broadcasts and starts the music.
 * GetIntentHandle reads the city id and flags and starts Begin, which waits for the dress
 * provider, loads the city, then runs the guide or an optional completion effect. _handelAble
 * stays false until that setup ends. Each exit opens the next screen and closes this one from that
 * screen's load-done callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using DG.Tweening;

namespace MathWorld
{
    /// <summary>
    /// 城市地图
    /// </summary>
    public class UIMathWorldCityMap : UIBase
    {
        /// <summary>
        /// 登录事件Id
        /// </summary>
        private const ushort LoginEventId = 3005;

        /// <summary>
        /// 地块变更事件Id
        /// </summary>
        private const ushort UpdateCityLandEventId = 3015;

        /// <summary>
        /// 返回按钮
        /// </summary>
        [SerializeField] private UIButton _returnBtn;
        
        /// <summary>
        /// 城市Id
        /// </summary>
        private string _cityId;

        /// <summary>
        /// 城市布局
        /// </summary>
        private CityMapLayout _cityMapLayout;

        /// <summary>
        /// 城市完成动效
        /// </summary>
        [SerializeField] private GameObject _completionEffectPrefab;
        
        /// <summary>
        /// 城市完成音效
        /// </summary>
        [SerializeField] private AudioClip _completionClip;
        
        /// <summary>
        /// 城市地图加载完成回调
        /// </summary>
        private Action _onCityLoadDoneCallback;
        
        /// <summary>
        /// 当前点击地块
        /// </summary>
        private CityLandItem _currentClickLand;
        
        /// <summary>
        /// 背景音乐
        /// </summary>
        private AudioClip _bgm;

        /// <summary>
        /// 是否需要播放城市完成动效
        /// </summary>
        private bool _isNeedCompletion;

        #region 引导

        /// <summary>
        /// 引导界面
        /// </summary>
        [SerializeField] private GameObject _guidePanel;

        /// <summary>
        /// 所有地块
        /// </summary>
        [SerializeField] private SpriteRenderer[] _guideLandArray;

        /// <summary>
        /// 所有地块父节点
        /// </summary>
        [SerializeField] private Transform _guideLandParent;

        /// <summary>
        /// 手
        /// </summary>
        [SerializeField] private Animator _guideHand;

        /// <summary>
        /// 明生instance
        /// </summary>
        [SerializeField] private Animator _mSXAnimator;

        /// <summary>
        /// 明生绘制遮罩
        /// </summary>
        [SerializeField] private GameObject _guideMask;

        /// <summary>
        /// 头顶星星
        /// </summary>
        [SerializeField] private GameObject _guideEndStar;

        /// <summary>
        /// 明生开始音频
        /// </summary>
        [SerializeField] private AudioClip _beginGuide;

        /// <summary>
        /// 明生结束音频
        /// </summary>
        [SerializeField] private AudioClip _endGuide;

        /// <summary>
        /// 是否在引导
        /// </summary>
        private bool _isInGuide;
        
        /// <summary>
        /// 是否在引导完成阶段
        /// </summary>
        private bool _isInGuideEnd;

        /// <summary>
        /// 引导完成时的目标
        /// </summary>
        private int _targetGuideCityIndex = 1;
        
        /// <summary>
        /// 进入引导弹出是否已完成
        /// -1 = 否，0 = 未调用，1 = 是
        /// </summary>
        private int _isBeforeCompletion;
        
        #endregion

        #region 生命周期

        public override void OnCreate()
        {
            base.OnCreate();
            // All guide objects start hidden; only the guide coroutines turn them on.
            _guidePanel.gameObject.SetActive(false);
            _guideHand.gameObject.SetActive(false);
            _guideLandParent.gameObject.SetActive(false);
            _guideEndStar.gameObject.SetActive(false);
            _mSXAnimator.gameObject.SetActive(false);
            _guideMask.gameObject.SetActive(false);
            AddListener();
            // The music loads on its own path, so Begin does not wait for it.
            LoadBgm();
            
            UmengHandle.Instance.Event(UmengEvent.world_city_yemian);
        }

        protected override void GetIntentHandle(UIIntent intent)
        {
            base.GetIntentHandle(intent);
            _cityId = intent.GetExtra("CityId") as string;
            // Without a city id nothing can load, so the screen falls back to the main menu and
            // skips the flags and Begin.
            if (string.IsNullOrEmpty(_cityId))
            {
                ExceptionHandle("异常:进入城市界面id为空");
            }
            else
            {
                _onCityLoadDoneCallback = intent.GetExtra("OnCityLoadDone") as Action;
                if (intent.ExistExtra("IsInGuide"))
                {
                    // A missing extra leaves the flag false. A value that does not parse as a bool
                    // also leaves it false, because TryParse writes false on failure.
                    bool.TryParse(intent.GetExtra("IsInGuide").ToString(), out _isInGuide);    
                }
                if (intent.ExistExtra("IsInGuideEnd"))
                {
                    bool.TryParse(intent.GetExtra("IsInGuideEnd").ToString(), out _isInGuideEnd);    
                }
                if (intent.ExistExtra("IsBeforeCompletion"))
                {
                    bool result = false;
                    bool.TryParse(intent.GetExtra("IsBeforeCompletion").ToString(), out result);
                    // Only a present extra sets -1 or 1. When the extra is absent the field keeps
                    // 0.
                    _isBeforeCompletion = result ? 1 : -1; 
                }
                // Input stays off until Begin finishes the non-guide path.
                _handelAble = false;
                StartCoroutine(Begin());    
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListener();
            // Each clip that was assigned has its audio data unloaded before the common music
            // resumes.
            var clearClips = new AudioClip[]
            {
                _completionClip,
                _bgm,
                _beginGuide,
                _endGuide
            };
            for (var i = 0; i < clearClips.Length; i++)
            {
                if (clearClips[i] != null)
                {
                    clearClips[i].UnloadAudioData();
                    clearClips[i] = null;    
                }
            }
            
            // The music switch happens on every close, whichever screen opens next.
            AudioManager.Instance.StopMusic();
            GameManager.Instance.PlayCommonBgm();
        }
        
        public override void OnBackPressed()
        {
            // Back presses are ignored while the guide panel is showing, so the guide cannot be
            // left halfway.
            if (!_guidePanel.activeSelf)
            {
                OnReturnClick();    
            }
        }

        #endregion
        
        #region 事件

        private void AddListener()
        {
            // Both broadcast handlers must be removed with the same delegates in OnDestroy, which
            // RemoveListener does.
            BroadcastManager.AddListener<bool>(LoginEventId, OnLoginEvent);
            BroadcastManager.AddListener<string, string>(UpdateCityLandEventId, OnUpdateLandEvent);
            _returnBtn.SetClickCallback(OnReturnClick);
        }

        private void RemoveListener()
        {
            BroadcastManager.RemoveListener<bool>(LoginEventId, OnLoginEvent);
            BroadcastManager.RemoveListener<string, string>(UpdateCityLandEventId, OnUpdateLandEvent);
            _returnBtn.RemoveClickCallback(OnReturnClick);
        }

        #endregion
        
        #region 协成

        private IEnumerator Begin()
        {
            // The order matters: the dress provider is fetched before the city loads, and
            // IsCompletion reads the land count of the loaded layout.
            yield return IGetDressProvider();
            yield return ILoadCity();
            // The completion check runs only when the intent said the city was not complete before
            // entering. With that flag true or absent, no effect plays.
            if (_isBeforeCompletion == -1)
            {
                if (IsCompletion())
                {
                    _isNeedCompletion = true;    
                }
            }
            // The guide path never sets _handelAble back to true; each guide coroutine ends by
            // opening another screen.
            if (_isInGuide)
            {
                _cityMapLayout.GuideInit();
                // The guide panel copies the layout's scale so that its land sprites and hand line
                // up with the city.
                _guidePanel.transform.localScale = _cityMapLayout.transform.localScale;
                if (_isInGuideEnd)
                {
                    yield return IShowGuideEnd();
                }
                else
                {
                    yield return IShowGuide();    
                }
            }
            else
            {
                if (_isNeedCompletion)
                {
                    yield return ICompletionEffect();    
                }
                _handelAble = true;
            }
        }
        
        private IEnumerator IGetDressProvider()
        {
            var waiting = true;
            // On failure the flag stays true, so this coroutine keeps yielding while
            // ExceptionHandle opens the main menu. Destroying this screen ends the coroutine.
            ProxyMathWorld.Instance.GetDressProvider((result) =>
            {
                if (result)
                {
                    waiting = false;
                }
                else
                {
                    ExceptionHandle("异常:获取装扮资源为空！");
                }
            });
            while (waiting)
            {
                yield return null;
            }
        }

        private IEnumerator ILoadCity()
        {
            bool waiting = true;
            var cityData = XmlManager.Instance.MathWorldCityData.GetDataById(_cityId);
            // The city id must exist in the city data, because its bundle and prefab names are
            // read directly.
            var item = new AssetItem(cityData.AssetBundleName, cityData.PrefabName);
            item.SetHotUpdate(true)
                .SetFinishCallBack((asset) =>
                {
                    if (asset.AssetStage == EASSETSTAGE.LOADED)
                    {
                        // The first asset name of the item is taken as the city prefab and
                        // instantiated under this screen.
                        var cityObj = GameObject.Instantiate(asset.AssetObjectDic[asset.AssetNameList[0]] as GameObject, transform);
                        // Making it the first child places it before the screen's other children
                        // in the hierarchy, such as the return button and the guide panel.
                        cityObj.transform.SetAsFirstSibling();
                        _cityMapLayout = cityObj.GetComponent<CityMapLayout>();
                        var archive = GetCityArchive();
                        // The layout gets the archive and reports land clicks to
                        // OnLandClickCallback.
                        _cityMapLayout.Init(archive, OnLandClickCallback);
                        _onCityLoadDoneCallback?.Invoke();
                        // The asset item is unloaded once its prefab has been instantiated.
                        ResourcesManager.Instance.UnLoad(item);
                        waiting = false;
                    }
                    else
                    {
                        ExceptionHandle($"异常:数学世界城市资源加载失败,Id：{_cityId}");
                    }
                });
            ResourcesManager.Instance.Load(item);
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 展示引导
        /// </summary>
        /// <returns></returns>
        private IEnumerator IShowGuide()
        {
            _guidePanel.gameObject.SetActive(true);
            _guideLandParent.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            // There are three blink cycles of one second each. Every guide land fades to alpha 0.3
            // over 0.5 s, then back to 1 over 0.5 s. Because color is declared inside the loop,
            // each callback restores its own land's color.
            for (var i = 0; i < 3; i++)
            {
                foreach (var item in _guideLandArray)
                {
                    var color = item.color;
                    color.a = 0.3f;
                    item.DOColor(color, 0.5f).OnComplete(() =>
                    {
                        color.a = 1f;
                        item.DOColor(color, 0.5f);
                    });    
                }
                yield return new WaitForSeconds(1f);
            }
            _guideLandParent.gameObject.SetActive(false);
            _guideMask.gameObject.SetActive(true);
            _mSXAnimator.gameObject.SetActive(true);
            _mSXAnimator.SetBool("02", true);
            AudioManager.Instance.PlaySound(_beginGuide);
            // The wait lasts as long as the intro clip, so _beginGuide must be assigned.
            yield return new WaitForSeconds(_beginGuide.length);
            _mSXAnimator.gameObject.SetActive(false);
            // Index 1 is used in both _guideLandArray and the layout's LandItemArray, so both need
            // at least two entries listed in the same order.
            _guideHand.gameObject.transform.position = _guideLandArray[_targetGuideCityIndex].transform.position;
            // The animator is held off for 0.7 s so that the hand appears still on the land before
            // its tap animation starts.
            _guideHand.enabled = false;
            _guideHand.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.7f);
            _guideHand.enabled = true;
            CommonAudioResManager.Instance.PlayAudio("Audio/ClickUIBtn");
            // Waits one full length of the hand's current clip on layer 0, then opens the DIY
            // screen for the same land.
            yield return new WaitForSeconds(_guideHand.GetCurrentAnimatorClipInfo(0)[0].clip.length);
            _guideHand.gameObject.SetActive(false);
            OpenCityUI(_cityMapLayout.LandItemArray[_targetGuideCityIndex].LandId);
            yield return null;
        }
        
        /// <summary>
        /// 展示引导完毕
        /// </summary>
        /// <returns></returns>
        private IEnumerator IShowGuideEnd()
        {
            _guidePanel.gameObject.SetActive(true);
            //模拟archive
            var landArchive = new LandArchive("2");
            landArchive.RoofId = "1";
            landArchive.HouseId = "1";
            var decorateDic = new Dictionary<string, string>();
            decorateDic.Add("1", "1");
            decorateDic.Add("2", "2");
            decorateDic.Add("3", "3");
            decorateDic.Add("4", "4");
            decorateDic.Add("5", "5");
            landArchive.DecorateDic = decorateDic;
            _cityMapLayout.LandItemArray[_targetGuideCityIndex].UpdateView(landArchive);
            _cityMapLayout.LandItemArray[_targetGuideCityIndex].ShakeHouse();
            _guideMask.gameObject.SetActive(true);
            _guideEndStar.SetActive(true);
            _mSXAnimator.gameObject.SetActive(true);
            _mSXAnimator.SetBool("02", true);
            AudioManager.Instance.PlaySound(_endGuide);
            yield return new WaitForSeconds(_endGuide.length);
            _mSXAnimator.gameObject.SetActive(false);
            // Unlike the return-button path, this path passes GuideEnd as true.
            OpenCityListUI(true);
            yield return null;
        }

        #endregion
        
        #region 控件逻辑

        /// <summary>
        /// 返回按钮
        /// </summary>
        private void OnReturnClick()
        {
            // The flag blocks repeated taps, as well as taps made during setup or while a land
            // request is pending.
            if (_handelAble)
            {
                _handelAble = false;
                OpenCityListUI();
            }
        }

        /// <summary>
        /// 打开城市列表界面
        /// </summary>
        /// <param name="guideEnd"></param>
        private void OpenCityListUI(bool guideEnd = false)
        {
            _handelAble = false;
            var intent = new UIIntent(EUITYPE.MathWorldCityList);
            intent.PutExtra("GuideEnd", guideEnd);
            // The dress provider is released and this screen closed only after the city list has
            // loaded, so the map stays visible until then.
            intent.LoadDoneCallback = (ui) =>
            {
                ProxyMathWorld.Instance.ReleaseDressProvider();
                UIManager.Instance.CloseUI(this);
            };
            UIManager.Instance.OpenUI(intent);
        }

        #endregion

        #region 数据

        /// <summary>
        /// 获取城市网络存档
        /// </summary>
        /// <returns></returns>
        private CityArchive GetCityArchive()
        {
            return ProxyMathWorld.Instance.GetCityArchive(_cityId);
        }

        #endregion
        
        #region 地块点击响应

        /// <summary>
        /// 地块点击回调
        /// </summary>
        /// <param name="landItem"></param>
        private void OnLandClickCallback(CityLandItem landItem)
        {
            if (_handelAble)
            {
               // The network check runs before input is turned off, so an offline tap leaves input
               // enabled.
               if (!CmdNetStageWarring.CheckNetStage())
               {
                   CmdNetStageWarring.ShowNoneNetWorkToast();
                   return;
               }
               // Input stays off on success because this screen is about to close; OnGetDressAsset
               // turns it back on after a failed request.
               _handelAble = false;
               _currentClickLand = landItem;
               OnGetDressAsset((result) => {
                   if (result)
                   {
                       OpenCityUI(_currentClickLand.LandId);
                   }
               }); 
            }
        }

        /// <summary>
        /// 在线获取用户当前装扮资源
        /// </summary>
        /// <param name="resultCallback"></param>
        private void OnGetDressAsset(Callback<bool> resultCallback)
        {
            ProxyMathWorld.Instance.OnSendServerRequest(new GetDressAssetRequest((resultData) =>
            {
                if(resultData.ErrorCode == EERRORCODE.RequestSuccess)
                {
                    resultCallback?.Invoke(true);
                }
                else
                { 
                    // A toast is shown only when the login manager does not handle the error code
                    // itself.
                    if(!LoginManager.Instance.DealLoginException(resultData.ErrorCode))
                    {
                        CommonUtil.ShowToast(resultData.Msg);
                    }
                    _handelAble = true;
                    XMDebug.LogError("获取用户服务端装扮物数量失败!");
                }
            }));
        }

        /// <summary>
        /// 打开数学城市装扮界面
        /// </summary>
        /// <param name="landId"></param>
        private void OpenCityUI(string landId)
        {
            var intent = new UIIntent(EUITYPE.MathWorldDIY);
            intent.PutExtra("CityId", _cityId);
            intent.PutExtra("LandId", landId);
            intent.PutExtra("IsInGuide", _isInGuide);
            // IsCompletion reads the layout, so this must run only after the city has loaded.
            intent.PutExtra("IsCompletion", IsCompletion());
            intent.LoadDoneCallback = (ui) =>
            {
                UIManager.Instance.CloseUI(this);
            };
            UIManager.Instance.OpenUI(intent);
        }

        #endregion
        
        #region 登录事件

        /// <summary>
        /// 登录事件
        /// </summary>
        /// <param name="result"></param>
        private void OnLoginEvent(bool result)
        {
            if (result)
            {
                // A successful login event sends the player back to the city list, even in the
                // middle of the guide.
                _handelAble = false;
                OpenCityListUI();
            }
        }

        #endregion
        
        #region 地块变更

        /// <summary>
        /// 地块变更事件刷新
        /// </summary>
        /// <param name="cityId"></param>
        /// <param name="landId"></param>
        private void OnUpdateLandEvent(string cityId, string landId)
        {
            // Events for other cities are ignored. When the city archive is missing, null is
            // passed for the land.
            if (_cityId == cityId)
            {
                var cityArchive = GetCityArchive();
                var landArchive = cityArchive != null ? cityArchive.GetLandArchiveInfo(landId) : null;
                _cityMapLayout.UpdateLand(landId, landArchive);
            }
        }

        #endregion

        #region 城市完成动效
        
        /// <summary>
        /// 当前城市是否已经完成装扮
        /// </summary>
        /// <returns></returns>
        private bool IsCompletion()
        {
            var cityArchive = GetCityArchive();
            if (cityArchive == null)
            {
                return false;
            }
            // The land count of the loaded layout is passed to the archive, which decides
            // completion; without an archive the city counts as not complete.
            return cityArchive.IsCompletion(_cityMapLayout.LandItemArray.Length);
        }

        /// <summary>
        /// 城市庆祝动效
        /// </summary>
        /// <returns></returns>
        private IEnumerator ICompletionEffect()
        {
            var particle1 = Instantiate(_completionEffectPrefab, transform);
            var particle2 = Instantiate(_completionEffectPrefab, transform);
            particle2.gameObject.SetActive(false);
            AudioManager.Instance.PlaySound(_completionClip);
            // maxDuration is the largest duration plus start delay among the effect's particle
            // systems. For example, a 3 s system with a 0.5 delay and a 2 s system with a 1.5
            // delay both give 3.5. The second copy then appears at 2.5 s, the first is switched
            // off for one frame at 5.0 s and back on, and both are destroyed 4.0 s later.
            var maxDuration = 0f;
            foreach (var particle in particle1.GetComponentsInChildren<ParticleSystem>())
            {
                if (particle != null)
                {
                    if (particle.main.duration + particle.main.startDelayMultiplier > maxDuration)
                    {
                        maxDuration = particle.main.duration + particle.main.startDelayMultiplier;
                    }
                }
            }
            yield return new WaitForSeconds(maxDuration - 1f);
            particle2.gameObject.SetActive(true);
            yield return new WaitForSeconds(maxDuration - 1f);
            particle1.gameObject.SetActive(false);
            yield return null;
            particle1.gameObject.SetActive(true);
            yield return new WaitForSeconds(maxDuration + 0.5f);
            GameObject.Destroy(particle1);
            GameObject.Destroy(particle2);
        }

        #endregion
        
        #region 异常捕获

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="msg"></param>
        private void ExceptionHandle(string msg)
        {
            XMDebug.LogError(msg);
            // Input is turned off for good, and the main menu closes this screen once it has
            // loaded.
            _handelAble = false; 
            var intent = new UIIntent(EUITYPE.MainMenu);
            intent.LoadDoneCallback = (ui) =>
            {
                UIManager.Instance.CloseUI(this);
            };
            UIManager.Instance.OpenUI(intent);
        }
        
        #endregion

        #region 背景音乐

        /// <summary>
        /// 加载背景音乐资源
        /// </summary>
        private void LoadBgm()
        {
            // The clip comes from a hot-update bundle. Loading is asynchronous and ends in
            // OnBgmLoaded.
            var item = new AssetItem("audio/bgm", "MathCityBgm")
                   .SetHotUpdate(true)
                   .SetFinishCallBack(OnBgmLoaded);
            ResourcesManager.Instance.Load(item);
        }
        
        /// <summary>
        /// 背景音乐加载回调
        /// </summary>
        /// <param name="item"></param>
        private void OnBgmLoaded(AssetItem item)
        {
            if (item == null)
            {
                Debug.LogError("背景音乐资源加载失败");
                return;
            }
            if (item.AssetStage == EASSETSTAGE.LOADED)
            {
                _bgm = item.AssetObjectDic[item.AssetNameList[0]] as AudioClip;
                AudioManager.Instance.PlayMusic(_bgm);
                AudioManager.Instance.PlayMusic();
                // The asset item is unloaded 5 s later through the coroutine manager, so the timer
                // does not depend on this screen still existing. The clip stays in _bgm so
                // OnDestroy can unload its data.
                Delay.DelayInvoke(CoroutineManager.Instance, () =>
                {
                    ResourcesManager.Instance.UnLoad(item);
                }, 5f);
            }
            else
            {
                Debug.LogError("背景音乐资源加载失败:" + item.AssetBundleName);
            }
        }
        
        #endregion
    }
}
