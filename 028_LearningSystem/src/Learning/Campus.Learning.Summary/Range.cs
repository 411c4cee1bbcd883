/*
 * Inclusive interval over any comparable type. A range is valid when Minimum does not exceed
 * Maximum, and both containment checks return false if either range is invalid.
 */
using System;

namespace Campus.Learning.Summary
{
    public class Range<T>
        where T : IComparable<T>
    {
        public T Minimum { get; set; }
        public T Maximum { get; set; }
        public override string ToString()
        {
            return string.Format("[{0} - {1}]", Minimum, Maximum);
        }
        public bool IsValid()
        {
            return Minimum.CompareTo(Maximum) <= 0;
        }

        public bool ContainsValue(T value)
        {
            return Minimum.CompareTo(value) <= 0 && value.CompareTo(Maximum) <= 0;
        }
        
        /// <summary>
        /// The reverse direction of ContainsRange: [2 - 4] is inside [1 - 5], and two equal ranges
        /// count as inside each other.
        /// </summary>
        public bool IsInsideRange(Range<T> Range)
        {
            return IsValid() && Range.IsValid() &&
                   Range.ContainsValue(Minimum) &&
                   Range.ContainsValue(Maximum);
        }

        public bool ContainsRange(Range<T> Range)
        {
            return IsValid() && Range.IsValid() &&
                   ContainsValue(Range.Minimum) &&
                   ContainsValue(Range.Maximum);
        }
    }
}
