/*
 * Renders a one-page report as text by filling a template held in a resource string with data from
 * a WorkTemplateDS. Header placeholders come from the first ExtraInfo row, and the summary line
 * depends on whether any message is invalid. The block between the normocontrol markers is
 * repeated once per Messages row. ToString does all the work on each call and returns the finished
 * text.
 */
using System;
using System.Text;
using Campus.CheckRequirements.Common;
using System.Text.RegularExpressions;
using Campus.CheckRequirements.Common.DataSets;
using System.Resources;

namespace Campus.CheckRequirements
{
    public class OnePageReport
    {
        private WorkTemplateDS DS;

        public OnePageReport(WorkTemplateDS ds)
        {
            this.DS = ds;
        }

        public override string ToString()
        {
            #region Preparing Data

            // At least one ExtraInfo row is required, and only the first one is used.
            if (DS.ExtraInfos.Select().Length == 0) throw new Exception("DS.ExtraInfos does not contain any Rows!");
            var str = rsData.report1page;
            var extraInfo = DS.ExtraInfos.Select()[0] as WorkTemplateDS.ExtraInfo;

            str = str.Replace("{Discip}", " " + extraInfo.ModDiscip);
            str = str.Replace("{Theme}", " " + extraInfo.Theme);
            str = str.Replace("{Student}", " " + extraInfo.Student);
            str = str.Replace("{Filial}", " " + extraInfo.Filial);
            str = str.Replace("{StudyGroup}", " " + extraInfo.StudyGroup);
            str = str.Replace("{ContractNumber}", " " + extraInfo.ContractNumber);
            str = str.Replace("{Technolog}", " " + extraInfo.Technolog);
            // A single message with Valid false is enough to choose the wording that asks for the
            // mismatches to be corrected.
            if (DS.Messages.Select("Valid = 0").Length > 0)
                str = str.Replace("{Resume}", " Творческая работа допускается к аттестации после устранения всех выявленных несоответствий");
            else
                str = str.Replace("{Resume}", " Творческая работа допускается к аттестации");

            // Параметры нормоконтроля
            string beginMarker = "<!-- #BEGIN_NORMOCONTROL# -->";
            string endMarker = "<!-- #END_NORMOCONTROL# -->";
            int position = str.IndexOf(beginMarker); // позиция начального маркера динамической области
            int len = str.IndexOf(endMarker) + endMarker.Length; // позиция конечного маркера блока динамической информации    
            // The block is expanded only when the begin marker is found after the first character
            // of the text.
            if (position > 0)
            {
                // The length runs from the end of the begin marker to the start of the end marker:
                // with the begin marker at 10 and the end marker at 100, len is 127 and the length
                // is 127 - 10 - 29 - 27 = 61.
                string fragment = str.Substring(position + beginMarker.Length, len - position - beginMarker.Length - endMarker.Length).Trim(); // фрагмент отчёта в шаблоне, окружённый маркерами
                var strBuilder = new StringBuilder();
                
                foreach (var row in DS.Messages.Select())
                {
                    var dr = (WorkTemplateDS.Message)row;
                    // Numbers are stored zero-based, so a row with Number 0 prints as 1; a valid
                    // row shows + and an invalid one shows -.
                    var gragmentResult = fragment.Replace("{Number#}", (dr.Number+1).ToString())
                                                  .Replace("{Name#}", dr.Name)
                                                  .Replace("{Parameter#}", dr.Value.ToString())
                                                  .Replace("{Field#}", dr.Valid?"+":"-");
                    strBuilder.AppendLine(gragmentResult);
                }
                // The greedy pattern replaces everything from the begin marker to the last end
                // marker, markers included, with the generated rows.
                str = Regex.Replace(str, beginMarker + @"[\s|\S]*" + endMarker, strBuilder.ToString());

            }
            return str; 
            #endregion
        }
        
    }
}
