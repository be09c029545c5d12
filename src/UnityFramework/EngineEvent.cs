namespace UnityFramework
{
    /// <summary>
    /// Engine-level broadcast ids, passed to BroadcastManager without a cast. All broadcast ids
    /// share one ushort space.
    /// </summary>
    public static class EngineEvent
    {
        /// <summary>
        /// No payload. The player's head icon changed.
        /// </summary>
        public const ushort ON_HEAD_UPDATE = 1001;

        /// <summary>
        /// No payload. The player's head dress changed.
        /// </summary>
        public const ushort ON_HEAD_DRESS_UPDATE = 1002;

        /// <summary>
        /// Payload int: minutes until rest; -1 means no limit.
        /// </summary>
        public const ushort ON_REST_TIME_UPDATE = 1003;

        /// <summary>
        /// No payload. The Rest screen was closed.
        /// </summary>
        public const ushort ON_REST_UI_CLOSED = 1004;
    }
}
