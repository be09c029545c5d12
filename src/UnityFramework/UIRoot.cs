using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// The root canvas of every screen. It is scaled to the design width, so its height in UI
    /// units follows the screen's shape; the back key goes to the top screen.
    /// </summary>
    public class UIRoot : MonoBehaviour
    {
        public static Vector2 UIRootSize
        {
            get
            {
                float width = ConfigManager.Instance.BuildWidth;
                return new Vector2(width, width * Screen.height / Screen.width);
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.BackPressed();
            }
        }
    }
}
