/*
 * Shows the trial course activation notice with its end date and a close button. Opening it
 * records that the tip was shown and the page was opened. The back key does nothing while it is
 * open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIExperienceActivate : UIBase
{
    [SerializeField]
    private UIButton _btnClose;
    [SerializeField]
    private Transform _Bg;

    //体验课到期时间
    [SerializeField]
    private Text _txtDueDate;
    public override void OnCreate()
    {
        base.OnCreate();
        GameManager.Instance.SetShowedExperienceTip();
        ProxyPlayer.Instance.SetOpenedExperienceActivete();
        _btnClose.SetClickCallback(CloseSelf);

        string strDueDate = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.ExperienceDueDate.ToString();
        // The due date is turned into a string, parsed by TimeUtility, and shown in year.month.day
        // form.
        _txtDueDate.text = string.Format("课程有效期至：{0:yyyy.MM.dd}", TimeUtility.GetDateTime(strDueDate));

        _Bg.gameObject.SetActive(true);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        _btnClose.RemoveClickCallback(CloseSelf);
    }

    public override void OnVisible()
    {
        base.OnVisible();

    }

    public override void OnStop()
    {
        base.OnStop();

    }

    public override void OnBackPressed()
    {

    }

    private void CloseSelf()
    {
        UIManager.Instance.CloseUI(this);
    }
}
