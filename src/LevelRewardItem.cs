/*
 * Shows one row of the user-level reward list inside a YScroller. SetData is called for each row
 * the scroller shows, and it restyles the row: the award state decides the mask and which claim
 * button is visible, and the player's current level decides between coloured and gray banners. It
 * also fills in the reward text and icon and sets the progress bar that links this level to the
 * next. The button is wired once in Awake. A click reports the row's DataIndex through whichever
 * callback the latest SetData call stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class LevelRewardItem : YScrollerCellView {

    [SerializeField] Image _maskImg;
    [SerializeField] Image _awardIcon;
    [SerializeField] Text _awardTxt;
    [SerializeField] UIButton _btn;
    [SerializeField] GameObject _btnGet;
    [SerializeField] GameObject _btnNotGet;
    [SerializeField] GameObject _btnAlreadyGet;

    [SerializeField] Slider _expSlider;
    [SerializeField] Image _gradeImg;
    [SerializeField] Text _levelTxt;

    [SerializeField] Image _bannerLeft;
    [SerializeField] Image _bannerRight;
    [SerializeField] Image _bannerContent;

    Color _btnNotCanGetColor = new Color(110f/ 255f, 120f / 255f, 144f / 255f, 1f);
    Color _btnWaitGetColor = new Color(252f/255f, 228f/255f, 84f/255f, 1f);
    Color _btnHaveGetColor = new Color(169f/ 255f, 186f / 255f, 224f / 255f, 0f);

    Color _txtNotCanGetColor = Color.white;
    Color _txtWaitGetColor = new Color(169f / 255f, 98f / 255f, 50f / 255f);
    Color _txtHaveGetColor = new Color(154f / 255f, 251f / 255f, 1f, 1f);
    /// <summary>
    /// Replaced on every SetData call and invoked with this cell's DataIndex, so a recycled cell
    /// reports the row it currently shows rather than an earlier one.
    /// </summary>
    Callback<int> _clickCallback;

    private void Awake() {
        _btn.SetClickCallback(OnBtnClick);
    }

    private void OnDestroy() {
        _btn.RemoveClickCallback(OnBtnClick);
    }

    public void SetData(ResProvider resProvider, UserLevelData userLevelData, AwardState state, Callback<int> click) {
        _clickCallback = click;

        // In each handled state exactly one of the three button objects stays active. The gray
        // mask and lighter text appear only for NoCanGet.
        switch (state) {
            case AwardState.NoCanGet:
                _awardTxt.color = new Color(168 / 255f, 168 / 255f, 168 / 255f);
                _maskImg.gameObject.SetActive(true);
                _btnGet.SetActive(false);
                _btnNotGet.SetActive(true);
                _btnAlreadyGet.SetActive(false);
                break;
            case AwardState.WaitGet:
                _awardTxt.color = new Color(75 / 255f, 75 / 255f, 75 / 255f);
                _maskImg.gameObject.SetActive(false);
                _btnGet.SetActive(true);
                _btnNotGet.SetActive(false);
                _btnAlreadyGet.SetActive(false);
                break;
            case AwardState.HavedGet:
                _awardTxt.color = new Color(75 / 255f, 75 / 255f, 75 / 255f);
                _maskImg.gameObject.SetActive(false);
                _btnGet.SetActive(false);
                _btnNotGet.SetActive(false);
                _btnAlreadyGet.SetActive(true);
                break;
        }
        _levelTxt.text = "LV:" + userLevelData.Level;
        string spriteId = null;
        // A coin reward takes precedence over an item reward. For an item, the sprite id is the
        // AwardType name joined with the item id, so a Roof reward with item id 3 looks up
        // "Roof3".
        if (userLevelData.CoinReward > 0)
        {
            _awardTxt.text = "金币x" + userLevelData.CoinReward;
            spriteId = "CoinAward";
        }
        else
        {
            var rewardType = (AwardType)userLevelData.ItemRewardType;
            _awardTxt.text = GetRewardItemTxtTip(rewardType);
            spriteId = rewardType.ToString()+ userLevelData.ItemRewardId;
            
        }
        _awardIcon.sprite = resProvider.GetSprite(spriteId);
        _awardIcon.SetNativeSize();
        // Icons are capped at 160 units tall while keeping their aspect ratio. A native 200x240
        // sprite gets scale 160/240 ≈ 0.667 and becomes about 133x160; shorter icons keep their
        // native size.
        if (_awardIcon.rectTransform.sizeDelta.y > 160) {
            var scale = 160 / _awardIcon.rectTransform.sizeDelta.y;
            _awardIcon.rectTransform.sizeDelta = new Vector2(_awardIcon.rectTransform.sizeDelta.x* scale, 160);
        }
        
        var curLevel = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel;
        // A level counts as reached when the player's level is equal to or above it. With the
        // player at level 5, rows 1 to 5 use the coloured banners and "Grade5"-style sprites,
        // while row 6 uses "GrayGrade6".
        if (curLevel >= userLevelData.Level) {
            _bannerLeft.sprite = resProvider.GetSprite("BannerSide");
            _bannerRight.sprite = resProvider.GetSprite("BannerSide");
            _bannerContent.sprite = resProvider.GetSprite("BannerContent");
            _gradeImg.sprite = resProvider.GetSprite("Grade" + userLevelData.Level);
        } else {
            _bannerLeft.sprite = resProvider.GetSprite("GrayBannerSide");
            _bannerRight.sprite = resProvider.GetSprite("GrayBannerSide");
            _bannerContent.sprite = resProvider.GetSprite("GrayBannerContent");
            _gradeImg.sprite = resProvider.GetSprite("GrayGrade" + userLevelData.Level);
        }
        
        // The connector bar appears only when the level data holds a next level, so the last row
        // has none. It is full only for levels strictly below the current one: at player level 5,
        // row 4 shows 1 and row 5 shows 0.
        if (XmlManager.Instance.UserLevelData.GetUserLevelDataByLevel(userLevelData.Level + 1) != null) {
            _expSlider.gameObject.SetActive(true);
            if (userLevelData.Level < curLevel) {
                _expSlider.value = 1;
            } else {
                _expSlider.value = 0;
            }
        } else {
            _expSlider.gameObject.SetActive(false);
        }
    }

    private void OnBtnClick() {
        _clickCallback?.Invoke(DataIndex);
    }

    /// <summary>
    /// Returns null for any AwardType not listed here, and the caller then assigns that null to the
    /// reward text.
    /// </summary>
    private string GetRewardItemTxtTip(AwardType awardType) {
        string text = null;
        switch (awardType) {
            case AwardType.HeadDress:
                text =  "头像装扮";
                break;
            case AwardType.Roof:
                text =  "屋顶";
                break;
            case AwardType.House:
                text =  "房子";
                break;
            case AwardType.Decorate:
                text =  "装饰物";
                break;
        }
        return text;
    }
}
