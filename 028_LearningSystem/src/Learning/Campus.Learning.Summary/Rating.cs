/*
 * Turns posted form values into two rating records, validates them and serializes each as indented
 * UTF-8 XML bytes. Rating fills its properties by matching form keys to property names regardless
 * of case. It checks only the two numeric marks, and it writes either a full review or a
 * delicts-only review depending on whether any delicts remain. ReviewTPRating collects
 * per-criterion scores from keys of the form MarkValue_<tpid>_<cid>, requires all of them to share
 * one tpid, accepts scores from 2 to 5 and writes them as criteria/score pairs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.Xml.Linq;
using System.Xml;

namespace Campus.Learning.Summary
{
    [DataContract]
    public class Rating
    {
        /// <summary>
        /// Delicts starts as an empty list, so a rating built without a delicts key can still be
        /// validated and written.
        /// </summary>
        public Rating()
        {
            Delicts = new List<int>();
        }

        [DataMember(Name = "delicts")]
        public List<int> Delicts { get; set; }

        [DataMember(Name = "userDelicts")]
        public string UserDelicts { get; set; }

        [DataMember(Name = "professionalism")]
        public string Professionalism { get; set; }

        [DataMember(Name = "professionalismMark")]
        public double? ProfessionalismMark { get; set; }

        [DataMember(Name = "communication")]
        public string Communication { get; set; }

        [DataMember(Name = "communicationMark")]
        public double? CommunicationMark { get; set; }

        [DataMember(Name = "total")]
        public string Total { get; set; }

        public static Rating From(NameValueCollection collection)
        {
            // Keys without a matching property are ignored. Properties absent from the collection
            // keep their defaults.
            var props = typeof(Rating).GetProperties();
            var rating = new Rating();
            foreach (var key in collection.Keys.OfType<string>())
            {
                var prop = props.FirstOrDefault(p => p.Name.ToLower() == key.ToLower());
                if (prop == null)
                    continue;
                if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(rating, collection[key], null);
                }
                else if (prop.PropertyType == typeof(int?))
                {
                    int? mark = null;
                    int value;
                    if (int.TryParse(collection[key], out value))
                        mark = value;
                    prop.SetValue(rating, mark, null);
                }
                else if (prop.PropertyType == typeof(List<int>))
                {
                    // Comma-separated ids are read with empty entries dropped, so "3,,7" becomes
                    // [3, 7]. A non-numeric entry makes int.Parse throw.
                    prop.SetValue(rating, collection[key].Split(new []{','}, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n)).ToList(), null);
                }
                else if (prop.PropertyType == typeof(double?))
                {
                    double? mark = null;
                    double value;
                    // Parsing uses the invariant culture, so a dot is the decimal separator
                    // whatever the server culture is. Text that fails to parse leaves the mark
                    // null, which IsValid then rejects.
                    if (double.TryParse(collection[key], NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                        mark = value;
                    prop.SetValue(rating, mark, null);
                }
            }
            return rating;
        }
        public static bool IsValid(Rating rating, out string[] errors)
        {
            var errorList = new List<string>();
            bool isValid = true;
            // After these exclusions only ProfessionalismMark and CommunicationMark are checked.
            // The text properties and the delicts are never validated here.
            var props = typeof(Rating).GetProperties()
                .Where(p => p.Name != "Delicts" &&
                    p.Name != "UserDelicts" &&
                    p.Name != "Total" &&
                    p.Name != "Professionalism" &&
                    p.Name != "Communication").ToArray();
            Array.ForEach(props, p =>
            {
                if (p.PropertyType == typeof(string))
                {
                    var value = ((string)p.GetValue(rating, null) ?? string.Empty).Trim();
                    if (string.IsNullOrEmpty(value))
                    {
                        errorList.Add(string.Format(rsStrings.EmptyProperty, p.Name));
                        isValid = false;
                    }
                }
                else if (p.PropertyType == typeof(int?))
                {
                    var value = (int?)p.GetValue(rating, null);
                    if (value == null || value < 0 || value > 10)
                    {
                        errorList.Add(string.Format(rsStrings.EmptyProperty, p.Name));
                        isValid = false;
                    }
                }
                else if (p.PropertyType == typeof(double?))
                {
                    var value = (double?)p.GetValue(rating, null);
                    // A mark passes only when it is present and within 0 to 10 inclusive. Each
                    // failing property adds its own message, so both marks can be reported in one
                    // call.
                    if (value == null || value < 0 || value > 10)
                    {
                        errorList.Add(string.Format(rsStrings.EmptyProperty, p.Name));
                        isValid = false;
                    }
                }
            });
            errors = errorList.ToArray();
            return isValid;
        }

        public static byte[] WriteBinary(Rating rating, int mark)
        {
            // Strips a single 0 id from the caller's Delicts list, which changes the object passed
            // in. List.Remove drops only the first occurrence.
            if (rating.Delicts.Contains(0))
                rating.Delicts.Remove(0);
            Func<object[]> delictElements = () =>
            {
                var list = new List<object>();
                // A non-empty UserDelicts becomes a value attribute on the delicts element,
                // followed by one delict child per id.
                if (!string.IsNullOrEmpty(rating.UserDelicts))
                {
                    list.Add(new XAttribute("value", rating.UserDelicts));
                }
                list.AddRange(rating.Delicts.Select(d => new XElement("delict", new XAttribute("id", d))).ToArray());
                return list.ToArray();
            };
            XDocument doc = null;
            // With no delicts, the review also carries the professionalism and communication text
            // and marks; these must be non-null because XAttribute rejects a null value. With
            // delicts, only the overall mark and the delicts element are written.
            if (rating.Delicts.Count == 0)
                doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                    new XElement("review",
                        new XAttribute("mark", mark),
                        new XElement("delicts", delictElements()),
                        new XElement("professionalism",
                            new XAttribute("value", rating.Professionalism),
                            new XAttribute("mark", rating.ProfessionalismMark)),
                        new XElement("communication",
                            new XAttribute("value", rating.Communication),
                            new XAttribute("mark", rating.CommunicationMark))));
            else
                doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                    new XElement("review",
                        new XAttribute("mark", mark),
                        new XElement("delicts", delictElements())));

            using (var stream = new MemoryStream())
            {
                // OmitXmlDeclaration drops the XDeclaration from the output. CloseOutput = false
                // keeps the MemoryStream open, so its bytes can still be read after the writer's
                // disposal flushes them.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8, Indent = true, OmitXmlDeclaration = true, CloseOutput = false }))
                {
                    doc.WriteTo(writer);
                }
                return stream.ToArray();
            }
        }
    }
    [DataContract]
    public class ReviewTPRating
    {
        public ReviewTPRating()
        {
            Criterias = new List<int>();
            Scores = new List<double>();
        }
        [DataMember(Name = "tpid")]
        public int TPID { get; set; }
        [DataMember(Name = "criterias")]
        public List<int> Criterias { get; set; }
        [DataMember(Name = "scores")]
        public List<double> Scores { get; set; }

        public static ReviewTPRating From(NameValueCollection collection)
        {
            // Matches keys such as MarkValue_12_3, capturing 12 as the product id and 3 as the
            // criterion id.
            var regex = new System.Text.RegularExpressions.Regex(@"^MarkValue_(\d+?)_(\d+?)$", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var props = typeof(ReviewTPRating).GetProperties();
            var rating = new ReviewTPRating { TPID = -1 };
            for (int i = 0; i < collection.Keys.Count; i++)
            {
                var key = collection.Keys[i];
                if (!regex.IsMatch(key))
                    continue;
                var match = regex.Match(key);
                var tpid = int.Parse(match.Groups[1].Value);
                var cid = int.Parse(match.Groups[2].Value);
                // The value must parse as an invariant-culture number, otherwise double.Parse
                // throws. For example, "4.5" under MarkValue_12_3 adds criterion 3 with score 4.5.
                var value = double.Parse(collection[key], NumberStyles.Number, CultureInfo.InvariantCulture);
                // The first matching key fixes TPID, and a later key with a different product id
                // aborts the whole read.
                if (rating.TPID == -1)
                    rating.TPID = tpid;
                else if (rating.TPID != tpid)
                    throw new System.Exception("Ошибка чтения результатов оценивания юниты");
                rating.Criterias.Add(cid);
                rating.Scores.Add(value);
            }
            // A TPID still at -1 means no key matched, which is also treated as a read error.
            if (rating.TPID == -1 || rating.Criterias.Count != rating.Scores.Count)
                throw new System.Exception("Ошибка чтения результатов оценивания юниты");

            return rating;
        }
        public static bool IsValid(ReviewTPRating rating, out string[] errors)
        {
            var errorList = new List<string>();
            bool isValid = true;
            // The checks are independent, so one call can report several problems. Scores must lie
            // in 2 to 5 inclusive.
            if (rating.Criterias.Count == 0 || rating.Scores.Count == 0)
            {
                errorList.Add("Кол-во оценок равно нулю");
                isValid = false;
            }
            if (rating.Criterias.Count != rating.Scores.Count)
            {
                errorList.Add("Кол-во количество критериев и оценок не совпадает");
                isValid = false;
            }
            if (rating.Scores.Any(x => x < 2 || x > 5))
            {
                errorList.Add("Как минимум одна из оценок находится вне допустимого диапазона от 2 до 5");
                isValid = false;
            }
            errors = errorList.ToArray();
            return isValid;
        }

        public static byte[] WriteBinary(ReviewTPRating rating)
        {
            Func<object[]> delictElements = () =>
            {
                var list = new List<object>();
                // Pairs each criterion with the score at the same index, writing the score in the
                // invariant culture so 4.5 appears as "4.5". This relies on the two lists having
                // equal length.
                list.AddRange(rating.Criterias.Select((d, index) => new XElement("review",
                    new XAttribute("criteria", d),
                    new XAttribute("score", rating.Scores[index].ToString(CultureInfo.InvariantCulture)))).ToArray());
                return list.ToArray();
            };
            XDocument doc = null;
            doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("reviewtp",
                    new XAttribute("tpid", rating.TPID),
                    new XElement("reviews", delictElements())));

            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8, Indent = true, OmitXmlDeclaration = true, CloseOutput = false }))
                {
                    doc.WriteTo(writer);
                }
                return stream.ToArray();
            }
        }
    }
}
