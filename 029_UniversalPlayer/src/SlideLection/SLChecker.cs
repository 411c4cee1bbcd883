/*
 * Scores a slide-lecture session from the player's menu. The first top-level item holds the
 * slides, and an optional second one holds the final questions. The result is zero until the last
 * slide entry is enabled. It is a flat 100 when there is no question group, and otherwise comes
 * from the inherited GetResultForData over the question entries.
 */
using System;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
    public class SLChecker : TSimpleTestChecker
	{
		private NorlavexScormData _dsStorage;

		public SLChecker(NorlavexScormData dsStorage)
		{
			if (dsStorage == null) throw new ArgumentNullException("dsStorage");

			_dsStorage = dsStorage;
		}

		public override TTestCheckResult Check(IUniversalPlayer player)
		{

			IMenuItem[] menuData = player.GetMenuData();
			// This test runs before the group count, so even a lecture without questions scores
			// zero until its last slide entry is enabled.
			if (!menuData[0].Children[menuData[0].Children.Length - 1].IsEnabled)
			{
				return new TTestCheckResult
				       	{
				       		ProcComplite = 0,
							UserResult = 0,
							MaxResult = 0,
				       		MissedCount = 0,
				       		Comment = "Просмотрены не все слайды"
				       	};
			}
			if (menuData.Length == 1)
			{
				return new TTestCheckResult
				       	{
				       		ProcComplite = 100,
				       		UserResult = 100,
				       		MaxResult = 100,
				       		MissedCount = 0,
				       		Comment = "Слайд лекция просморена, тестирования нет"
				       	};
			}
			return GetResultForData(player, menuData[1].Children);
		}



		/// <summary>
		/// Finds the Slide row by the item's node ID as primary key and returns its SlideSecond; a
		/// missing row raises TracedException.
		/// </summary>
		private int GetSlideSecond(IMenuItem menuItem)
		{
			var row = _dsStorage.Tables["Slide"].Rows.Find(menuItem.NodeID);
			if (row == null)
			{
				throw new TracedException("Слайд не найден");
			}
			return (int)row["SlideSecond"];
		}
	}
}
