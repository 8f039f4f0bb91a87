/*
 * Compares two lists of state items by their numeric Id and splits the differences into changed
 * items and removed ids. It also compares single items and ordered sequences by value, treating
 * null safely. DiffItems scans ids 1..N, where CreateArrayByType sets N for each item type, looks
 * up each id in both lists through GetId, and compares the two items with ValueEquals.
 */
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoleSettingApp.Common
{
    public class Utils
    {
        /// <summary>
        /// An id missing from a list is compared as a fresh new T(). Example, assuming a default
        /// instance differs from a real one: src1 holds ids 1 and 2, and src2 holds a changed 1 and
        /// a new 3. The result is ([src2's 1, src2's 3], [2]).
        /// </summary>
        public static (List<T> modify, List<int> remove) DiffItems<T>(List<T> src1, List<T> src2) where T : IValueComparable, new()
        {
            // This query is lazy, so each of the two queries below enumerates it again and repeats
            // every lookup.
            var diffs = CreateArrayByType<T>()
                .Select((_, i) => i + 1)
                .Select(id =>
                {
                    var found1 = src1.FirstOrDefault(rd => GetId(rd) == id);
                    var item1 = found1 != null ? found1 : new T();
                    var found2 = src2.FirstOrDefault(rd => GetId(rd) == id);
                    var item2 = found2 != null ? found2 : new T();
                    return Tuple.Create(id, item1.ValueEquals(item2));
                });

            // Single throws if src2 holds this id twice.
            var updatedItems = diffs
                .Where(diff => !diff.Item2 && src2.FirstOrDefault(v => GetId(v) == diff.Item1) != null)
                .Select(v => v.Item1)
                .ToList()
                .Select(id => src2.Single(v => GetId(v) == id))
                .ToList();

            // Ids outside 1..N are never reported.
            var removedIds = diffs
                .Where(diff => !diff.Item2 && src2.FirstOrDefault(v => GetId(v) == diff.Item1) == null)
                .Select(v => v.Item1)
                .ToList();

            return (updatedItems, removedIds);
        }

        /// <summary>
        /// Sets the size of the id range that DiffItems scans. The array stays all zero and only
        /// its length is used. Any other type throws NotSupportedException.
        /// </summary>
        public static int[] CreateArrayByType<T>()
        {
            var type = typeof(T);
            if (type == typeof(Camera))
                return new int[50];
            if (type == typeof(VirtualCamera))
                return new int[6];
            if (type == typeof(Role))
                return new int[50];
            if (type == typeof(RoleSet))
                return new int[50];
            if (type == typeof(McoCamera))
                return new int[50];

            throw new NotSupportedException($"Unsupported type: {type}");
        }

        /// <summary>
        /// Two nulls are equal. If only value2 is set, value2 decides by calling ValueEquals(null).
        /// </summary>
        public static bool ValueEquals<T>(T value1, T value2) where T : IValueComparable
        {
            if (value1 != null)
                return value1.ValueEquals(value2);

            return value2 == null || value2.ValueEquals(value1);
        }

        public static bool SequenceValueEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2, IValueComparer<T> comparer = null) where T : IValueComparable
        {
            if (ReferenceEquals(list1, list2))
                return true;

            // Once the counts match, items are compared pairwise by position, so order matters.
            if (list1 == null || list2 == null || list1.Count() != list2.Count())
                return false;

            Func<T, T, bool> equals;
            if (comparer != null)
                equals = comparer.ValueEquals;
            else
                equals = ValueEquals<T>;

            using (var enumerator1 = list1.GetEnumerator())
            using (var enumerator2 = list2.GetEnumerator())
            {
                while (enumerator1.MoveNext() && enumerator2.MoveNext())
                {
                    if (!equals(enumerator1.Current, enumerator2.Current))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps the user's text when it parses to the same number, so "1.50" with 1.5 stays
        /// "1.50". Text that does not parse or parses to a different number is replaced by
        /// newValue.ToString() in the current culture.
        /// </summary>
        public static string PreserveUserInputIfUnchanged(string current, double newValue)
        {
            if (double.TryParse(current, out double currentValue))
                return currentValue != newValue ? newValue.ToString() : current;

            return newValue.ToString();
        }

        /// <summary>
        /// Throws NotSupportedException for any other type, which limits DiffItems to these five.
        /// </summary>
        private static int GetId<T>(T obj)
        {
            return obj switch
            {
                Camera camera => camera.Id,
                VirtualCamera virtualCamera => virtualCamera.Id,
                Role role => role.Id,
                RoleSet roleSet => roleSet.Id,
                McoCamera mcoCamera => mcoCamera.Id,
                _ => throw new NotSupportedException($"Unsupported type: {typeof(T)}")
            };
        }
    }
}
