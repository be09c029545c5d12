/*
 * Enforces two play limits on one self-creating GameObject: a daily used-time cap of LimitSec and
 * an allowed window from 6:00 to 22:00 each day. Update advances three timers with unscaled time:
 * used time, the count to 22:00, and the count to the next midnight, which clears used time and
 * rebuilds the window. Used seconds are saved to PlayerPrefs with a timestamp on pause and on
 * destroy, and Init reloads them only for the same day. When a limit is hit, a lock dialog
 * coroutine runs on CoroutineManager, and each of the two lock coroutines first waits for the
 * other.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 防沉迷措施
/// </summary>
public class TeenagerLockTimeUtil : MonoBehaviour
{
    private const string AdpassedSecKey = "AdPassedSec";
    private const string AdpassedSecDateKey = "AdPassedSecDate";

    /// <summary>
    /// Seconds; each successful unlock gives another full allowance.
    /// </summary>
    private float LimitSec = 2400f;   //游玩时长限制（40分钟）

    private bool _isFocus = true;
    private bool _isPause = false;

    private DateTime restTimeLockStart;   //可用时段开始时间（6点）
    private DateTime restTimeLockEnd;     //可用时段结束时间（22点）

    private DateTime _curMinInFocus;      //上次在线时间
    /// <summary>
    /// Compared with the resume time, either to add background time to used time or to detect a day
    /// change.
    /// </summary>
    private DateTime _curMinInNotFocus;   //应用切换到后台时记录的时间

    private Coroutine _corTimeLock;

    private Coroutine _corMidnightLock;


    //累计游玩时间计时器
    private bool _inited;
    private bool _isTodayUsedTimerStarted;
    private float _adPassedSec;

    //睡眠时间计时器
    private bool _isRestTimerStarted;
    private float _restTimer;   //从睡眠开始时间到22点的计时器
    private float _arriveRestTimeInSec;

    //0点重置计时器
    private bool _isMidnightTimerStarted;
    private float _midnightTimer;  //从当前时间到次日0点的计时器
    private float _arriveMidnightInSec;

    private static TeenagerLockTimeUtil _instance;

    public static TeenagerLockTimeUtil Instance
    {
        get
        {
            if (_instance == null)
            {
                // The component is created on a new GameObject on first access; Init still has to
                // be called to start the timers.
                _instance = new GameObject("teenagerLockTimeUtil").AddComponent<TeenagerLockTimeUtil>();
            }
            return _instance;
        }
    }

    void Update()
    {
        if (_isTodayUsedTimerStarted)
        {
            // Unscaled time keeps counting while Time.timeScale is 0.
            CountTodayUsedTimer(Time.unscaledDeltaTime);
        }

        if (_isRestTimerStarted)
        {
            _restTimer += Time.unscaledDeltaTime;
            if (_restTimer >= _arriveRestTimeInSec)
            {
                // When the 22:00 countdown runs out, the recheck finds the time outside the window
                // and opens the rest lock.
                CheckCurTimeInRestTime();
            }
        }

        if (_isMidnightTimerStarted)
        {
            _midnightTimer += Time.unscaledDeltaTime;
            if (_midnightTimer >= _arriveMidnightInSec)
            {
                XMDebug.Log(XMDebug.COLOR.BLUE, "到0点，重置已使用时间");
                _midnightTimer = 0;
                // Used time is cleared at midnight, the next midnight timer is set up, and the
                // 6-22 window moves to the new day and is checked again.
                _adPassedSec = 0;
                CheckCurTimeIsMidNight();
                DateTime now = DateTime.Now;
                restTimeLockStart = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
                restTimeLockEnd = new DateTime(now.Year, now.Month, now.Day, 22, 0, 0);
                CheckCurTimeInRestTime();
            }
        }
    }

    private void onApplicationFocus(bool focus)
    {
        _isFocus = focus;
    }

    //应用切到后台或回到前台
    private void onApplicationPause(bool isPauses)
    {
        _isPause = isPauses;
        // On pause only the time is recorded, so the save that follows stores used time as of
        // going to the background.
        CorrectTimeWhenApplicationPause(isPauses);

        if (_isPause)
        {
            SaveUsedTime();
        }
    }

    private void CorrectTimeWhenApplicationPause(bool isPause)
    {
        if (isPause)
        {
            _curMinInNotFocus = DateTime.Now;
            return;
        }
        _curMinInFocus = DateTime.Now;
        Debug.Log("回到应用 _curMinInNotFocus=" + _curMinInNotFocus + " _curMinInFocus=" + _curMinInFocus + " _adPassedSec=" + _adPassedSec);

        // Restarts the midnight countdown from the resume time, because Update did not advance it
        // while in the background.
        CheckCurTimeIsMidNight();

        // The window is rebuilt for the resume day, so a resume on a later day is checked against
        // that day's hours.
        restTimeLockStart = new DateTime(_curMinInFocus.Year, _curMinInFocus.Month, _curMinInFocus.Day, 6, 0, 0);
        restTimeLockEnd = new DateTime(_curMinInFocus.Year, _curMinInFocus.Month, _curMinInFocus.Day, 22, 0, 0);
        if (_isRestTimerStarted)
        {
            Debug.Log("回应用 重新检查睡眠时间");
            CheckCurTimeInRestTime();
        }

        Debug.Log("_curMinInFocus.Date=" + _curMinInFocus.Date + " _curMinInNotFocus.Date=" + _curMinInNotFocus.Date);

        if (!_curMinInFocus.Date.Equals(_curMinInNotFocus.Date))
        {
            Debug.Log("不是同一天 重置已使用时间");
            _adPassedSec = 0;

            if (!_isRestTimerStarted)
            {
                CheckCurTimeInRestTime();
            }
        }
        else
        {
            // On the same day, time spent in the background counts as used time.
            TimeSpan backToGameDurationSec = _curMinInFocus.Subtract(_curMinInNotFocus);

            //已使用游玩时间超过40分钟，记录40分钟
            if (_adPassedSec + (float)backToGameDurationSec.TotalSeconds >= LimitSec)
            {
                _adPassedSec = LimitSec;
            }
            else
            {
                _adPassedSec += (float)backToGameDurationSec.TotalSeconds;
                Debug.Log("加上应用置后台的时间 " + backToGameDurationSec.TotalSeconds);
            }
        }
    }

    void SaveUsedTime()
    {
        string nowTimeStamp = TimeUtility.GetTimeStamp(DateTime.Now);

        XMDebug.Log(XMDebug.COLOR.BLUE, "TeenagerLockTimeUtil 保存已使用时间 _adPassedSec=" + _adPassedSec + " date=" + DateTime.Now);
        PlayerPrefs.SetString(AdpassedSecDateKey, nowTimeStamp);
        PlayerPrefs.SetFloat(AdpassedSecKey, _adPassedSec);
        PlayerPrefs.Save();
    }

    public void DestroyTimeUtil()
    {
        // Because used time is cleared first, the save inside OnGameDestroy stores zero.
        _adPassedSec = 0;
        _isTodayUsedTimerStarted = false;

        _restTimer = 0;
        _isRestTimerStarted = false;

        _midnightTimer = 0;
        _isMidnightTimerStarted = false;

        OnGameDestroy();

        Destroy(gameObject);

        if (_instance != null)
        {
            // Clearing the static reference lets the next Instance access create a fresh object.
            _instance = null;
        }
    }

    public void Init()
    {
        // Calls after the first do nothing. The window must be built before CheckCurTimeInRestTime
        // compares against it.
        if (!_inited)
        {
            _inited = true;
            CoroutineManager.Instance.onApplicationPause += onApplicationPause;
            CoroutineManager.Instance.onApplicationFocus += onApplicationFocus;
            CoroutineManager.Instance.onDestroy += OnGameDestroy;

            DateTime dtime = DateTime.Now;
            restTimeLockStart = new DateTime(dtime.Year, dtime.Month, dtime.Day, 6, 0, 0);
            restTimeLockEnd = new DateTime(dtime.Year, dtime.Month, dtime.Day, 22, 0, 0);

            InvokeTodayUsedTimer();
            CheckCurTimeIsMidNight();
            CheckCurTimeInRestTime();
        }

    }

    public void OnGameDestroy()
    {
        SaveUsedTime();

        CoroutineManager.Instance.onApplicationPause -= onApplicationPause;
        CoroutineManager.Instance.onApplicationFocus -= onApplicationFocus;
        CoroutineManager.Instance.onDestroy -= OnGameDestroy;
    }

    //每日累计时间锁
    public void InvokeTodayUsedTimer()
    {
        if (PlayerPrefs.HasKey(AdpassedSecKey))
        {
            bool todayCross = true;
            if (PlayerPrefs.HasKey(AdpassedSecDateKey))
            {
                var bestPlayTime = TimeUtility.GetDateTime(PlayerPrefs.GetString(AdpassedSecDateKey));
                // A saved value from another day is ignored and counting starts from zero; with no
                // date key, the saved value is used.
                todayCross = bestPlayTime.Date.Equals(DateTime.Now.Date);
            }

            if (todayCross)
            {
                _adPassedSec = PlayerPrefs.GetFloat(AdpassedSecKey);
            }
        }

        // Counting starts whether or not a saved value was found.
        _isTodayUsedTimerStarted = true;
    }

    private void CountTodayUsedTimer(float deltaTime)
    {
        _adPassedSec += deltaTime;

        // Checking _corTimeLock stops a new dialog from starting every frame while the lock is
        // open; used time keeps growing meanwhile.
        if (_adPassedSec >= LimitSec && _corTimeLock == null)
        {
            _corTimeLock = CoroutineManager.Instance.StartCoroutine(CheckTimeDialog());
            XMDebug.Log(XMDebug.COLOR.BLUE, "打开防沉迷时间锁");
        }
    }

    private void UnLockAdTimeCallBack(bool success)
    {
        if (success)
        {
            // A successful unlock restarts the daily count at zero.
            _adPassedSec = 0;
            DeviceEventHandle.Instance.CallFunction("MakeToast", "验证成功，可继续使用40分钟");
        }
        // Cleared whatever the result, so after a failed unlock the next Update tick starts the
        // dialog again.
        _corTimeLock = null;
    }

    IEnumerator CheckTimeDialog()
    {
        if (_corMidnightLock != null)
        {
            // Waits for an open rest lock to finish first, so this dialog does not open over it.
            yield return _corMidnightLock;
        }

        yield return UITeenagerLock.CheckTimeLock(UnLockAdTimeCallBack, TIME_LOCK_TYPE.AdTimeLock);
    }

    /// <summary>
    /// 睡眠时间锁
    /// </summary>
    void CheckCurTimeInRestTime()
    {
        DateTime nowDate = DateTime.Now;

        // The comparisons are strict, so exactly 6:00:00 or 22:00:00 counts as outside the window.
        // At 21:30 the countdown is 1800 s.
        if (nowDate > restTimeLockStart && nowDate < restTimeLockEnd)
        {
            TimeSpan d3 = restTimeLockEnd.Subtract(nowDate);
            _arriveRestTimeInSec = (float)d3.TotalSeconds;
            _restTimer = 0;
            _isRestTimerStarted = true;

            XMDebug.Log(XMDebug.COLOR.BLUE, "距离22点还有（秒）：" + _arriveRestTimeInSec);
            return;
        }

        _isRestTimerStarted = false;

        // As with the time lock, only one rest-lock coroutine is kept, and its callback clears it.
        if (_corMidnightLock == null)
        {
            _corMidnightLock = CoroutineManager.Instance.StartCoroutine(CheckMidnightDialog());
            XMDebug.Log(XMDebug.COLOR.BLUE, "打开睡眠时间锁");
        }
    }

    /// <summary>
    /// 弹出睡眠时间锁提示
    /// </summary>
    IEnumerator CheckMidnightDialog()
    {
        if (_corTimeLock != null)
        {
            yield return _corTimeLock;
        }

        yield return UITeenagerLock.CheckTimeLock(UnLockRestTimeCallBack, TIME_LOCK_TYPE.RestTimeLock);
    }

    private void UnLockRestTimeCallBack(bool success)

    {
        if (success)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "验证成功");
        }
        // Cleared regardless of success; if the time is still outside the window, the lock reopens
        // only when CheckCurTimeInRestTime next runs.
        _corMidnightLock = null;
    }

    void CheckCurTimeIsMidNight()
    {
        DateTime now = DateTime.Now;
        TimeSpan timeTemp2;
        DateTime midnight = now.Date.AddDays(1);
        TimeSpan d3 = new TimeSpan(midnight.Ticks);
        TimeSpan d4 = new TimeSpan(now.Ticks);
        // Seconds until the next midnight, e.g. 3600 at 23:00; Duration makes the span
        // non-negative.
        timeTemp2 = d3.Subtract(d4).Duration();

        _arriveMidnightInSec = (float)timeTemp2.TotalSeconds;
        _midnightTimer = 0;
        _isMidnightTimerStarted = true;
        XMDebug.Log(XMDebug.COLOR.BLUE, "距离0点还有（秒）: " + _arriveMidnightInSec);
    }

    public enum TIME_LOCK_TYPE
    {
        RestTimeLock,  //睡眠限时
        AdTimeLock,    //游戏时长限时
    }
}
