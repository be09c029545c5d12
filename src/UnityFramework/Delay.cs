using System.Collections;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Runs a callback later as a coroutine on the given host, so it dies with the host.
    /// </summary>
    public static class Delay
    {
        /// <summary>
        /// Calls back after the given seconds; with ignoreTimeScale the wait counts unscaled time.
        /// </summary>
        public static Coroutine DelayInvoke(MonoBehaviour host, Callback action, float seconds, bool ignoreTimeScale = false)
        {
            return host.StartCoroutine(IDelay(action, seconds, ignoreTimeScale));
        }

        public static Coroutine DelayEndOfFrame(MonoBehaviour host, Callback action)
        {
            return host.StartCoroutine(IEndOfFrame(action));
        }

        private static IEnumerator IDelay(Callback action, float seconds, bool ignoreTimeScale)
        {
            if (ignoreTimeScale)
            {
                for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(seconds);
            }
            action();
        }

        private static IEnumerator IEndOfFrame(Callback action)
        {
            yield return new WaitForEndOfFrame();
            action();
        }
    }
}
