/*
 * Shows a dialog filled from an intent: GetIntentHandle copies the texts, the cancel button's name
 * and three callbacks out of the intent's extras, and each button runs its callback when clicked,
 * with the back key standing in for the close button. The click handlers are attached once in
 * OnCreate and read the callback fields at click time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    /// <summary>
    /// A dialog with a title, a text, an OK button, a cancel button (only when it is given a
    /// name) and a close button; each button calls back what the opener passed.
    /// </summary>
    public class UITipWindow : UIBase
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _content;
        [SerializeField] private UIButton _btnOk;
        [SerializeField] private Text _btnOkName;
        [SerializeField] private UIButton _btnCancel;
        [SerializeField] private Text _btnCancelName;
        [SerializeField] private UIButton _btnClose;

        private Callback _okCallback;
        private Callback _cancelCallback;
        private Callback _closeCallback;

        public override void OnCreate()
        {
            base.OnCreate();
            _btnOk.SetClickCallback(() => Call(_okCallback));
            _btnCancel.SetClickCallback(() => Call(_cancelCallback));
            _btnClose.SetClickCallback(() => Call(_closeCallback));
        }

        protected override void GetIntentHandle(UIIntent intent)
        {
            base.GetIntentHandle(intent);
            // An extra of another type becomes null through as; every open overwrites all three
            // callbacks, so none carries over from an earlier opener.
            _title.text = intent.GetExtra("title") as string;
            _content.text = intent.GetExtra("content") as string;
            _btnOkName.text = intent.GetExtra("btnOkName") as string;
            _okCallback = intent.GetExtra("btnOkCallback") as Callback;
            _closeCallback = intent.GetExtra("btnCloseCallback") as Callback;
            string cancelName = intent.GetExtra("btnCancelName") as string;
            // The cancel button is hidden for an empty or null name, but its callback is still
            // stored.
            _btnCancel.gameObject.SetActive(!string.IsNullOrEmpty(cancelName));
            _btnCancelName.text = cancelName;
            _cancelCallback = intent.GetExtra("btnCancelCallback") as Callback;
        }

        public override void OnBackPressed()
        {
            // Does not call the base handler, so any closing is left to the close callback.
            Call(_closeCallback);
        }

        private void Call(Callback callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
