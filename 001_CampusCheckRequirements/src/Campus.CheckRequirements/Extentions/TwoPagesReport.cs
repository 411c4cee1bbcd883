/*
 * Renders a two-page report by reading the report2pages.xml template that sits beside the
 * executing assembly and filling it from a WorkTemplateDS. Header placeholders come from the first
 * ExtraInfo row, and the total mark comes from the first Mark row. Two marked areas are then
 * expanded: the normocontrol block once per Messages row, and the rating block once per selected
 * Rating row. The template path is resolved once in the static constructor, but the file is read
 * again on every ToString call.
 */
using System;
using System.Text;
using Campus.CheckRequirements.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using Campus.CheckRequirements.Common.DataSets;

namespace Campus.CheckRequirements
{
    public class TwoPagesReport
    {
        private WorkTemplateDS DS;
        static TwoPagesReport()
        {
            reportFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"report2pages.xml");
        }
        static string reportFile;
        public TwoPagesReport(WorkTemplateDS ds)
        {
            this.DS = ds;
        }
        public override string ToString()
        {
            #region Получаем данные

            // Общие параметры
            StreamReader reader = File.OpenText(reportFile);
            string str = reader.ReadToEnd();
            reader.Close();
            // Both ExtraInfo and Mark are read through their first row only.
            var extraInfo = DS.ExtraInfos.Select()[0] as WorkTemplateDS.ExtraInfo;

            str = str.Replace("{Discip}", " " + extraInfo.ModDiscip);
            str = str.Replace("{Theme}", " " + extraInfo.Theme);
            str = str.Replace("{Student}", " " + extraInfo.Student);
            str = str.Replace("{Filial}", " " + extraInfo.Filial);
            str = str.Replace("{StudyGroup}", " " + extraInfo.StudyGroup);
            str = str.Replace("{ContractNumber}", " " + extraInfo.ContractNumber);
            
            var rowTotalMark = (WorkTemplateDS.MarkRow)DS.Mark.Select()[0];
            str = str.Replace("{TotalMark}", " " + rowTotalMark.MarkKindSum.ToString());
            str = str.Replace("{TotalMarkName}", " " + rowTotalMark.MarkName.ToString());

            // Параметры нормоконтроля
            string beginMarker = "<!-- #BEGIN_NORMOCONTROL# -->";
            string endMarker = "<!-- #END_NORMOCONTROL# -->";
            string beginMarkerDynamicArea = "<!-- #BEGIN_RATING# -->";
            string endMarkerDynamicArea = "<!-- #END_RATING# -->";

            int position = str.IndexOf(beginMarker); // позиция начального маркера динамической области
            int len = str.IndexOf(endMarker) + endMarker.Length; // позиция конечного маркера блока динамической информации    
            // Each area is expanded only when its begin marker is found after the first character
            // of the text.
            if (position > 0)
            {
                string fragment = str.Substring(position + beginMarker.Length, len - position - beginMarker.Length - endMarker.Length).Trim(); 
                var strBuilder = new StringBuilder();
                foreach (var row in DS.Messages.Select())
                {
                    var dr = (WorkTemplateDS.Message)row;
                    // Number is printed as stored, without adding one, and row blocks are appended
                    // back to back with no line break between them.
                    var fragmentResult = fragment.Replace("{Number#}", dr.Number.ToString())
                                                  .Replace("{Name#}", dr.Name)
                                                  .Replace("{Parameter#}", dr.Value.ToString())
                                                  .Replace("{Field#}", dr.Valid?"+":"-");
                    strBuilder.Append(fragmentResult);
                }
                // Everything from the begin marker to the last end marker is replaced by the
                // generated rows.
                str = Regex.Replace(str, beginMarker + @"[\s|\S]*" + endMarker, strBuilder.ToString());
            }


            // Оценочное ведомость
            position = str.IndexOf(beginMarkerDynamicArea);
            len = str.IndexOf(endMarkerDynamicArea) + endMarkerDynamicArea.Length;
            if (position > 0)
            {
                string fragment = str.Substring(position + beginMarkerDynamicArea.Length, len - position - beginMarkerDynamicArea.Length - endMarkerDynamicArea.Length).Trim();
                var strBuilder = new StringBuilder();
                int cnt = 0;

                // The filter depends on the first row of criteria 1 and then of criteria 2. If the
                // first criteria 1 row has MarkKindID 2, only criteria 1 is listed. Otherwise, if
                // the first criteria 2 row has MarkKindID 2, criteria 1 and 2 are listed.
                // Otherwise the filter stays empty and DataTable.Select returns every rating row.
                var markingCriteria = "";
                var Ps = DS.Rating.Select("CriteriaID = 1");
                if (Ps.Length>0&&((WorkTemplateDS.RatingRow)Ps[0]).MarkKindID == 2)
                    markingCriteria = "CriteriaID = 1";
                else
                {
                    Ps = DS.Rating.Select("CriteriaID = 2");
                    if (Ps.Length > 0 && ((WorkTemplateDS.RatingRow)Ps[0]).MarkKindID == 2)
                        markingCriteria = "CriteriaID = 1 OR CriteriaID = 2";
                }
                // Rows are sorted by Number, but the printed number comes from cnt, so the list
                // always reads 1, 2, 3 with no gaps, whatever Number holds.
                foreach (var row in DS.Rating.Select(markingCriteria,"Number ASC"))
                {
                    var dr = (WorkTemplateDS.RatingRow)row;
                    // A null Comment becomes an empty cell, and MarkKindID 10 leaves the mark cell
                    // empty; any other MarkKindID is printed as its number.
                    var fragmentResult = fragment.Replace("{Number#}", (++cnt).ToString())
                                                 .Replace("{Name#}", dr.CriteriaName)
                                                 .Replace("{Comment#}", dr.IsCommentNull()?string.Empty:dr.Comment)
                                                 .Replace("{MarkValue#}", (dr.MarkKindID == 10)?string.Empty:dr.MarkKindID.ToString());
                    strBuilder.Append(fragmentResult);
                }
                // As with the normocontrol block, the markers and the template row are removed and
                // only the generated rows remain.
                str = Regex.Replace(str, beginMarkerDynamicArea + @"[\s|\S]*" + endMarkerDynamicArea, strBuilder.ToString());
            }
            return str;
            #endregion
        }
    }
}
