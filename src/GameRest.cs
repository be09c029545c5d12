/*
 * Keeps one shared rest-reminder timer. TimePassed is fed elapsed seconds from outside and adds
 * them only while the app is focused, in the foreground and not held by the popup or payment
 * flags; once the wait taken from player data is reached, it opens the Rest UI. Init must run
 * first to load the wait and subscribe to pause, focus, destroy and broadcast events, and
 * OnGameDestroy removes those subscriptions. Every route that opens or closes the Rest UI reloads
 * the wait through SetWaitRestTime, which also zeroes the elapsed count. PlayTimesPermissions
 * separately compares today's play count with the allowed count.
 */
using Common.Const;
using Common.Data;
using UnityEngine;
using UnityFramework;

public class GameRest
{
    private static GameRest _instance;

    
    public static GameRest Instance {
        get
        {
            if (_instance == null)
            {
                // Created lazily on first access; Init is not called here.
                _instance = new GameRest();

            }
            return _instance;
        }
    }

    private bool _isFocus = true;    //是否处于应用内获得鼠标焦点，进行判断

    private bool runTimer = true;//正处于弹窗界面忽略计时
    private bool payRunTimer = true;//正处于支付界面忽略计时

    public bool IsResting;              //是否是疲劳时间
    private bool _isPause;   //当前应用是否已经被转入后台

    private int _waitRestTime;        //第一次应该提示的时间间隔（秒）

    private float _passedTime;        //从进入游戏开始或者暂停后返回游戏重价所经历的时间

    /// <summary>
    /// When true, time still accumulates but the tip is held back.
    /// </summary>
    private bool runRestTipInEnd = false;       //是否需要在游戏结束后弹出疲劳提示

    public bool RunTimer { get { return runTimer; } set { runTimer = value; } }
    public bool PayRunTimer { get { return payRunTimer; } set { payRunTimer = value; } }
    public bool RunRestTipInEnd { get { return runRestTipInEnd; } set { runRestTipInEnd = value; } }

    //获得提示时间间隔和计时方式
    private bool _countTime;     //是否需要计时

    /// <summary>
    /// 初始化计时逻辑
    /// </summary>
    public void Init()
    {
        InitRestTime();
        CoroutineManager.Instance.onApplicationPause += onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus += onApplicationFocus;
        CoroutineManager.Instance.onDestroy += OnGameDestroy;
        BroadcastManager.AddListener<int>(EngineEvent.ON_REST_TIME_UPDATE, SetWaitRestTime);
        BroadcastManager.AddListener(EngineEvent.ON_REST_UI_CLOSED, OnRestUICloesd);
    }

    /// <summary>
    /// 设置下一次需要提示的时间间隔
    /// </summary>
    private void InitRestTime()
    {
        // Reloading from player data also clears _passedTime, so every caller restarts the count.
        SetWaitRestTime(ProxyPlayer.Instance.RestTime);
    }

    /// <summary>
    /// 注销事件监听
    /// </summary>
    public void OnGameDestroy()
    {
        CoroutineManager.Instance.onApplicationPause -= onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus -= onApplicationFocus;
        CoroutineManager.Instance.onDestroy -= OnGameDestroy;

        BroadcastManager.RemoveListener(EngineEvent.ON_REST_UI_CLOSED, OnRestUICloesd);
        BroadcastManager.RemoveListener<int>(EngineEvent.ON_REST_TIME_UPDATE, SetWaitRestTime);
    }
    /// <summary>
    /// 当应用被弹到后台或拖到前台时记录状态
    /// </summary>
    /// <param name="isPauses"></param>
    private void onApplicationPause(bool isPauses)
    {
        _isPause = isPauses;
    }

    //鼠标离开游戏进程
    private void onApplicationFocus(bool isFocus)
    {
        _isFocus = isFocus;
    }

    /// <summary>
    /// 达到需要提示的时间
    /// </summary>
    private void OnTimeComplete()
    {
        OpenTipPop();
    }

    private void OpenTipPop()
    {
        // Resetting before opening the UI drops _passedTime to zero, so later TimePassed calls do
        // not reopen the UI on each tick.
        InitRestTime();
        UIManager.Instance.OpenUI(EUITYPE.Rest);
    }
    private void OKCallback()
    {
        InitRestTime();
        UIManager.Instance.OpenUI(EUITYPE.Rest);
    }

    /// <summary>
    /// Only restarts the count; unlike OKCallback it opens nothing.
    /// </summary>
    private void CancelCallback()
    {
        InitRestTime();
    }
    private void OnRestUICloesd()
    {
        InitRestTime();
    }
    private void SetWaitRestTime(int waitTime)
    {
        _passedTime = 0;
        if(waitTime == -1)
        {
            // 60*60*24*365 is 31,536,000 seconds.
            _waitRestTime = 60 * 60 * 24 * 365;//这里表示无限大的时间，因为-1为无时间限制
        }
        else
        {
            // Minutes from player data become seconds, e.g. 40 becomes 2400.
            _waitRestTime = waitTime * 60;//单位为秒
        }
        // Counting is off only when the converted wait is negative: an input of -2 gives -120,
        // while -1 and any input of zero or more keep it on.
        _countTime = _waitRestTime >= 0;
    }
    /// <summary>
    /// 时间经过
    /// </summary>
    /// <param name="pSecond">经过了几秒</param>
    public void TimePassed(int pSecond)
    {
        if (_countTime && runTimer && payRunTimer && _isFocus && !_isPause)      //如果需要计时
        {
            // pSecond is whole seconds, added to a float total.
            _passedTime += pSecond;
            
            if (_passedTime >= _waitRestTime && !runRestTipInEnd) //达到需要提示的时间
            {
                OnTimeComplete();
            }
            
        }
    }

    public bool PlayTimesPermissions()
    {
        // A value of -1 means plays are not limited.
        if (ProxyPlayer.Instance.RestPlayTimes == -1)
        {
            return true;
        }

        Debug.LogFormat("Today Learn Play Time is:{0},Rest Play Time is:{1}", ProxyPlayer.Instance.TodayLearnPlayTimes, ProxyPlayer.Instance.RestPlayTimes);

        // With 3 plays today and 5 allowed this returns true; at 5 plays it returns false.
        return ProxyPlayer.Instance.TodayLearnPlayTimes < ProxyPlayer.Instance.RestPlayTimes;
    }

    /// <summary>
    /// 打印此模块运行状态
    /// </summary>
    public void PrintStatus()
    {
        Debug.Log("================="+"[GameRest 各个参数当前值]"+"================"
            + "\nTimeScale：" + Time.timeScale 
            + "\n是否需要计时：" + _countTime.ToString()
            + "\n应用是否处在前台激活状态：" + _isFocus.ToString()
            + "\n应用是否处于后台状态：" + _isPause.ToString()
            + "\n可游戏时间：" + _waitRestTime
            + "\n已经度过的时间：" + _passedTime
            + "\n正处于弹窗界面忽略计时：" + (!runTimer).ToString()
            + "\n正处于支付界面忽略计时：" + (!payRunTimer).ToString()
            + "\n正常计时，但是在指定界面结束后弹出："+ runRestTipInEnd.ToString()
            
            );
    }
}
