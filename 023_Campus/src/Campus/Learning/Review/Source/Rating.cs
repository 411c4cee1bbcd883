/*
 * Review form data: chosen delict ids, free-text delicts, two text assessments with numeric marks,
 * advice and a total, with lowercase names for DataContract serialization. From fills a Rating
 * from a name/value collection, IsValid checks completeness, and WriteBinary renders the rating
 * plus a computed mark as XML bytes. The id 0 in Delicts acts as a marker: a list holding just 0
 * makes IsValid demand the marks and advice, and WriteBinary drops the 0 and writes the full
 * review only when no other id remains.
 */
namespace Campus.Learning.Review {
	using System;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Text;
	using System.Diagnostics.CodeAnalysis;
	using System.ServiceModel.Web;
	using System.Runtime.Serialization.Json;
	using System.Collections.Specialized;
	using System.Globalization;

	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	[System.Runtime.Serialization.DataContract()]
	public class Rating {
		[System.Runtime.Serialization.DataMember(Name = "delicts")]
		public List<int> Delicts { get; set; }
		[System.Runtime.Serialization.DataMember(Name = "userDelicts")]
		public string UserDelicts { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "professionalism")]
		public string Professionalism { get; set; }
		[System.Runtime.Serialization.DataMember(Name = "professionalismMark")]
		public double? ProfessionalismMark { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "communication")]
		public string Communication { get; set; }
		[System.Runtime.Serialization.DataMember(Name = "communicationMark")]
		public double? CommunicationMark { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "goodAdvice")]
		public string GoodAdvice { get; set; }
		[System.Runtime.Serialization.DataMember(Name = "total")]
		public string Total { get; set; }

		/// <summary>
		/// Delicts starts empty so IsValid and WriteBinary can read Count without null checks; From
		/// replaces the list only when its key is present.
		/// </summary>
		public Rating() {
			this.Delicts = new List<int>();
		}

		/// <summary>
		/// Keys are matched to property names case-insensitively, so "professionalismmark" sets
		/// ProfessionalismMark; unknown keys are ignored, and unparsable numbers become null.
		/// </summary>
		public static Rating From(NameValueCollection collection) {
			var properties = typeof(Rating).GetProperties();
			var result = new Rating();
			foreach (var key in collection.Keys) {
				var propertie = properties.FirstOrDefault(p => p.Name.ToLower() == ((string)key).ToLower());

				if (propertie == null) {
					continue;
				}

				if (propertie.PropertyType == typeof(string)) {
					propertie.SetValue(result, collection[(string)key], null);
				} else if (propertie.PropertyType == typeof(int?)) {
					int? value = null;
					int tmp;
					if (int.TryParse(collection[(string)key], out tmp)) {
						value = tmp;
					}
					propertie.SetValue(result, value, null);
				} else if (propertie.PropertyType == typeof(List<int>)) {
					// Splits a comma list and drops empty entries, so "3,,5" gives [3, 5]; a
					// non-integer entry makes int.Parse throw.
					propertie.SetValue(result, collection[(string)key].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n)).ToList(), null);
				} else if (propertie.PropertyType == typeof(double?)) {
					double? value = null;
					double tmp;
					// Parsing uses the invariant culture, so "7.5" reads as 7.5 whatever the
					// thread culture is.
					if (double.TryParse(collection[(string)key], NumberStyles.Number, CultureInfo.InvariantCulture.NumberFormat, out tmp)) {
						value = tmp;
					}
					propertie.SetValue(result, value, null);
				}
			}

			return result;
		}

		/// <summary>
		/// Errors accumulate instead of stopping at the first failure, so every failing field is
		/// reported together.
		/// </summary>
		public static bool IsValid(Rating rating, out string[] errors) {
			var errorList = new List<string>();
			var isValid = true;

			if (rating.Delicts.Count == 0 && string.IsNullOrEmpty(rating.UserDelicts)) {
				errorList.Add(Strings.EmptyDelicts);
				isValid = false;
			}

			// After these exclusions, the properties left to check are ProfessionalismMark,
			// CommunicationMark and GoodAdvice.
			var properties = typeof(Rating).GetProperties()
				.Where(p => p.Name != "Delicts" && p.Name != "UserDelicts" && p.Name != "Total" && p.Name != "Professionalism" && p.Name != "Communication")
				.ToArray();

			// Example: Delicts [0] with GoodAdvice "  " and CommunicationMark 11 yields two
			// EmptyProperty errors, because blank text fails and marks must lie in [0, 10].
			if (isValid && rating.Delicts.Count == 1 && rating.Delicts[0] == 0) {
				Array.ForEach(properties, (p) => {
					if (p.PropertyType == typeof(string)) {
						string value = ((string)p.GetValue(rating, null) ?? string.Empty).Trim();
						if (string.IsNullOrEmpty(value)) {
							errorList.Add(string.Format(Strings.EmptyProperty, p.Name));
							isValid = false;
							return;
						}
					} else if (p.PropertyType == typeof(int?)) {
						var value = (int?)p.GetValue(rating, null);
						if (value.HasValue && value >= 0 && value <= 10) {
							return;
						}
						errorList.Add(string.Format(Strings.EmptyProperty, p.Name));
						isValid = false;
						return;
					} else if (p.PropertyType == typeof(double?)) {
						var value = (double?)p.GetValue(rating, null);
						if (value.HasValue && !(value < 0) && !(value > 10)) {
							return;
						}
						errorList.Add(string.Format(Strings.EmptyProperty, p.Name));
						isValid = false;
						return;
					}
				});
			}

			errors = errorList.ToArray();
			return isValid;
		}

		/// <summary>
		/// Mutates the caller's rating by removing the first 0 from Delicts; when no ids remain,
		/// professionalism, communication and advice are written as well.
		/// </summary>
		public static byte[] WriteBinary(Rating rating, int mark) {
			if (rating.Delicts.Contains(0)) {
				rating.Delicts.Remove(0);
			}

			// UserDelicts "copied" with ids [3, 7] yields a value attribute of "copied" followed
			// by two delict children with ids 3 and 7.
			Func<object[]> userDelits = () => {
				var delicts = new List<object>();
				if (!string.IsNullOrEmpty(rating.UserDelicts)) {
					delicts.Add(new XAttribute("value", rating.UserDelicts));
				}

				delicts.AddRange(
					rating.Delicts.Select(d => new XElement("delict", new XAttribute("id", d))).ToArray()
				);
				return delicts.ToArray();
			};

			XDocument doc = null;
			if (rating.Delicts.Count == 0) {
				doc = new XDocument(
					new XDeclaration("1.0", "utf-8", null),
					new XElement("review",
						new XAttribute("mark", mark),
						new XElement("delicts", userDelits()),
						new XElement("professionalism",
							new XAttribute("value", rating.Professionalism),
							new XAttribute("mark", rating.ProfessionalismMark)
						),
						new XElement("communication",
							new XAttribute("value", rating.Communication),
							new XAttribute("mark", rating.CommunicationMark)
						),
						new XElement("goodadvice", rating.GoodAdvice)
					)
				);
			} else {
				doc = new XDocument(
					new XDeclaration("1.0", "utf-8", null),
					new XElement("review",
						new XAttribute("mark", mark),
						new XElement("delicts", userDelits())
					)
				);
			}

			// The declaration is omitted from the output, and the writer is disposed before
			// ToArray so that all of its output has been flushed into the stream.
			using (var stream = new MemoryStream()) {
				using (var writer = XmlWriter.Create(stream, new XmlWriterSettings() {
					Encoding = Encoding.UTF8,
					Indent = true,
					OmitXmlDeclaration = true,
					CloseOutput = false,
				})) {
					doc.WriteTo(writer);
				}
				return stream.ToArray();
			};
		}
	}
}
