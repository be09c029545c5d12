using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The parent lock: a multiplication a child cannot yet do, answered by typing. OK reports
/// (true, false) for the right answer and (false, true) for a wrong one; close or back reports
/// (false, false). The opener closes the lock.
/// </summary>
public class UIParentLock : UIBase
{
    [SerializeField]
    private Text _txtQuestion;
    [SerializeField]
    private InputField _inputAnswer;
    [SerializeField]
    private UIButton _btnOk;
    [SerializeField]
    private UIButton _btnClose;

    private int _answer;
    private Callback<bool, bool> _onResult;

    public override void OnCreate()
    {
        base.OnCreate();
        _btnOk.SetClickCallback(OnBtnOkClick);
        _btnClose.SetClickCallback(OnBackPressed);
    }

    /// <summary>A new question on every show.</summary>
    public override void OnVisible()
    {
        base.OnVisible();
        System.Random random = new System.Random();
        int a = random.Next(12, 20);
        int b = random.Next(3, 10);
        _answer = a * b;
        _txtQuestion.text = a + " × " + b + " = ?";
        _inputAnswer.text = "";
    }

    /// <summary>onResult(canEnter, chooseError).</summary>
    public void InitData(Callback<bool, bool> onResult)
    {
        _onResult = onResult;
    }

    public override void OnBackPressed()
    {
        Report(false, false);
    }

    private void OnBtnOkClick()
    {
        int answer;
        bool isRight = int.TryParse(_inputAnswer.text.Trim(), out answer) && answer == _answer;
        Report(isRight, !isRight);
    }

    private void Report(bool canEnter, bool chooseError)
    {
        if (_onResult != null)
        {
            _onResult(canEnter, chooseError);
        }
    }
}
