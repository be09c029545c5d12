using System;

namespace UnityFramework
{
    /// <summary>
    /// Project logger. The parts of a message are joined with spaces and printed on one line; a
    /// coloured log wraps the text in rich-text colour tags as the editor console shows them.
    /// </summary>
    public static class XMDebug
    {
        public enum COLOR
        {
            BLUE,
        }

        public static void Log(params object[] msgs)
        {
            Console.WriteLine(Join(msgs));
        }

        public static void Log(COLOR color, params object[] msgs)
        {
            Console.WriteLine("<color=" + color.ToString().ToLowerInvariant() + ">" + Join(msgs) + "</color>");
        }

        public static void LogError(params object[] msgs)
        {
            Console.WriteLine("Error: " + Join(msgs));
        }

        private static string Join(object[] msgs)
        {
            if (msgs == null)
            {
                return "null";
            }
            // One line each, so line breaks inside a part are flattened.
            return string.Join(" ", msgs).Replace("\r", " ").Replace("\n", " ");
        }
    }
}
