/*
 * Runs the resource check for "audio" in a coroutine and copies the manager's progress to the
 * slider and tip text before each step. On success it closes itself; on failure it stays open with
 * an error tip until the back key closes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    /// <summary>
    /// Checks the common hot-update resources and shows the download's progress; it closes
    /// itself when all arrived, and the back key closes it after a failure.
    /// </summary>
    public class UIUpdateRes : UIBase
    {
        [SerializeField]
        private Text _txtTip;
        [SerializeField]
        private Slider _slider;

        /// <summary>
        /// Keeps a repeated intent from starting a second check, and keeps the back key from
        /// closing the window mid-check.
        /// </summary>
        private bool _checking;

        protected override void GetIntentHandle(UIIntent intent)
        {
            base.GetIntentHandle(intent);
            if (!_checking)
            {
                StartCoroutine(IE_Check());
            }
        }

        private IEnumerator IE_Check()
        {
            _checking = true;
            ResourcesHotUpdateManager manager = ResourcesHotUpdateManager.Instance;
            IEnumerator check = manager.IE_CheckAndDownloadRes("audio", "");
            while (check.MoveNext())
            {
                _slider.value = manager.Progress;
                // The cast truncates, so a progress of 0.456 shows 45%.
                _txtTip.text = string.Format("正在检查资源更新…{0}%", (int)(manager.Progress * 100));
                yield return check.Current;
            }
            _checking = false;
            // The slider is filled even when the check failed.
            _slider.value = 1;
            if (manager.LastCheckFailed)
            {
                _txtTip.text = "资源更新失败，请检查网络";
            }
            else
            {
                _txtTip.text = "资源更新完成";
                UIManager.Instance.CloseUI(this);
            }
        }

        public override void OnBackPressed()
        {
            if (!_checking)
            {
                UIManager.Instance.CloseUI(this);
            }
        }
    }
}
