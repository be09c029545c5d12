using UnityEngine;

namespace UnityFramework
{
    public static class GameObjectTool
    {
        /// <summary>Removes the "(Clone)" that Instantiate adds to the name.</summary>
        public static void ReplaceNameWithoutClone(GameObject go)
        {
            go.name = go.name.Replace("(Clone)", "").TrimEnd();
        }
    }
}
