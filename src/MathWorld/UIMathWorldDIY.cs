/*
 * Runs the screen where the player dresses a plot of land in a city. Picking an item from a tagged
 * list starts a drag, and the drop lands on the dress panel. Confirming builds a purchase list,
 * buys any items the player lacks one request at a time, and then uploads the panel's preview
 * archive. Two dictionaries shared across methods record pending changes: _previewDic holds net
 * counts per dress type and id since the last flush, and _waitRefreshDressDic holds ids whose list
 * cells need redrawing; RefreshDressData flushes both. The inherited _handelAble flag gates input:
 * actions clear it when they start, and the drag and save paths set it again when they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

namespace MathWorld
{
    public class UIMathWorldDIY : UIBase
    {
        [SerializeField] private UIButton _returnBtn;
        [SerializeField] private CoinDisplayer _coinDisplayer;
        [SerializeField] private AudioClip _coinLackClip;
        [SerializeField] private AudioClip _chooseHouseClip;
        [SerializeField] private AudioClip _saveSuccessClip;
        private string _guideKey = "MathWorldDIYGuide";
        
        private string _cityId;
        private string _landId;
        [SerializeField] private DIYDressTagList[] _dressTagListArray;
        private DIYDressTagList _currentDressTagList;
        [SerializeField] private Image _dressListFrame;
        [SerializeField] private DIYDressDrag _dressDrag;
        private Toggle _currentTog;
        /// <summary>
        /// Ids per dress type whose list cells must be redrawn. Dress-info broadcasts and
        /// RefreshDressData fill it, and RefreshDressData empties it after the redraw.
        /// </summary>
        private Dictionary<LandDressType,List<string>> _waitRefreshDressDic;
        /// <summary>
        /// Net count per dress type and id since the last flush: +1 for each pick from a list, -1
        /// when that pick fails to drop, and -1 for an old piece replaced on the panel. The confirm
        /// path reads the list amounts of these ids to decide what to buy.
        /// </summary>
        private Dictionary<LandDressType,Dictionary<string,int>> _previewDic;
        [SerializeField] private GameObject _notEnoughCoinTip;
        [SerializeField] private UIButton _goExerciseBtn;
        [SerializeField] private AudioClip _notEnoughCoinClip;
        [SerializeField] private UIButton _closeNotEnoughCoinTipBtn;
        [SerializeField] private Transform _tagParent;
        [SerializeField] private Transform _dressListParent;
        [SerializeField] private Transform _dressChooseParent;
        [SerializeField] private DIYDressPanel _dressPanel;
        [SerializeField] private DIYGuide _guidePanel;
        [SerializeField] private Animator _guideClickAnimat;
        [SerializeField] private AudioClip[] _guideAudioArray;
        [SerializeField] private GameObject[] _guideMaskArray;
        [SerializeField] private Transform _guideUILayer;
        /// <summary>
        /// PlayerPrefs key that limits the click hint on the go-exercise button to the first coin
        /// shortage.
        /// </summary>
        private const string _guideGoExerciseKey = "MathWorldDIYGoExerciseGuide";

        /// <summary>
        /// Read from the IsCompletion extra and handed back to the city map unchanged as
        /// IsBeforeCompletion.
        /// </summary>
        private bool _isBeforeCompletion;
        /// <summary>
        /// When true, the guide coroutine runs, and picks and drops leave _previewDic untouched, so
        /// the guided placement adds no preview counts.
        /// </summary>
        private bool _isInGuide;
        
        /// <summary>
        /// Hides every guide visual and the coin tip at the start, so they appear only when the
        /// guide or a failed purchase shows them. The dictionaries are created before listeners are
        /// added because update broadcasts write into _waitRefreshDressDic.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            UmengHandle.Instance.Event(UmengEvent.world_diy);
            _guidePanel.gameObject.SetActive(false);
            _guideClickAnimat.gameObject.SetActive(false);
            for (int i = 0; i < _guideMaskArray.Length; i++)
            {
                _guideMaskArray[i].gameObject.SetActive(false);
            }
            _waitRefreshDressDic = new Dictionary<LandDressType, List<string>>();
            _previewDic = new Dictionary<LandDressType, Dictionary<string, int>>();
            AddListener();
            AdapterUI();
            _coinDisplayer.Init(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal,true);
            // Drags started by OnDressClick or OnDressPanelDressDrag report each move to the panel
            // through OnDragCallback and finish in OnDragUpCallback.
            _dressDrag.Init(OnDragCallback,OnDragUpCallback);
            _notEnoughCoinTip.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Reads the city id, the land id, and the guide and completion flags from the opening
        /// intent, then sets up the panel and lists. Both ids are required: if either is null or
        /// empty, the UI closes at once and nothing is initialized. Each flag stays false when its
        /// extra is absent or its text does not parse as a bool.
        /// </summary>
        protected override void GetIntentHandle(UIIntent intent)
        {
            base.GetIntentHandle(intent);
            _cityId = intent.GetExtra("CityId") as string;
            _landId = intent.GetExtra("LandId") as string;
            if (intent.ExistExtra("IsInGuide"))
            {
                bool.TryParse(intent.GetExtra("IsInGuide").ToString(),out _isInGuide);
            }
            if (string.IsNullOrEmpty(_cityId) || string.IsNullOrEmpty(_landId))
            {
                XMDebug.LogError("异常:进入DIY城市id为空");
                UIManager.Instance.CloseUI(this);
                return;
            }

            if (intent.ExistExtra("IsCompletion"))
            {
                bool.TryParse(intent.GetExtra("IsCompletion").ToString(),out _isBeforeCompletion);
            }
            // The panel is set up first, then the lists, and then the first tag is selected, so
            // the first tab is the one shown on open.
            InitDressPanel();
            InitDressList();
            OnDressTagClick(_dressTagListArray[0]);
            // In guide mode, input and scrolling are locked before the guide starts; the coroutine
            // unlocks input only for its one placement step.
            if (_isInGuide)
            {
                _handelAble = false;
                SetScrollAble(false);
                StartCoroutine(IShowGuide());
            }
        }

        /// <summary>
        /// Removes listeners, then stops and unloads the audio data of the four serialized clips
        /// and of every guide clip.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListener();
            List<AudioClip> audioClipList = new List<AudioClip>
            {
                _coinLackClip,
                _chooseHouseClip,
                _saveSuccessClip,
                _notEnoughCoinClip
            };
            audioClipList.AddRange(_guideAudioArray);
            for (int i = 0; i < audioClipList.Count; i++)
            {
                AudioManager.Instance.StopSound(audioClipList[i]);
                audioClipList[i].UnloadAudioData();
                audioClipList[i] = null;
            }
        }
        
        /// <summary>
        /// Back is ignored while the guide panel is up. An open coin tip gets the close handling
        /// first; otherwise Back acts like the return button.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_guidePanel.gameObject.activeInHierarchy) return;
            if(_notEnoughCoinTip.gameObject.activeInHierarchy)
            {
                OnCloseNotEnoughCoinTipClick();
                return;
            }
            OnReturnBtnClick();
        }
        
        private void AddListener()
        {
            BroadcastManager.AddListener<bool>(EventName.MathWorldLoginEvent,OnLoginEvent);
            BroadcastManager.AddListener<LandDressType,string>(EventName.MathWorldUpdateDressInfoEvent,OnUpdateDressInfoEvent);
            _returnBtn.SetClickCallback(OnReturnBtnClick);
            // Each lambda captures its own iteration variable, so a click selects the tag that
            // owns the button.
            foreach (var tagList in _dressTagListArray)
            {
                tagList.Btn.SetClickCallback(()=>OnDressTagClick(tagList));
            }
            _closeNotEnoughCoinTipBtn.SetClickCallback(OnCloseNotEnoughCoinTipClick);
            _goExerciseBtn.SetClickCallback(OnGoExerciseClick);
        }

        private void RemoveListener()
        {
            BroadcastManager.RemoveListener<bool>(EventName.MathWorldLoginEvent,OnLoginEvent);
            BroadcastManager.RemoveListener<LandDressType,string>(EventName.MathWorldUpdateDressInfoEvent,OnUpdateDressInfoEvent);
            _returnBtn.RemoveClickCallback(OnReturnBtnClick);
            // All callbacks are removed from the tag buttons because the lambdas made in
            // AddListener have no reference kept to remove them by.
            foreach (var tagList in _dressTagListArray)
            {
                tagList.Btn.RemoveAllClickCallback();
            }
            _closeNotEnoughCoinTipBtn.RemoveClickCallback(OnCloseNotEnoughCoinTipClick);
            _goExerciseBtn.RemoveClickCallback(OnGoExerciseClick);
        }

        /// <summary>
        /// After a successful login broadcast, the city list opens and this UI closes once that
        /// list has loaded; input stays locked in between. A false result does nothing.
        /// </summary>
        private void OnLoginEvent(bool result)
        {
            if (result)
            {
                _handelAble = false;
                UIIntent intent = new UIIntent(EUITYPE.MathWorldCityList);
                intent.LoadDoneCallback = ui =>
                {
                    UIManager.Instance.CloseUI(this);
                };
                UIManager.Instance.OpenUI(intent);
            }
        }

        /// <summary>
        /// Updates are only queued here; the cells are redrawn on the next RefreshDressData.
        /// </summary>
        private void OnUpdateDressInfoEvent(LandDressType type,string id)
        {
            AddWaitRefreshDressDic(type,id);
        }
        
        /// <summary>
        /// Merges every id with a preview count into the wait list of its type, so cells whose
        /// amounts were changed by previews get redrawn. It then calls UpdateView once per queued
        /// id on each tag list of that type, and clears both dictionaries so counting restarts from
        /// zero after every save, failure or undo. Example: preview {Roof: {r1: 1}} and wait {Roof:
        /// [r1, r2]} give UpdateView(r1) and UpdateView(r2) on the roof list, with r1 only once.
        /// </summary>
        private void RefreshDressData()
        {
            foreach (var previewData in _previewDic)
            {
                if (!_waitRefreshDressDic.ContainsKey(previewData.Key))
                {
                    _waitRefreshDressDic.Add(previewData.Key,new List<string>());
                }
                foreach (var id in previewData.Value)
                {
                    if (!_waitRefreshDressDic[previewData.Key].Contains(id.Key))
                    {
                        _waitRefreshDressDic[previewData.Key].Add(id.Key);
                    }
                }
            }

            foreach (var dictionary in _waitRefreshDressDic)
            {
                if (dictionary.Value.Count > 0)
                {
                    for (int i = 0; i < _dressTagListArray.Length; i++)
                    {
                        if (_dressTagListArray[i].DressType == dictionary.Key)
                        {
                            for (int j = 0; j < dictionary.Value.Count; j++)
                            {
                                _dressTagListArray[i].DressList.UpdateView(dictionary.Value[j]);
                            }
                        }
                    }
                }
            }
            _waitRefreshDressDic.Clear();
            _previewDic.Clear();
        }

        /// <summary>
        /// The flag is cleared before the map opens so repeat clicks during loading do nothing. It
        /// is not set back because this UI is closed by the action handed to the map.
        /// </summary>
        private void OnReturnBtnClick()
        {
            if (_handelAble)
            {
                _handelAble = false;
                OpenCityMap();
            }
        }

        /// <summary>
        /// Opens the city map for this city and hands it an action, under OnCityLoadDone, that
        /// closes this UI, plus the guide and completion flags. isInGuideEnd is true only when the
        /// guide coroutine calls this.
        /// </summary>
        private void OpenCityMap(bool isInGuideEnd = false)
        {
            UIIntent intent = new UIIntent(EUITYPE.MathWorldCityMap);
            intent.PutExtra("CityId",_cityId);
            Action onCityLoadDone = () =>
            {
                UIManager.Instance.CloseUI(this);
            };
            intent.PutExtra("OnCityLoadDone",onCityLoadDone);
            intent.PutExtra("IsInGuide",_isInGuide);
            intent.PutExtra("IsInGuideEnd",isInGuideEnd);
            intent.PutExtra("IsBeforeCompletion", _isBeforeCompletion);
            UIManager.Instance.OpenUI(intent);
        }
        
        /// <summary>
        /// Refuses to switch tabs while input is locked or the tag is already current. It also
        /// refuses while the panel holds a placement not yet confirmed, and shakes the OK button
        /// instead. Otherwise the old tag is deselected, the new one is selected, and a page-view
        /// analytics event records its type.
        /// </summary>
        private void OnDressTagClick(DIYDressTagList tagList)
        {
            if (!_handelAble || _currentDressTagList == tagList) return;
            if (_dressPanel.IsHaveWaitKeep())
            {
                _dressPanel.ShakeOkBtn();
                return;
            }

            if (_currentDressTagList != null)
            {
                _currentDressTagList.SelectState(false);
            }
            _currentDressTagList = tagList;
            _currentDressTagList.SelectState(true);

            //打点统计
            if (tagList.DressType == LandDressType.House)
            {
                UmengHandle.Instance.Event(UmengEvent.world_diy_page,"房子");
            }
            else if (tagList.DressType == LandDressType.Roof)
            {
                UmengHandle.Instance.Event(UmengEvent.world_diy_page,"屋顶");
            }
            else if (tagList.DressType == LandDressType.Decorate)
            {
                UmengHandle.Instance.Event(UmengEvent.world_diy_page,"装饰");
            }
        }
        
        /// <summary>
        /// The tip stays open while the click hint on the go-exercise button is showing.
        /// </summary>
        private void OnCloseNotEnoughCoinTipClick()
        {
            if (!_guideClickAnimat.gameObject.activeInHierarchy)
            {
                _notEnoughCoinTip.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes the city map and opens exercise choose. Once that has loaded, it releases the
        /// dress provider and closes this UI, so the input flag is never set back.
        /// </summary>
        private void OnGoExerciseClick()
        {
            if (!_handelAble) return;
            _handelAble = false;
            UIManager.Instance.CloseUI(EUITYPE.MathWorldCityMap);
            UIIntent intent = new UIIntent(EUITYPE.ExerciseChoose);
            intent.LoadDoneCallback = ui =>
            {
                ProxyMathWorld.Instance.ReleaseDressProvider();
                UIManager.Instance.CloseUI(this);
            };
            UIManager.Instance.OpenUI(intent);
        }

        /// <summary>
        /// Shrinks the list frame and each list by the gap between the build height and the actual
        /// root height. For example, a build height of 1334 and a root height of 1200 take 134 off
        /// each; a taller root gives a negative gap, so they grow. On screens wider than 16:9, the
        /// panel, the coin-tip background, the click hint and guide masks 1 and 2 are scaled by
        /// root height over build height.
        /// </summary>
        private void AdapterUI()
        {
            var temp2 = ConfigManager.Instance.BuildHeight - UIManager.Instance.UIRootSize.y;
            
            (_dressListFrame.transform as RectTransform).sizeDelta -= new Vector2(0f,temp2);
            foreach (var tagList in _dressTagListArray)
            {
                tagList.DressList.GetComponent<RectTransform>().sizeDelta -= new Vector2(0f,temp2);
            }

            const float baseWZY = 16f / 9f;
            float wzy = (float)Screen.width / Screen.height;
            if (wzy > baseWZY)
            {
                float scale = UIRoot.UIRootSize.y / ConfigManager.Instance.BuildHeight;
                _dressPanel.transform.localScale = Vector3.one * scale;
                _notEnoughCoinTip.transform.Find("Bg").localScale = Vector3.one * scale;
                _guideClickAnimat.transform.localScale = Vector3.one * scale;
                _guideMaskArray[1].transform.localScale *= scale;
                _guideMaskArray[2].transform.localScale *= scale;
            }

            // Stretches guide mask 0 vertically by the first list's height, taken after the resize
            // above, divided by 608.7; a list 304.35 tall halves its y scale. This line must stay
            // after the list resize.
            _guideMaskArray[0].transform.localScale = new Vector3(_guideMaskArray[0].transform.localScale.x,_guideMaskArray[0].transform.localScale.y * (_dressTagListArray[0].DressList.GetComponent<RectTransform>().sizeDelta.y / 608.7f),_guideMaskArray[0].transform.localScale.z);
        }

        /// <summary>
        /// Hands the panel the confirm path, the list reset on undo, a reader of the input lock,
        /// and the drag starter for pieces already placed.
        /// </summary>
        private void InitDressPanel()
        {
            _dressPanel.Init(_cityId,_landId,OnClickDressCallback,OnUndoDressCallback,GetHandelAble,OnDressPanelDressDrag);
        }
        
        /// <summary>
        /// Binds each list to its dress type with OnDressClick as the pick handler. Every tag
        /// starts unselected, so the first OnDressTagClick finds no current tag to clear.
        /// </summary>
        private void InitDressList()
        {
            foreach (var tagList in _dressTagListArray)
            {
                tagList.DressList.Init(tagList.DressType,OnDressClick);
                tagList.SelectState(false);
            }
        }

        /// <summary>
        /// Scripted guide, which needs at least four guide clips and four masks. It moves the click
        /// hint and the drag helper onto the guide layer, then plays clip 0 over mask 0 and clip 1
        /// over mask 1. Next it copies the top cell of the first list and lets the guide panel
        /// drive one placement of it. The OK button is then spotlit and the guide confirms the
        /// placement. Masks 2 and 3 point at the tags and the return button before the city map
        /// opens in guide-end mode.
        /// </summary>
        private IEnumerator IShowGuide()
        {
            GameObject[] guideCircle = new GameObject[2];
            guideCircle[0] = _guideClickAnimat.transform.Find("Circle").gameObject;
            guideCircle[1] = _guideClickAnimat.transform.Find("Circle01").gameObject;
            _guideClickAnimat.transform.SetParent(_guideUILayer);
            _dressDrag.transform.SetParent(_guideUILayer);
            int audioIndex = 0;
            int maskIndex = 0;
            _guidePanel.gameObject.SetActive(true);
            _guideMaskArray[maskIndex].SetActive(true);
            yield return IPlayGuideAudio(audioIndex);
            _guideMaskArray[maskIndex].SetActive(false);
            audioIndex++;
            maskIndex++;
            _guideMaskArray[maskIndex].SetActive(true);
            yield return IPlayGuideAudio(audioIndex);
            var copySource = _dressTagListArray[0].DressList.YScroller.TopCell() as DIYDressItem;
            // The copy has its item script disabled and is placed first among the guide layer's
            // children, so it is drawn beneath the layer's other visuals.
            var item = Instantiate(copySource, _guideUILayer.transform).GetComponent<DIYDressItem>();
            item.enabled = false;
            item.transform.SetAsFirstSibling();
            item.transform.position = copySource.gameObject.transform.position;
            var itemSize = item.transform.GetComponent<RectTransform>().sizeDelta;
            item.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f,0.5f);
            item.transform.localPosition = (Vector2)item.transform.localPosition + new Vector2(itemSize.x / 2,-itemSize.y / 2);
            // Passes the guide panel a pick callback that runs the normal OnDressClick and hides
            // the copy's new tag. OnDressClick needs _handelAble, which is set true just below.
            // The panel also gets the copy's size and position, the house position, and a drop
            // callback that places the piece on the panel directly.
            _guidePanel.BeginGuide(copySource.DressData, data =>
            {
                bool isNew = copySource.IsNewDress;
                OnDressClick(data, isNew);
                if (isNew)
                {
                    var newTag = item.transform.Find("NewTag").gameObject;
                    if (newTag != null)
                    {
                        newTag.SetActive(false);
                    }
                }
            },itemSize ,item.transform.position,_dressPanel.GetHousePos(),vec =>
            {
                _dressPanel.DragUpHandle(copySource.DressData, vec, false);
            });
            _guidePanel.AdaptiveDressImgScale(_dressPanel.transform.localScale.x);
            _handelAble = true;
            // Polls once per frame until the panel holds a placement waiting to be kept, then
            // locks input again and removes the copy.
            while (!_dressPanel.IsHaveWaitKeep())
            {
                yield return null;
            }
            _handelAble = false;
            _guidePanel.StopHandMove();
            Destroy(item.gameObject);
            audioIndex++;
            SpotlightAmin(_dressPanel.GetOkBtn().transform.position);
            yield return IPlayGuideAudio(audioIndex);
            yield return IPlaySpotAmin();
            AudioManager.Instance.PlaySound(_saveSuccessClip);
            _dressPanel.OnGuideOk();
            // Waits a fixed 2.667 seconds after the guided save before moving on to the tags step.
            yield return new WaitForSeconds(2.667f);
            _guideMaskArray[maskIndex].SetActive(false);
            audioIndex++;
            maskIndex++;
            _guideMaskArray[maskIndex].transform.position = _tagParent.transform.position;
            _guideMaskArray[maskIndex].SetActive(true);
            // Clip 3 spans two steps: 5 seconds over the tags mask, then its length minus 5 over
            // the return-button mask, so the two waits add up to the clip's length.
            yield return IPlayGuideAudio(audioIndex,5f);
            _guideMaskArray[maskIndex].SetActive(false);
            maskIndex++;
            _guideMaskArray[maskIndex].transform.position = _returnBtn.transform.position;
            _guideMaskArray[maskIndex].SetActive(true);
            SpotlightAmin(_returnBtn.transform.position);
            yield return new WaitForSeconds(_guideAudioArray[audioIndex].length - 5f);
            yield return IPlaySpotAmin();
            _guideMaskArray[maskIndex].SetActive(false);
            OpenCityMap(true);

            // Places the click hint at a position with its animator stopped and its circles
            // hidden, so it stays still until IPlaySpotAmin starts it.
            void SpotlightAmin(Vector3 vec)
            {
                foreach (var circle in guideCircle)
                {
                    circle.gameObject.SetActive(false);
                }
                _guideClickAnimat.transform.position = vec;
                _guideClickAnimat.enabled = false;
                _guideClickAnimat.gameObject.SetActive(true);
            }

            // Shows the circles, starts the animator, plays the click sound and waits one length
            // of the current clip on layer 0 before hiding the hint.
            IEnumerator IPlaySpotAmin()
            {
                foreach (var circle in guideCircle)
                {
                    circle.gameObject.SetActive(true);
                }
                _guideClickAnimat.enabled = true;
                CommonAudioResManager.Instance.PlayAudio("Audio/ClickUIBtn");
                yield return new WaitForSeconds(_guideClickAnimat.GetCurrentAnimatorClipInfo(0)[0].clip.length);
                _guideClickAnimat.gameObject.SetActive(false);
            }

            // Plays a guide clip, then waits for the given time, or for the clip's full length
            // when time is left at -1.
            IEnumerator IPlayGuideAudio(int index, float time = -1f)
            {
                AudioManager.Instance.PlaySound(_guideAudioArray[index]);
                if (time != -1f)
                {
                    yield return new WaitForSeconds(time);
                }
                else
                {
                    yield return new WaitForSeconds(_guideAudioArray[index].length);
                }
            }
        }

        /// <summary>
        /// Starts dragging a picked list item; input and scrolling stay locked until
        /// OnDragUpCallback. Picking a non-house item while the panel has no house plays a hint
        /// sound and animates the House tag, but the drag still starts. Outside the guide, the pick
        /// counts +1 in the preview, which lowers the list's shown amount by one.
        /// </summary>
        private void OnDressClick(MathWorldDressData dressData,bool isNew)
        {
            if (!_handelAble) return;
            _handelAble = false;
            SetScrollAble(false);
            if (!_dressPanel.IsHaveHouse() && dressData.Type != LandDressType.House)
            {
                AudioManager.Instance.PlaySound(_chooseHouseClip);
                TagHint(LandDressType.House);
            }
            CommonAudioResManager.Instance.PlayAudio("Audio/ClickUIBtn");
            _dressDrag.Begin(dressData,false);
            if (isNew && _currentDressTagList != null)
            {
                _currentDressTagList.DressList.RemoveNewTag(dressData);
            }
            if (!_isInGuide)
            {
                AddPreviewDataHandle(dressData.Type, dressData.Id, 1);
            }
        }

        /// <summary>
        /// Starts a drag from a piece already on the panel. The preview is not changed here;
        /// OnDragUpCallback settles counts using the old id that the panel returns.
        /// </summary>
        private void OnDressPanelDressDrag(MathWorldDressData dressData, string oldId)
        {
            if (!_handelAble) return;
            _handelAble = false;
            SetScrollAble(false);
            CommonAudioResManager.Instance.PlayAudio("Audio/ClickUIBtn");
            _dressDrag.Begin(dressData, true);
        }
        
        private void OnDragCallback(MathWorldDressData dressData,Vector2 vec)
        {
            _dressPanel.DragHandle(dressData,vec);
        }

        /// <summary>
        /// Settles preview counts after a drop. For a list pick, failure undoes the +1 from
        /// OnDressClick. For a panel drag, failure with an old id counts that id +1. On success
        /// from either source, an old id counts -1, giving one back to its list. Example: a roof
        /// with list amount 2 is picked (amount 1) and dropped successfully on a slot holding r0,
        /// so r0's amount rises by one. Input and scrolling unlock in every case.
        /// </summary>
        private void OnDragUpCallback(MathWorldDressData dressData,Vector2 vec,bool isFromDressPanel)
        {
            (bool isSuccess, string oldId) = _dressPanel.DragUpHandle(dressData, vec,isFromDressPanel);
            //DIY引导不用预览刷新数据
            if (!_isInGuide)
            {
                if (!isSuccess)
                {
                    if (!isFromDressPanel)
                    {
                        AddPreviewDataHandle(dressData.Type, dressData.Id, -1);
                    }
                    else if (!string.IsNullOrEmpty(oldId))
                    {
                        AddPreviewDataHandle(dressData.Type, oldId, 1);
                    }
                }
                else if (!string.IsNullOrEmpty(oldId))
                {
                    AddPreviewDataHandle(dressData.Type, oldId, -1);
                }
            }
            _handelAble = true;
            SetScrollAble(true);
        }

        /// <summary>
        /// A missing type or id entry starts at zero before count is added, so the first -1 for an
        /// id gives -1.
        /// </summary>
        private void AddPreviewDataHandle(LandDressType type,string id,int count)
        {
            if (!_previewDic.ContainsKey(type))
            {
                _previewDic.Add(type,new Dictionary<string, int>());
            }
            if (!_previewDic[type].ContainsKey(id))
            {
                _previewDic[type].Add(id,0);
            }
            _previewDic[type][id] += count;
            // The list amount moves opposite to the preview count, so picking an item lowers its
            // shown amount by one. The list of the item's own type is changed.
            foreach (var tagList in _dressTagListArray)
            {
                if (tagList.DressType == type)
                {
                    tagList.DressList.AddDressInfoAmount(id,-count);
                }
            }
        }

        /// <summary>
        /// An undo on the panel discards all preview counts and redraws the affected cells.
        /// </summary>
        private void OnUndoDressCallback()
        {
            RefreshDressData();
        }
        
        /// <summary>
        /// Drags and the list motion turn vertical scrolling off on every tag list and turn it back
        /// on when they finish.
        /// </summary>
        private void SetScrollAble(bool bo)
        {
            foreach (var tagList in _dressTagListArray)
            {
                tagList.DressList.GetComponent<ScrollRect>().vertical = bo;
            }
        }

        /// <summary>
        /// Records the tag's guide key as 1 in PlayerPrefs, then plays the list's down-to-up
        /// motion. Input and scrolling stay locked for the delay the list returns.
        /// </summary>
        private IEnumerator IListDownToUp(DIYDressTagList tagList)
        {
            _handelAble = false;
            SetScrollAble(false);
            PlayerPrefs.SetInt(tagList.GuideKey,1);
            PlayerPrefs.Save();
            var delay = tagList.DressList.ListDownToUp();
            yield return new WaitForSeconds(delay);
            _handelAble = true;
            SetScrollAble(true);
        }
        
        /// <summary>
        /// Fires the Hint trigger on the button animator of each tag of the given type.
        /// </summary>
        private void TagHint(LandDressType type)
        {
            foreach (var tagList in _dressTagListArray)
            {
                if (tagList.DressType == type)
                {
                    tagList.Btn.GetComponent<Animator>().SetTrigger("Hint");
                }
            }
        }

        /// <summary>
        /// Passed to the panel in InitDressPanel as its reader of the input lock.
        /// </summary>
        public bool GetHandelAble()
        {
            return _handelAble;
        }

        /// <summary>
        /// Queues an id for redraw under its type, creating the list on first use and skipping
        /// duplicates.
        /// </summary>
        private void AddWaitRefreshDressDic(LandDressType type,string id)
        {
            if (!_waitRefreshDressDic.ContainsKey(type))
            {
                _waitRefreshDressDic.Add(type,new List<string>());
            }

            if (!_waitRefreshDressDic[type].Contains(id))
            {
                _waitRefreshDressDic[type].Add(id);
            }
        }
        
        /// <summary>
        /// Confirm path. For each previewed id, a negative list amount means more copies are placed
        /// than owned, and the shortfall is bought: amount -2 for an item costing 30 gives 2 copies
        /// and 60 coins. An item with Coin -1 aborts with a toast, and a total above the player's
        /// coins shows the not-enough-coins tip; both cases reset the previews and report failure
        /// to the panel. Otherwise purchases run through IBuyDress before the upload, and with
        /// nothing to buy the archive uploads at once.
        /// </summary>
        private void OnClickDressCallback()
        {
            if (!_handelAble) return;
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
            }
            _handelAble = false;
            Dictionary<MathWorldDressData,int> buyDictionary = new Dictionary<MathWorldDressData, int>();
            foreach (var type in _previewDic)
            {
                foreach (var tag in _dressTagListArray)
                {
                    if (tag.DressType == type.Key)
                    {
                        foreach (var id in type.Value)
                        {
                            int count = tag.DressList.GetDressInfoAmount(id.Key);
                            if (count < 0)
                            {
                                buyDictionary.Add(ProxyMathWorld.Instance.DressXmlData.GetDataById(type.Key, id.Key), Math.Abs(count));
                            }
                        }
                    }
                }
            }
            // The price loop stops at the first item with Coin -1, and then nothing is bought,
            // even items that have a price.
            bool notSale = false;
            if (buyDictionary.Count > 0)
            {
                int totalPrice = 0;
                foreach (KeyValuePair<MathWorldDressData,int> buyData in buyDictionary)
                {
                    if (buyData.Key.Coin == -1)
                    {
                        notSale = true;
                        break;
                    }
                    totalPrice += buyData.Key.Coin * buyData.Value;
                    XMDebug.Log("购买id:" + buyData.Key.Id,"购买价格:" + buyData.Key.Coin,"购买数量:" + buyData.Value);
                    if(buyData.Key.Type == LandDressType.House)
                    {
                        UmengHandle.Instance.Event(UmengEvent.coin_buy,"房子");
                    }
                    else if (buyData.Key.Type == LandDressType.Roof)
                    {
                        UmengHandle.Instance.Event(UmengEvent.coin_buy,"屋顶");
                    }
                    else if (buyData.Key.Type == LandDressType.Decorate)
                    {
                        UmengHandle.Instance.Event(UmengEvent.coin_buy,"装饰物");
                    }
                }

                if (!notSale)
                {
                    int coinTotal = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal;
                    if (coinTotal >= totalPrice)
                    {
                        StartCoroutine(IBuyDress(buyDictionary, BuyDressDone));
                    }else
                    {
                        RefreshDressData();
                        AudioManager.Instance.PlaySound(_coinLackClip);
                        _dressPanel.DressResult(false);
                        AudioManager.Instance.PlaySound(_notEnoughCoinClip);
                        _notEnoughCoinTip.gameObject.SetActive(true);
                        // The click hint shows only while the PlayerPrefs key is still 0, and it
                        // also keeps the tip from closing.
                        if (PlayerPrefs.GetInt(_guideGoExerciseKey) == 0)
                        {
                            PlayerPrefs.SetInt(_guideGoExerciseKey,1);
                            PlayerPrefs.Save();
                            _guideClickAnimat.gameObject.SetActive(true);
                        }else
                        {
                            _guideClickAnimat.gameObject.SetActive(false);
                        }
                        _handelAble = true;
                    }
                }
                else
                {
                    RefreshDressData();
                    CommonUtil.ShowToast("要购买的物品是非卖品");
                    _dressPanel.DressResult(false);
                    _handelAble = true;
                }
            }
            else
            {
                SendDressArchive();
            }
        }

        /// <summary>
        /// A failed purchase resets the previews and re-enables input without uploading; purchases
        /// that already succeeded in the same batch are not undone here.
        /// </summary>
        private void BuyDressDone(bool result)
        {
            if(result)
            {
                SendDressArchive();
            }else
            {
                RefreshDressData();
                _dressPanel.DressResult(false);
                _handelAble = true;
            }
        }
        
        /// <summary>
        /// Sends one buy request per item with its count, waiting for each response before sending
        /// the next and stopping at the first failure. Login errors go to the login manager, and
        /// other errors show the server message. The loop runs over a copy so that changes to the
        /// caller's dictionary during the waits cannot break it. endCallback receives true when
        /// every sent request succeeded, which includes an empty dictionary.
        /// </summary>
        private IEnumerator IBuyDress(Dictionary<MathWorldDressData,int> data,Action<bool> endCallback)
        {
            bool isBuyResult = true;
            var copy = new Dictionary<MathWorldDressData, int>(data);
            foreach (KeyValuePair<MathWorldDressData,int> dataPair in copy)
            {
                bool isSending = true;
                ProxyMathWorld.Instance.OnSendServerRequest(new BuyDressRequest(dataPair.Key, resultData =>
                {
                    if (resultData.ErrorCode != EERRORCODE.RequestSuccess)
                    {
                        if (!LoginManager.Instance.DealLoginException(resultData.ErrorCode))
                        {
                            CommonUtil.ShowToast(resultData.Msg);
                        }
                        isBuyResult = false;
                    }
                    isSending = false;
                },dataPair.Value));
                while (isSending)
                {
                    yield return null;
                }
                if (!isBuyResult)
                {
                    break;
                }
            }
            endCallback?.Invoke(isBuyResult);
        }
        
        /// <summary>
        /// Uploads the panel's preview archive for this city; the reply goes to
        /// SendDressArchiveDone.
        /// </summary>
        private void SendDressArchive()
        {
            ProxyMathWorld.Instance.OnSendServerRequest(new UploadLandRequest(_cityId,_dressPanel.PreviewArchive, SendDressArchiveDone));
        }
        
        /// <summary>
        /// Reports the upload result to the panel and plays the save sound on success. Either way
        /// the previews are reset and input is unlocked, which ends the confirm path.
        /// </summary>
        private void SendDressArchiveDone(NetResultData resultData)
        {
            if (resultData.ErrorCode == EERRORCODE.RequestSuccess)
            {
                _dressPanel.DressResult(true);
                AudioManager.Instance.PlaySound(_saveSuccessClip);
            }else
            {
                if (!LoginManager.Instance.DealLoginException(resultData.ErrorCode))
                {
                    CommonUtil.ShowToast(resultData.Msg);
                }
                _dressPanel.DressResult(false);
            }
            RefreshDressData();
            _handelAble = true;
        }
    }
}
