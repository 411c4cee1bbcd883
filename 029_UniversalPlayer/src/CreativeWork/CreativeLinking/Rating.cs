using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork
{
    /// <summary>
    /// Рецензия (самооценка) творческой работы: нарушения и оценки по критериям.
    /// Приходит со страницы в JSON (DataContractJsonSerializer), в состояние сессии пишется XML-документом.
    /// Та же рецензия, что у рецензирования работ (Campus.Learning.Review.Rating).
    /// </summary>
    [System.Runtime.Serialization.DataContract()]
    public class Rating
    {
        /// <summary>
        /// Отмеченные нарушения (0 - нарушений нет)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "delicts")]
        public List<int> Delicts { get; set; }

        /// <summary>
        /// Нарушения, описанные рецензентом
        /// </summary>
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

        public Rating()
        {
            Delicts = new List<int>();
        }

        /// <summary>
        /// Проверка полноты рецензии: отмечены нарушения, а при их отсутствии заполнены тексты и оценки (0..10) критериев
        /// </summary>
        public static bool IsValid(Rating rating, out string[] errors)
        {
            var errorList = new List<string>();
            if (rating == null)
            {
                errors = new[] { "Рецензия не заполнена" };
                return false;
            }
            if (rating.Delicts == null)
                rating.Delicts = new List<int>();

            bool isValid = true;
            if (rating.Delicts.Count == 0 && string.IsNullOrEmpty(rating.UserDelicts))
            {
                errorList.Add("Не отмечены нарушения");
                isValid = false;
            }

            if (isValid && rating.Delicts.Count == 1 && rating.Delicts[0] == 0)
            {
                var texts = new Dictionary<string, string> { { "GoodAdvice", rating.GoodAdvice } };
                var marks = new Dictionary<string, double?> { { "ProfessionalismMark", rating.ProfessionalismMark }, { "CommunicationMark", rating.CommunicationMark } };
                foreach (var text in texts.Where(t => string.IsNullOrEmpty((t.Value ?? string.Empty).Trim())))
                {
                    errorList.Add(string.Format(rsStrings.EmptyProperty, text.Key));
                    isValid = false;
                }
                foreach (var mark in marks.Where(m => !m.Value.HasValue || m.Value < 0 || m.Value > 10))
                {
                    errorList.Add(string.Format(rsStrings.EmptyProperty, mark.Key));
                    isValid = false;
                }
            }

            errors = errorList.ToArray();
            return isValid;
        }

        /// <summary>
        /// Рецензия с итоговой оценкой в виде XML-документа (UTF-8)
        /// </summary>
        public static byte[] WriteBinary(Rating rating, int mark)
        {
            if (rating.Delicts.Contains(0))
                rating.Delicts.Remove(0);

            var delicts = new List<object>();
            if (!string.IsNullOrEmpty(rating.UserDelicts))
                delicts.Add(new XAttribute("value", rating.UserDelicts));
            delicts.AddRange(rating.Delicts.Select(d => new XElement("delict", new XAttribute("id", d))));

            var review = new XElement("review", new XAttribute("mark", mark), new XElement("delicts", delicts.ToArray()));
            if (rating.Delicts.Count == 0)
            {
                review.Add(
                    new XElement("professionalism",
                        new XAttribute("value", rating.Professionalism ?? ""),
                        new XAttribute("mark", rating.ProfessionalismMark)),
                    new XElement("communication",
                        new XAttribute("value", rating.Communication ?? ""),
                        new XAttribute("mark", rating.CommunicationMark)),
                    new XElement("goodadvice", rating.GoodAdvice));
            }
            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null), review);

            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = true,
                    OmitXmlDeclaration = true,
                    CloseOutput = false,
                }))
                {
                    doc.WriteTo(writer);
                }
                return stream.ToArray();
            }
        }
    }
}
