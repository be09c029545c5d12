using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The teenager lock: today's 40 minutes are used up, or it is night. It stays open until a
/// parent types the answer of its multiplication; a wrong answer gives a new question.
/// </summary>
public class UITeenagerLock : UIBase
{
    [SerializeField] private Text _txtTip;
    [SerializeField] private Text _txtQuestion;
    [SerializeField] private InputField _inputAnswer;
    [SerializeField] private UIButton _btnOk;

    private readonly System.Random _random = new System.Random();
    private int _answer;
    private bool _passed;

    /// <summary>Opens the lock and waits until it is closed; onResult tells whether its check was passed.</summary>
    public static IEnumerator CheckTimeLock(Callback<bool> onResult, TeenagerLockTimeUtil.TIME_LOCK_TYPE lockType)
    {
        UITeenagerLock ui = null;
        UIIntent intent = new UIIntent(EUITYPE.TeenagerLock);
        intent.PutExtra("lockType", lockType);
        intent.LoadDoneCallback = opened => ui = opened as UITeenagerLock;
        UIManager.Instance.OpenUI(intent);
        while (ui != null)
        {
            yield return null;
        }
        onResult(!ReferenceEquals(ui, null) && ui._passed);
    }

    public override void OnCreate()
    {
        base.OnCreate();
        _btnOk.SetClickCallback(OnBtnOkClick);
        NewQuestion();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        _txtTip.text = (TeenagerLockTimeUtil.TIME_LOCK_TYPE)intent.GetExtra("lockType") == TeenagerLockTimeUtil.TIME_LOCK_TYPE.AdTimeLock
            ? "今天已经使用40分钟了，请家长验证后继续使用"
            : "现在是休息时间（22:00-6:00），请家长验证后继续使用";
    }

    private void NewQuestion()
    {
        int a = _random.Next(11, 20), b = _random.Next(11, 20);
        _answer = a * b;
        _txtQuestion.text = "请家长计算：" + a + " × " + b + " = ?";
        _inputAnswer.text = "";
    }

    private void OnBtnOkClick()
    {
        int answer;
        if (int.TryParse(_inputAnswer.text.Trim(), out answer) && answer == _answer)
        {
            _passed = true;
            UIManager.Instance.CloseUI(this);
            return;
        }
        CommonUtil.ShowToast("答案不对，请再试一次");
        NewQuestion();
    }
}
