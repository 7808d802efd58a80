// Replacement for the back end's utility helpers assembly, which is not in this repo: only the
// helpers that the validation framework uses.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace VALNEVIK.Huxley.Utilities
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key, or the type's default when the key is absent.
        /// </summary>
        public static TValue GetValueElseDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }

        /// <summary>
        /// The value under the key, or a new one that is stored under the key.
        /// </summary>
        public static TValue GetValueOrNew<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : new()
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = new TValue();
                dictionary.Add(key, value);
            }

            return value;
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }

    public static class ExceptionStackFrameHelper
    {
        /// <summary>
        /// The innermost frames of an exception's trace, where it was thrown, at most count.
        /// </summary>
        public static IEnumerable<StackFrame> GetInnerMostFrames(StackTrace trace, int count)
        {
            return trace.GetFrames().Take(count);
        }
    }
}

namespace VALNEVIK.Huxley.Utilities.Attributes
{
    public static class MemberInfoExtensions
    {
        public static IEnumerable<T> GetAttributes<T>(this MemberInfo member, bool inherit) where T : System.Attribute
        {
            return member.GetCustomAttributes<T>(inherit);
        }
    }
}

namespace VALNEVIK.Huxley.Utilities.General
{
    public static class GeneralExtensions
    {
        /// <summary>
        /// Whether the value is one of the given ones.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}
