using System;
using System.Collections.Generic;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;

namespace Campus.Learning.WorkBook
{
    public class WorkBookResultRenderer : ISessionResultRenderer
    {
        public WorkBookResultRenderer(ILearningProductPlayer player)
        {
        }

        public string GetMarkText(IStudySession session)
        {
            if (session == null) { throw new ArgumentNullException("session"); }

            if (session.ProcComplete == 100)
            {
                return rsStrings.Рабочий_учебник_выдан;
            }
            else
            {
                return "";
            }
        }

        public string GetResultDescription(IStudySession session)
        {
            return "";
        }

        public List<int> GetEtalonDelictLessonSubKinds()
        {
            return new List<int>();
        }
    }
}
