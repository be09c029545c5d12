using System;
using System.Collections;
using System.Globalization;

namespace UnityFramework
{
    /// <summary>
    /// Safe reads from parsed JSON replies: a missing key or a value of the wrong kind gives a
    /// default instead of throwing.
    /// </summary>
    public static class HashtableUtility
    {
        /// <summary>
        /// Missing gives "" (not null), so the result can be used as a dictionary key.
        /// </summary>
        public static string GetSafeStringValue(Hashtable h, string key)
        {
            if (h == null || key == null || h[key] == null)
            {
                return "";
            }
            return Convert.ToString(h[key], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// JSON numbers arrive as double; numeric strings are accepted too. Otherwise 0.
        /// </summary>
        public static int GetSafeIntValue(Hashtable h, string key)
        {
            if (h == null || key == null || h[key] == null)
            {
                return 0;
            }
            object value = h[key];
            if (value is string)
            {
                double number;
                if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return (int)number;
                }
                return 0;
            }
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The ArrayList under key as T[]; null when the key is missing or holds no ArrayList.
        /// Elements that are not T are converted (e.g. a JSON number to string).
        /// </summary>
        public static T[] GetArrayValueByArrayList<T>(Hashtable h, string key)
        {
            if (h == null || key == null)
            {
                return null;
            }
            ArrayList list = h[key] as ArrayList;
            if (list == null)
            {
                return null;
            }
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                object item = list[i];
                if (item is T)
                {
                    result[i] = (T)item;
                }
                else if (item != null)
                {
                    result[i] = (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
                }
            }
            return result;
        }
    }
}
