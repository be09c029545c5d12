namespace UnityFramework
{
    /// <summary>
    /// UI broadcast ids, cast to ushort. All broadcast ids share one ushort space; the login result
    /// is 3005 under every name.
    /// </summary>
    public enum UIEvent : ushort
    {
        /// <summary>
        /// Payload bool: login succeeded.
        /// </summary>
        LoginDone = 3005,

        /// <summary>
        /// No payload. The lesson/exercise list should refresh.
        /// </summary>
        ExerciseListRefrash = 3011,

        /// <summary>
        /// Payload (bool handleAble, EUITYPE target).
        /// </summary>
        ChangeUIHandleAble = 3101,

        /// <summary>
        /// Payload int hp.
        /// </summary>
        ExerciseHPChange = 3102,

        /// <summary>
        /// Payload (int score, bool higherThanHistory); score 0 starts a new round.
        /// </summary>
        ExerciseScoreChange = 3103,

        /// <summary>
        /// Payload (int currentIndex, int totalCount); currentIndex is 1-based.
        /// </summary>
        ExerciseTopicSwitch = 3104,

        /// <summary>
        /// Payload bool show.
        /// </summary>
        ExerciseIsShowInfo = 3105,

        /// <summary>
        /// No payload. Asks the running game to start its quit flow.
        /// </summary>
        CommonGameTryQuitGame = 3106,
    }
}
