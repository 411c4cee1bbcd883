/*
 * A closed interval over any IComparable<T>: for [2 - 5], ContainsValue accepts 2 and 5 and
 * rejects 6. IsInsideRange and ContainsRange are mirror checks, and both first require Minimum ≤
 * Maximum on each range.
 */
namespace Campus.Learning.Review {
	public class Range<T> where T : System.IComparable<T> {
		public T Minimum { get; set; }
		public T Maximum { get; set; }

		public override string ToString() {
			return string.Format("[{0} - {1}]", this.Minimum, this.Maximum);
		}

		public bool IsValid() {
			return this.Minimum.CompareTo(this.Maximum) <= 0;
		}

		/// <summary>
		/// Validity is not checked here, so an inverted range such as [5 - 2] contains no value.
		/// </summary>
		public bool ContainsValue(T value) {
			//test for value < lower bound
			if (this.Minimum.CompareTo(value) > 0) {
				return false;
			}

			//test for value > upper bound
			return value.CompareTo(this.Maximum) <= 0;
		}

		public bool IsInsideRange(Range<T> Range) {
			return
				this.IsValid() &&
				Range.IsValid() &&
				Range.ContainsValue(this.Minimum) &&
				Range.ContainsValue(this.Maximum);
		}

		public bool ContainsRange(Range<T> Range) {
			return
				this.IsValid() &&
				Range.IsValid() &&
				this.ContainsValue(Range.Minimum) &&
				this.ContainsValue(Range.Maximum);
		}
	}
}
