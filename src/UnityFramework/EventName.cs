namespace UnityFramework
{
    /// <summary>
    /// Math-world DIY broadcast ids, passed without a cast. All broadcast ids share one ushort
    /// space.
    /// </summary>
    public static class EventName
    {
        /// <summary>
        /// Payload bool: login succeeded. The one login-result id.
        /// </summary>
        public const ushort MathWorldLoginEvent = 3005;

        /// <summary>
        /// Payload (LandDressType type, string dressId): a dress count changed.
        /// </summary>
        public const ushort MathWorldUpdateDressInfoEvent = 3301;
    }
}
