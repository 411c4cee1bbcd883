/*
 * Result renderer for the spoken-report lesson that returns fixed output whatever the session: a
 * completion message, an empty description and no etalon delict kinds.
 */
using Campus.Learning.Common;
using System.Collections.Generic;

namespace Campus.Learning.SpokenReport
{
	public class SpokenReportResultRendered : ISessionResultRenderer
	{
		/// <summary>
		/// The player is accepted but not kept.
		/// </summary>
		public SpokenReportResultRendered(ILearningProductPlayer player)
		{
		}

		public string GetMarkText(Learning.Common.Data.IStudySession session)
		{
			return "Вы справились с заданием.<br/>Ваша оценка за занятие будет выставлена автоматически на основании степени совпадения Ваших экспертных оценок с оценками других учебных экспертов оцененных Вами творческих работ.";
		}

		public string GetResultDescription(Learning.Common.Data.IStudySession session)
		{
			return "";
		}

		public List<int> GetEtalonDelictLessonSubKinds()
		{
			return new List<int>();
		}
	}
}
