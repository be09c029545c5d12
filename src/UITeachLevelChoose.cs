/*
 * Drives the lesson selection screen: a scrolling grid of free levels, a recommended-video cell
 * and each module's lessons, rebuilt from game data by UpdateScrollDatas. On each visible pass,
 * the screen either runs a first-time scripted guide or plays an intro scroll, or else jumps to
 * the lesson the current user last chose, which is remembered through PlayerPrefs. Clicks on grid
 * cells go to OnScrollerItemClick. From there, free levels start through EnterGame, lessons open
 * the level window, and the suggest cell goes through a parent lock to the settings page. The
 * inherited _handelAble flag is the single input gate. Every path that opens another screen clears
 * it, and OnResume or a failure branch sets it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;

public class UITeachLevelChoose : UIBase
{
    /// <summary>
    /// These are the keys stored in PlayerPrefs. The last-lesson key has the current user id
    /// appended, and the click keys have a lesson or level id appended.
    /// </summary>
    const string SAVEKEY_FIRST_ENTER = "FirstEnter_UITeachLevel";

    public const string SAVEKEY_GUIDE_SHOWED = "TeachLevelGuideShowed";

    public const string SAVE_KEY_LAST_LESSON_ID = "LastLessonID";
    public const string SAVE_KEY_LAST_LEVEL_INDEX = "LastLevelIndex";
    public const string SAVE_KEY_TEACH_LESSON_CLICK = "TeachLessonClick";
    public const string SAVE_KEY_TEACH_LEVEL_CLICK = "TeachLevelClick";
    /// <summary>
    /// Static, so it survives this window being closed and reopened; only the first visible pass in
    /// the process plays the top-scroll intro.
    /// </summary>
    static bool IS_FIRST_ENTER = true;

    [SerializeField] private UIButton _btnBack;
    [SerializeField] private UIButton _btnVideo;
    [SerializeField] private YScroller _scroller;
    [SerializeField] private UITeachLevelChooseWin _levelChooseWin;//选择关卡界面
    [SerializeField] private ResProvider _lessonImgRes;
    [SerializeField] private GameObject _guide;
    [SerializeField] private GameObject _guideContent;
    [SerializeField] private GuideItem[] _guideItemsOfPart1;
    [SerializeField] private GuideItem _guideItemOfLesson;
    [SerializeField] private GuideItem _guideItemOfLevelWin;
    [SerializeField] private GuideItem _guideItemOfLevel;
    [SerializeField] private GameObject _guideHand;
    
    [SerializeField] private Transform _posOfLessonMask;

    private List<UITeachScrollItemData> _scrolerDatas;
    /// <summary>
    /// Data index of the remembered lesson cell, or -1 when none should be focused; each
    /// UpdateScrollDatas call recomputes it, and lesson clicks set it.
    /// </summary>
    private int _lastSelectIndex = -1;//-1不在中间干预

    /// <summary>
    /// Keeps the button, scroller and broadcast listeners from being registered or removed twice;
    /// broadcast 3005 passes a bool to LoginCallback and 3011 calls Refresh.
    /// </summary>
    private bool _isAddListener = false;
    private bool _isShowingGuide = false;

    public override void OnCreate()
    {
        base.OnCreate();
        if (!_isAddListener)
        {
            _isAddListener = true;
            _btnBack.SetClickCallback(OnBtnBackClick);
            _btnVideo.SetClickCallback(OnBtnVideoClick);
            _scroller.SetOnCellViewShowCallback(SetCellView);
            BroadcastManager.AddListener<bool>(3005, LoginCallback);
            BroadcastManager.AddListener(3011, Refresh);
        }
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (_isAddListener)
        {
            _btnBack.RemoveClickCallback(OnBtnBackClick);
            _btnVideo.RemoveClickCallback(OnBtnVideoClick);
            _scroller.Release();
            BroadcastManager.RemoveListener<bool>(3005, LoginCallback);
            BroadcastManager.RemoveListener(3011, Refresh);
            _isAddListener = false;
        }
    }
    public override void OnVisible()
    {
        base.OnVisible();
        // The list is rebuilt first because the guide, the intro and the focus jump all use
        // indices into it.
        UpdateScrollDatas();
        // If the first-time guide starts, the intro is suppressed. Otherwise the first visit in
        // the process scrolls from the bottom to the top with input blocked behind _guide, and
        // later visits jump to the remembered lesson, if there is one.
        if (!ShowGuide())
        {
            if (IS_FIRST_ENTER)//第一次进入选关界面播放动画
            {
                IS_FIRST_ENTER = false;
                _handelAble = false;
                _guide.SetActive(true);
                StartCoroutine(IE_AutoScroll(true));
            }
            else// 非第一次进入选关界面聚焦到当前选择章节
            {
                if (_lastSelectIndex != -1)
                {
                    _scroller.JumpToPos(_lastSelectIndex, 0, 70f);
                }
            }
        }
        else
        {
            // Marks the intro as done so it does not also play after the guide.
            IS_FIRST_ENTER = false;
        }
        UmengHandle.Instance.Event(UmengEvent.teach, null);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        if (!_isShowingGuide)
        {
            // On return from a game, the level window reopens for the remembered lesson; this is
            // skipped while the guide shows or when no lesson is remembered.
            if (intent.ExistExtra("isBackFromGame") && (bool)intent.GetExtra("isBackFromGame"))
            {
                if (_lastSelectIndex != -1)
                {
                    _levelChooseWin.Show(_scrolerDatas[_lastSelectIndex].LessonInfo, _scrolerDatas[_lastSelectIndex].ImgLesson);
                }
            }
        }
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnBackPressed()
    {
        // Back first closes the level window if it is open; only a further press leaves for the
        // main menu.
        if (!_handelAble || _isShowingGuide) return;
        if (_levelChooseWin.gameObject.activeSelf)
        {
            _levelChooseWin.Hide(true);
            return;
        }
        OnBtnBackClick();
    }

    public override void OnResume()
    {
        // Input is enabled again whenever the window resumes, which undoes the block set by
        // EnterGame, OnBtnBackClick or OpenUISuggest.
        _handelAble = true;
    }

    #region 点击处理
    #region 屏幕右上角点击处理

    void OnBtnBackClick()
    {
        // Input stays locked while the main menu opens, and this window closes from the menu's
        // open callback, so repeated taps cannot start a second transition.
        if (!_handelAble) return;
        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, (ui) => UIManager.Instance.CloseUI(EUITYPE.TeachLevelChoose));
        UmengHandle.Instance.Event(UmengEvent.teach_return);
    }

    void OnBtnVideoClick()
    {
        if (!_handelAble) return;
        // The video page needs a network connection; without one, only a toast is shown and input
        // stays enabled.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.video_button, "核心课程");
        UIManager.Instance.OpenUI(EUITYPE.H5VideoPage);
    }
    #endregion

    void LoginCallback(bool success)
    {
        // Only a successful result rebuilds the list.
        if (success)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        UpdateScrollDatas();
        // The level window is hidden because the lesson it shows came from the list that was just
        // replaced.
        if (_levelChooseWin.gameObject.activeSelf)
        {
            _levelChooseWin.Hide(false);
        }
        _scroller.Refresh();
    }
    #region 滚动列表相关
    /// <summary>
    /// Builds a flat cell list laid out in rows of four, with a matching list of cell sizes that
    /// must stay the same length. Header rows hold a name cell and three empty cells at 228x62, and
    /// other cells are 228x228. The order is the intro header, then every free video level and free
    /// normal level in module and lesson order, then the Suggest cell and padding. After that
    /// comes, for each module, a header, its lessons, a coming-soon cell and padding.
    /// </summary>
    void UpdateScrollDatas()
    {
        Vector2 normalCellSize = new Vector2(228, 228);//内容或空白格宽高
        Vector2 nameCellSize = new Vector2(228, 62);//模块名宽高
        // One shared empty instance and one shared coming-soon instance fill every such cell.
        UITeachScrollItemData emptyItemData = new UITeachScrollItemData() { Type = EUITEACHLEVELITEMTYPE.Empty };
        UITeachScrollItemData comingSoonItemData = new UITeachScrollItemData() { Type = EUITEACHLEVELITEMTYPE.ComingSoon };
        string lastSelectLessonID = "";
        // Stays -1 unless a lesson is found whose id matches the one saved for this user; an empty
        // saved id is never compared.
        _lastSelectIndex = -1;
        string keyLast = SAVE_KEY_LAST_LESSON_ID + ProxyPlayer.Instance.CurrentUserInfo.Id;
        if (PlayerPrefs.HasKey(keyLast))
        {
            lastSelectLessonID = PlayerPrefs.GetString(keyLast);
        }
        Debug.Log("用户上一次选择的课程ID:" + lastSelectLessonID);
        _scrolerDatas = new List<UITeachScrollItemData>();
        // 自定义滚动列表中的 CellSize 大小
        var customCellSizeList = new List<Vector2>();
        void AddEmptyItem(int exitsCnt)//推荐关卡不需要填空补齐
        {
            // Pads a section to a multiple of four cells: 6 existing cells give 6 % 4 = 2, so 2
            // empty cells are added, while 8 give 0 and add none.
            int add = exitsCnt % 4;
            int count = add > 0 ? 4 - add : 0;
            for (int i = 0; i < count; i++)
            {
                _scrolerDatas.Add(emptyItemData);
                customCellSizeList.Add(normalCellSize);
            }
        }

        TeachModuleInfo[] teachModules = ProxyGame.Instance.GetAllTeachModuleInfo();
        int freeLevelCnt = 0;
        // 开始自主学习 //
        _scrolerDatas.Add(new UITeachScrollItemData() { Type = EUITEACHLEVELITEMTYPE.ModuleName });
        customCellSizeList.Add(nameCellSize);
        _scrolerDatas.Add(emptyItemData);
        customCellSizeList.Add(nameCellSize);
        _scrolerDatas.Add(emptyItemData);
        customCellSizeList.Add(nameCellSize);
        _scrolerDatas.Add(emptyItemData);
        customCellSizeList.Add(nameCellSize);
        for (int i = 0; i < teachModules.Length; i++)
        {
            for (int j = 0; j < teachModules[i].Lessons.Length; j++)
            {
                // Only lessons with ContainFreeLevel are scanned, and within them only levels
                // marked IsFree; a null VideoLevels is skipped, while Levels is read in every
                // case.
                if (teachModules[i].Lessons[j].ContainFreeLevel)
                {
                    if(teachModules[i].Lessons[j].VideoLevels != null)
                    {
                        for (int k = 0; k < teachModules[i].Lessons[j].VideoLevels.Length; k++)
                        {
                            if (teachModules[i].Lessons[j].VideoLevels[k].IsFree)
                            {
                                freeLevelCnt++;
                                UITeachScrollItemData dataOfVideo = new UITeachScrollItemData();
                                dataOfVideo.Type = EUITEACHLEVELITEMTYPE.FreeLevel;
                                dataOfVideo.LevelInfo = teachModules[i].Lessons[j].VideoLevels[k];
                                if (_lessonImgRes != null)
                                {
                                    // Sprite names are the fixed prefix plus the level id for free
                                    // levels, or plus the lesson id for lesson cells; no sprite is
                                    // set when no provider is assigned.
                                    dataOfVideo.ImgLesson = _lessonImgRes.GetSprite("UI_TeachLevel_LessonImg_" + teachModules[i].Lessons[j].VideoLevels[k].LevelID);
                                }
                                _scrolerDatas.Add(dataOfVideo);
                                customCellSizeList.Add(normalCellSize);
                            }
                        }
                    }
                    for (int k = 0; k < teachModules[i].Lessons[j].Levels.Length; k++)
                    {
                        if (teachModules[i].Lessons[j].Levels[k].IsFree)
                        {
                            freeLevelCnt++;
                            UITeachScrollItemData data = new UITeachScrollItemData();
                            data.Type = EUITEACHLEVELITEMTYPE.FreeLevel;
                            data.LevelInfo = teachModules[i].Lessons[j].Levels[k];
                            if (_lessonImgRes != null)
                            {
                                data.ImgLesson = _lessonImgRes.GetSprite("UI_TeachLevel_LessonImg_" + teachModules[i].Lessons[j].Levels[k].LevelID);
                            }
                            _scrolerDatas.Add(data);
                            customCellSizeList.Add(normalCellSize);
                        }
                    }
                }
            }
        }

        _scrolerDatas.Add(new UITeachScrollItemData() { Type = EUITEACHLEVELITEMTYPE.Suggest });
        customCellSizeList.Add(normalCellSize);
        // The +1 counts the Suggest cell, so 3 free levels plus Suggest fill exactly one row and
        // need no padding.
        AddEmptyItem(freeLevelCnt + 1);

        // 进阶学习，有课程的显示课程，没有课程的显示“敬请期待” //
        for (int i = 0; i < teachModules.Length; i++)
        {
            UITeachScrollItemData temp = new UITeachScrollItemData();
            temp.Type = EUITEACHLEVELITEMTYPE.ModuleName;
            temp.TeachModuleInfo = teachModules[i];
            _scrolerDatas.Add(temp);
            customCellSizeList.Add(nameCellSize);

            _scrolerDatas.Add(emptyItemData);
            customCellSizeList.Add(nameCellSize);
            _scrolerDatas.Add(emptyItemData);
            customCellSizeList.Add(nameCellSize);
            _scrolerDatas.Add(emptyItemData);
            customCellSizeList.Add(nameCellSize);

            int lessonCnt = teachModules[i].Lessons.Length;
            for (int j = 0; j < lessonCnt; j++)
            {
                UITeachScrollItemData temp2 = new UITeachScrollItemData();
                temp2.Type = EUITEACHLEVELITEMTYPE.Normal;
                temp2.LessonInfo = teachModules[i].Lessons[j];
                if (_lessonImgRes != null)//显示资源处理
                {
                    temp2.ImgLesson = (_lessonImgRes.GetSprite("UI_TeachLevel_LessonImg_" + teachModules[i].Lessons[j].ID));
                }
                _scrolerDatas.Add(temp2);
                customCellSizeList.Add(normalCellSize);
                if (!string.IsNullOrEmpty(lastSelectLessonID))
                {
                    if (teachModules[i].Lessons[j].ID.Equals(lastSelectLessonID))
                    {
                        // The index is read after Add, so it points at this lesson's cell; if
                        // several lessons match, the last one is kept.
                        _lastSelectIndex = _scrolerDatas.Count - 1;
                    }
                }
            }

            _scrolerDatas.Add(comingSoonItemData);
            customCellSizeList.Add(normalCellSize);

            // lessonCnt + 1 counts the lessons plus the coming-soon cell, because the header row
            // is already complete: 2 lessons give 3 cells and one empty cell.
            AddEmptyItem(lessonCnt + 1);//模块名+课程模块数量+敬请期待=小于4补满四个一行
        }
        // 依照格子內容改變格子大小 //
        _scroller.SetData(_scrolerDatas.Count, customCellSizeList.ToArray());
    }
    /// <summary>
    /// The scroller calls this for each cell it shows. Every cell view is cast to
    /// UITeachScrollItem, and clicks report back the data index.
    /// </summary>
    void SetCellView(YScrollerCellView cell, int dataIndex)
    {
        (cell as UITeachScrollItem).SetData(_scrolerDatas[dataIndex], OnScrollerItemClick);
    }
    void OnScrollerItemClick(int dataIndex)
    {
        // Empty, header and coming-soon cells do nothing. Free levels start directly, lessons open
        // the level window and become the remembered selection, and Suggest goes through the
        // parent lock.
        if (!_handelAble || _isShowingGuide)
        {
            return;
        }
        UITeachScrollItemData data = _scrolerDatas[dataIndex];
        if (data.Type == EUITEACHLEVELITEMTYPE.FreeLevel)//自由学习关卡
        {
            SaveFreeLevelClickData(data.LevelInfo.LevelID);
            EnterGame(data.LevelInfo);
        }
        else if (data.Type == EUITEACHLEVELITEMTYPE.Normal)
        {
            SaveTeachLessonClickData(data.LessonInfo);
            _lastSelectIndex = dataIndex;
            _levelChooseWin.Show(data.LessonInfo, data.ImgLesson);
            UmengHandle.Instance.Event(UmengEvent.teach_zhishidian);
        }
        else if (data.Type == EUITEACHLEVELITEMTYPE.Suggest)//家长必看视频
        {
            OpenUISuggest();
        }
    }

    void EnterGame(LevelInfo level)
    {
        // Locks input, then takes one of three paths. If the daily play limit is reached, a tip is
        // shown and input is unlocked. A video level needs the network and opens the video page
        // behind a simple loading screen, closing this window. Any other level opens the game
        // loading screen, whose done callback starts the game from the level's module, lesson,
        // indices and game id.
        _handelAble = false;
        if (!GameRest.Instance.PlayTimesPermissions())
        {
            UIIntent intent = new UIIntent(EUITYPE.TipWindow);
            intent.PutExtra("tipWindowType", TipWindowType.Normal);
            intent.PutExtra("content", "你已经完成今天的学习了\n明天再来吧");
            Callback closeCallback = () => { UIManager.Instance.CloseUI(EUITYPE.TipWindow); };
            intent.PutExtra("btnOkName", "知道了");
            intent.PutExtra("btnOkCallback", closeCallback);
            intent.PutExtra("btnCloseCallback", closeCallback);
            UIManager.Instance.OpenUI(intent);
            _handelAble = true;
            return;
        }
        if(level.Type == ELEVELTYPE.Video)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                _handelAble = true;
                return;
            }
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, (ui) => {
                UIIntent intent = new UIIntent(EUITYPE.LessonVideo);
                intent.PutExtra("moduleID", level.ModuleID);
                intent.PutExtra("lessonID", level.LessonID);
                intent.PutExtra("levelID", level.LevelID);
                intent.PutExtra("index", level.IndexInLesson);
                intent.PutExtra("url", level.VideoData.Url);
                UIManager.Instance.OpenUI(intent);
                UIManager.Instance.CloseUI(EUITYPE.TeachLevelChoose);
            });
            return;
        }

        UIIntent loadingIntet = new UIIntent(EUITYPE.LoadingGame);
        loadingIntet.PutExtra("id", level.LevelID);
        loadingIntet.PutExtra("name", DataDef.GetFreeLevelName(level.LevelID));
        loadingIntet.LoadDoneCallback = (ui) =>
        {
            GameIntent intent = new GameIntent();
            intent.Type = EGAME_TYPE.Lesson;
            intent.ModuleID = level.ModuleID;
            intent.ID = level.LessonID;
            intent.Index = level.IndexInLesson;
            // The rookie guide is requested only when the game data reports this level as entered
            // for the first time.
            intent.NeedRookieGuide = ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Lesson, level.LevelID);
            intent.GameID = level.GameData.Id;
            intent.LevelIndex = level.IndexInGame;
            GameController.Instance.Begin(intent);
        };
        UIManager.Instance.OpenUI(loadingIntet);
    }

    void SaveTeachLessonClickData(LessonInfo info)
    {
        // A click timestamp is stored only for lessons that carry a Mark, and the visible cells
        // are redrawn afterwards.
        if (info.Mark != null)
        {
            PlayerPrefs.SetString(SAVE_KEY_TEACH_LESSON_CLICK + info.ID, TimeUtility.GetTimeStamp(DateTime.Now));
            PlayerPrefs.Save();
            _scroller.Refresh();
        }
    }
    void SaveFreeLevelClickData(string id)
    {
        // Clearing the saved lesson id means the next rebuild finds no remembered lesson, so later
        // visits do not jump to one.
        PlayerPrefs.SetString(SAVE_KEY_LAST_LESSON_ID + ProxyPlayer.Instance.CurrentUserInfo.Id, "");
        PlayerPrefs.SetString(SAVE_KEY_TEACH_LESSON_CLICK + id, TimeUtility.GetTimeStamp(DateTime.Now));
        PlayerPrefs.Save();
        _scroller.Refresh();
    }
    /// <summary>
    /// 家长必看视频
    /// </summary>
    private void OpenUISuggest()
    {
        // The lock's callback first closes the lock. If entry is allowed, it opens the settings
        // page on tab 5 with a route back here and closes this window once that page has loaded.
        // If entry is refused, it enables input again.
        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.ParentLock, (ui) => {
            (ui as UIParentLock).InitData((canEnter, chooseError) => {
                UIManager.Instance.CloseUI(EUITYPE.ParentLock);
                if (canEnter)
                {
                    _handelAble = false;
                    var intent = new UIIntent(EUITYPE.Setting);
                    intent.PutExtra("backToUI", EUITYPE.TeachLevelChoose);
                    intent.PutExtra("enterTapIndex", 5);
                    intent.LoadDoneCallback = (ui2) => {
                        UIManager.Instance.CloseUI(EUITYPE.TeachLevelChoose);
                    };
                    UIManager.Instance.OpenUI(intent);
                }
                else
                {
                    _handelAble = true;
                }
            });
        });
    }
    #endregion
    #region 引导处理
    /// <summary>
    /// 是否引导页没显示过，首次显示引导
    /// </summary>
    /// <returns></returns>
    bool ShowGuide()
    {
        // The guide runs only while its key is absent from PlayerPrefs; this method does not write
        // the key.
        bool result = !PlayerPrefs.HasKey(SAVEKEY_GUIDE_SHOWED);
        if (result)
        {
            _isShowingGuide = true;
            _handelAble = false;
            StartCoroutine(IE_Guide());
            UmengHandle.Instance.Event(UmengEvent.guide_begin, "核心课程");
        }

        return result;
    }

    /// <summary>
    /// A scripted walkthrough tied to fixed cell indices: cell 4 is the first cell after the intro
    /// header, and cell 16 is read as a lesson. That holds when the free levels plus Suggest fill
    /// exactly indices 4 to 11, so the first module header takes 12 to 15.
    /// </summary>
    IEnumerator IE_Guide()
    {
        _guide.SetActive(true);
        // Waits until the frame ends so the scroller has laid out its cells before item positions
        // are read.
        yield return new WaitForEndOfFrame();
        _posOfLessonMask.position = _scroller.GetItemPos(4);
        yield return IE_AutoScroll();
        _guideContent.SetActive(true);
        for (int i = 0; i < _guideItemsOfPart1.Length; i++)
        {
            yield return _guideItemsOfPart1[i].Play();
        }
        _guideContent.SetActive(false);
        float moveSpeed = 0.5f;
        _scroller.JumpToPos(12, moveSpeed);
        // The wait equals the jump duration, so the hand is placed only after the scrolling stops.
        yield return new WaitForSeconds(moveSpeed);
        _guideHand.transform.position = _scroller.GetItemPos(16);
        _guideHand.SetActive(true);
        _guideContent.SetActive(true);
        yield return _guideItemOfLesson.Play();

        _guideContent.SetActive(false);
        _guideHand.SetActive(false);

        UITeachScrollItemData data = _scrolerDatas[16];
        _levelChooseWin.Show(data.LessonInfo, data.ImgLesson);

        _guideContent.SetActive(true);
        yield return _guideItemOfLevelWin.Play();

        _guideHand.transform.position = _levelChooseWin.GetLevel1Pos();
        _guideHand.SetActive(true);
        yield return _guideItemOfLevel.Play();
        _guideHand.SetActive(false);
        _guideContent.SetActive(false);
        // The guide launches the first level of that lesson, flagged as a guide level and without
        // the rookie flag that EnterGame sets.
        LevelInfo level = _scrolerDatas[16].LessonInfo.Levels[0];
        UIIntent loadingIntet = new UIIntent(EUITYPE.LoadingGame);
        loadingIntet.PutExtra("id", level.LevelID);
        loadingIntet.PutExtra("name", DataDef.GetFreeLevelName(level.LevelID));
        loadingIntet.LoadDoneCallback = (ui) =>
        {
            GameIntent intent = new GameIntent();
            intent.IsGuideLevel = true;
            intent.Type = EGAME_TYPE.Lesson;
            intent.ModuleID = level.ModuleID;
            intent.ID = level.LessonID;
            intent.Index = level.IndexInLesson;
            intent.GameID = level.GameData.Id;
            intent.LevelIndex = level.IndexInGame;
            GameController.Instance.Begin(intent);
        };
        // Guide state is cleared before the loading screen opens, and _handelAble stays false
        // here.
        _guide.SetActive(false);
        _isShowingGuide = false;
        UIManager.Instance.OpenUI(loadingIntet);
    }

    void OnGuideClick()
    {
        // Acts only while the guide shows and input is enabled; it then starts the level at cell 4
        // the same way as a free-level click, ending the guide first.
        if (!_isShowingGuide || !_handelAble)
        {
            return;
        }
        LevelInfo level = _scrolerDatas[4].LevelInfo;
        SaveFreeLevelClickData(level.LevelID);
        _guide.SetActive(false);
        _isShowingGuide = false;
        EnterGame(level);
    }

    /// <summary>
    /// 自动滑动到顶端
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_AutoScroll(bool setHandleAbleWhenOver = false)
    {
        // Snaps to the last cell, pauses 0.2 seconds and then scrolls to the top over 1.5 seconds,
        // so the whole list passes by; when requested, it then enables input and hides the _guide
        // overlay shown in OnVisible.
        float scrollTime = 1.5f;
        _scroller.JumpToPos(_scrolerDatas.Count - 1, 0);
        yield return new WaitForSeconds(0.2f);
        _scroller.JumpToPos(0, scrollTime);
        yield return new WaitForSeconds(scrollTime);
        if (setHandleAbleWhenOver)
        {
            _handelAble = true;
            _guide.SetActive(false);
        }
    }
    #endregion
    #endregion
}
