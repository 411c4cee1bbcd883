/*
 * JSON data contracts for one work's rating: delict ids and named criteria with optional marks.
 */
using System.Runtime.Serialization;

namespace Campus.Learning.SpokenReport
{
	[DataContract]
	public class Rating
	{
		/// <summary>
		/// Deserialization skips constructors, so these empty arrays are defaults only for ratings
		/// built in code.
		/// </summary>
		public Rating()
		{
			Delicts = new int[0];
			Criteria = new RatingCriteria[0];
		}

		[DataMember(Name = "delicts")]
		public int[] Delicts { get; set; }

		[DataMember(Name = "criteria")]
		public RatingCriteria[] Criteria { get; set; }
	}

	[DataContract]
	public class RatingCriteria
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "mark")]
		public double? Mark { get; set; }

		[DataMember(Name = "textValue")]
		public string TextValue { get; set; }
	}
}
