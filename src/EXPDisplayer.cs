/*
 * Shows a level badge, a level label and an experience bar, and animates experience gains by
 * flying a set of icons to an end point, with each landing moving the bar up. SetData must be
 * called first, because it stores the next-level requirement that SetCurExpValue divides by.
 * ShowEXPGetAnima then fixes the final target, and its coroutine steps the shared _currentEXP
 * towards that target.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityFramework;


public class EXPDisplayer : MonoBehaviour
{
    [SerializeField]    //等级图
    private Image _imgLevel;
    [SerializeField]    //等级文本
    private Text _txtLevel;
    [SerializeField]    //经验文本
    private Text _txtEXP;
    [SerializeField]    //经验滑动条
    private Slider _slider;
    [SerializeField]    //等级图列表
    private Sprite[] _gradeImgs;
    [SerializeField]    //获得icon
    private Image[] _icons;
    [SerializeField]    //获取经验动画
    private GameObject _acquireAnima;
    [SerializeField]    //经验增加时，图标飞向的结束点
    private Transform _endPos;
    [SerializeField]    //增益动画音效
    private AudioClip _audioGet;

    private int _currentEXP;    //当前的经验值
    private int _nextEXP;       //下个等级所需的经验值

    /// <summary>
    /// Set before the icons fly, so the last icon to land can snap the bar to the exact sum
    /// whatever integer division dropped.
    /// </summary>
    private int _targetEXP;     //动画的最终目标数值

    private void OnDestroy()
    {
        if (_audioGet != null)
        {
            _audioGet.UnloadAudioData();
            _audioGet = null;
        }
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="grade">等级</param>
    /// <param name="expValue">当前等级经验值</param>
    /// <param name="nextEXPValue">下一过等级所需的经验值</param>
    public void SetData(int grade, int expValue, int nextEXPValue)
    {
        if (nextEXPValue == 0)
        {
            Debug.LogError("[EXPDisplayer]下一个等级的经验值不可为0");
            return;
        }

        // Grades past the sprite list reuse the last sprite: grade 7 with 5 sprites shows index 4,
        // while the label still reads "Lv:7".
        int gradeMaxIndex = _gradeImgs.Length - 1;
        int gradeIndex = Mathf.Clamp(grade, 0, gradeMaxIndex);  //等级区间
        _imgLevel.sprite = _gradeImgs[gradeIndex];
        if (_txtLevel != null)
        {
            _txtLevel.text = "Lv:" + grade;
        }

        _nextEXP = nextEXPValue;
        SetCurExpValue(expValue);
    }
    
    /// <summary>
    /// 设置当前经验值，及经验文本，及进度条
    /// </summary>
    private void SetCurExpValue(int value)
    {
        _currentEXP = value;

        if (_txtEXP != null)
        {
            _txtEXP.text = _currentEXP + "/" + _nextEXP;
        }

        // Multiplying by 1.0f forces float division, so 30 of 120 gives 0.25 rather than integer
        // 0.
        _slider.value = _currentEXP * 1.0f / _nextEXP;
    }

    /// <summary>
    /// 显示经验获得动画
    /// </summary>
    /// <param name="startPos">icon飞向EXP获取动画的其实位置</param>
    /// <param name="addValue">EXP的增加值</param>
    public float ShowEXPGetAnima(Vector3 startPos, int addValue)
    {
        _targetEXP = _currentEXP + addValue;
        StartCoroutine(IE_EXPGetAnima(startPos, addValue));
        // The returned 1.2 is a fixed figure, not computed from the icon count or the tween times.
        return 1.2f;
    }
    private IEnumerator IE_EXPGetAnima(Vector3 startPos, int addValue)
    {
        // Each landing before the last adds this integer share. For example, 10 over 3 icons adds
        // 3, then 3, and the last landing sets the total to the start value plus 10.
        int cnt = addValue / _icons.Length;
        
        for (int i = 0; i < _icons.Length; i++)
        {
            // Copied because the lambda runs after the loop has moved on, and it must know its own
            // icon's position.
            var index = i;

            GameObject icon = _icons[i].gameObject;
            _icons[i].transform.position = startPos;
            _icons[i].gameObject.SetActive(true);
            _icons[i].transform.DOMove(_endPos.position, 0.8f)
                .SetEase(Ease.InOutQuad)
                .OnComplete(()=> 
                {
                    // Turning the effect off and then on restarts it even when an earlier landing
                    // left it active.
                    _acquireAnima.SetActive(false);
                    _acquireAnima.SetActive(true);
                    icon.SetActive(false);
                    if (index == _icons.Length - 1)
                    {
                        SetCurExpValue(_targetEXP);
                    }
                    else
                    {
                        _currentEXP += cnt;
                        SetCurExpValue(_currentEXP);
                    }

                    AudioManager.Instance.PlaySound(_audioGet);
                }
            );
            // Icons start 0.1 s apart, so their 0.8 s flights also land 0.1 s apart.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
