/*
 * Builds the list of works shown in a spoken-report session, each with its mark ranges, evaluation
 * criteria and any saved rating. Work IDs are read from session state slots starting at 101. If
 * none are stored, the works are fetched from the progress register, written into those slots, and
 * the session is saved. Ratings are read as JSON from slots starting at 1, where slot k holds the
 * rating of the k-th work. Parameters, mark kinds and criteria come from the reviewing database,
 * grouped by evaluation ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Linq;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common;

namespace Campus.Learning.SpokenReport
{
	public class SessionWorkLoader
	{
		/// <summary>
		/// Work IDs sit in consecutive state slots from here on, one Guid per slot.
		/// </summary>
		public static readonly int WORKID_START_POSITION = 101;

		public static readonly int REVIEW_START_POSITION = 1;

		public static readonly int MAX_WORK_COUNT = 10;

		public IController Controller { get; private set; }

		public SessionWorkLoader(IController controller)
		{
			Controller = controller;
		}

		public Guid[] LoadWorkIdentifiers(IStudySession studySession)
		{
			var result = new List<Guid>();

			// Slots are read in order and the loop stops at the first empty one, so any ID after a
			// gap is not returned. Each non-empty slot must hold 16 bytes for the Guid
			// constructor.
			for (var i = WORKID_START_POSITION; i < WORKID_START_POSITION + MAX_WORK_COUNT; i++)
			{
				var rawWorkId = studySession.GetState(i);

				if (rawWorkId.Length == 0)
				{
					break;
				}

				result.Add(new Guid(rawWorkId));
			}

			return result.ToArray();
		}

		/// <summary>
		/// В БД в таблицу StudySession сохраняются работы исходя из того, что 
		/// они занимают поля 101 - 110 включительно.
		/// </summary>
		public WorkParam[] Load(IStudySession studySession)
		{
			var wids = LoadWorkIdentifiers(studySession);
			var progressRegister = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];

			if (wids.Length == 0)
			{
				var table = progressRegister.ExecuteTable(
					string.Format("exec spGetWorksForReview @StudyContractID = {0}, @LessonID = {1}",
						studySession.StudyContractID, studySession.LessonID));

				wids =
					(table.Select().Select(row => (Guid)row["WorkID"])).ToArray();

				// When neither the session nor the register yields a work, NoWorkException is
				// thrown and nothing is saved.
				if (wids.Length == 0)
				{
					throw new NoWorkException();
				}

				var pos = WORKID_START_POSITION;

				// pos is incremented inside the lambda, so the first work goes to slot 101, the
				// second to 102, and so on, in the order the procedure returned them.
				Array.ForEach(wids, cwid => studySession.SetState(pos++, cwid.ToByteArray()));

				// Saving keeps the chosen works, so later loads read them from state with the same
				// order and rating slots.
				Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);
			}

			//Формируем список параметров для выбранных работ

			var db = Controller.Services.GetService<IDbManager>()["dbReviewing"];
			var dic = string.Format("select * from vwWorkParams where WorkID in ({0})",
				string.Join(",",
					(wids.Select(wid => string.Format("'{0}'", wid))).ToArray()));

			var table1 = db.ExecuteTable(dic);

			var evaluationIDs = 
				(from r in table1.Select()
				 select Convert.ToInt32(r["EvaluationID"])).Distinct();

			var markRanges =
				evaluationIDs.ToDictionary(eid => eid, eid =>
				{
					var markTable = db.ExecuteTable(string.Format("select * from lst_EvaluationMarkKindMap where EvaluationID = {0}", eid));

					var marks = markTable.Select().Select(
						row => new
						{
							markKind = Convert.ToInt32(row["MarkKindID"]),
							minValue = Convert.ToInt32(row["MinValue"])
						}
					).OrderBy(p => p.minValue).ToArray();

					var ranges = new List<MarkRange>();

					for (var i = 0; i < marks.Length; i++)
					{
						// Marks sorted by minimum each cover up to one below the next minimum, and
						// the last runs to 100. For example, minimums 0, 50 and 80 give 0–49,
						// 50–79 and 80–100.
						var maxValue = (i == marks.Length - 1) ? 100 : marks[i + 1].minValue - 1;

						ranges.Add(
							new MarkRange
							{ 
								MinValue = marks[i].minValue,
								MaxValue = maxValue,
								Mark = marks[i].markKind
							});
					}

					return ranges.ToArray();
				});

			var evaluationCriteries =
				evaluationIDs.ToDictionary(eid => eid, eid =>
				{
					return db.ExecuteTable(string.Format(SQL.GetWorkCriteria, eid)).Select().
						Select(row => new EvaluationCriteria
						{
							Name = (string)row["Name"],
							Caption = (string)row["Caption"],
							Weight = (row.IsNull("Weight")) ? default(double?) : Convert.ToDouble(row["Weight"])
						}).ToArray();
				});

			var databaseCriteries = evaluationCriteries.Values.SelectMany(x => x).ToList();

			var workRating = new Dictionary<Guid, Rating>();

			// Slot i holds the rating for wids[i - 1]. An empty slot means that work has no saved
			// rating.
			for (int i = REVIEW_START_POSITION; i < wids.Length + 1; i++)
			{
				var rawWorkRating = studySession.GetState(i);

				if (rawWorkRating.Length != 0)
				{
					Rating rating;
					using (var stream = new MemoryStream())
					{
						stream.Write(rawWorkRating, 0, rawWorkRating.Length);
						stream.Position = 0;

						var serializer = new DataContractJsonSerializer(typeof(Rating));
						rating = (Rating)serializer.ReadObject(stream);
					}

					// Drops saved criteria whose names match no criterion of any evaluation loaded
					// here.
					rating.Criteria = rating.Criteria.Where(x => databaseCriteries.Any(y => y.Name == x.Name)).ToArray();
					workRating.Add(wids[i - 1], rating);
				}
			}

			return 
				(from r in table1.Select()
				 orderby Array.IndexOf(wids, (Guid)r["WorkID"]) // в порядке позиций работ сессии (по ним сохраняются оценки)
				 select new WorkParam
				{
					Id = (Guid)r["WorkID"],
					DiscipName = (string)r["DiscipName"],
					ThemeName = (string)r["Theme"],
					Url = (string)r["Url"],
					Ranges = markRanges[Convert.ToInt32(r["EvaluationID"])],
					Criteria = evaluationCriteries[Convert.ToInt32(r["EvaluationID"])],
					WorkRating = (workRating.ContainsKey((Guid)r["WorkID"])) ?
						workRating[(Guid)r["WorkID"]] : 
						null
				}).ToArray();
		}
	}
}
