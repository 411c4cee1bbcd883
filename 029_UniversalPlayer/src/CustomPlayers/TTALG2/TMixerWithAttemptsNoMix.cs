/*
 * Fills the menu with questions in storage order, without shuffling. It takes the non-group nodes
 * and creates up to QuestionsCount menu rows, each set up by the inherited InitMenuNode with its
 * position index and the attempt count given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTALG2
{
	public class TMixerWithAttemptsNoMix : Campus.Learning.UniversalPlayer.CustomPlayers.TT.TMixerWithAttempts
	{
        private readonly TTestTrainingALG2Player _player;

		public TMixerWithAttemptsNoMix(byte AttemptsRemaining, TTestTrainingALG2Player player)
            : base(AttemptsRemaining)
		{
            _player = player;
		}

		public override void MixTest(Common.Data.IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
            if (StudySession == null) throw new ArgumentNullException("StudySession");
            if (dsStorage == null) throw new ArgumentNullException("dsStorage");
            if (dsUniversal == null) throw new ArgumentNullException("dsUniversal");

            // Group nodes are excluded by comparing the type name in lower case.
            List<NorlavexScormData.NodeRow> RandomNodes = dsStorage.Node.AsEnumerable().Where(n => n.NodeTypeRow.TypeName.ToLower() != "группа").ToList();
			for (int i = 0; i < QuestionsCount; i++)
			{
                // Stops early when nodes run out; asking for 5 questions with 3 nodes gives 3
                // rows.
                if (RandomNodes.Count == 0)
					return;

                // The first remaining node is always taken, so storage order is kept.
                var scormNode = RandomNodes[0];

                NorlavexUniversal.MenuNodeRow newRow = dsUniversal.MenuNode.NewMenuNodeRow();
                InitMenuNode(StudySession, newRow, scormNode, i);
                dsUniversal.MenuNode.AddMenuNodeRow(newRow);
                RandomNodes.Remove(scormNode);
			}
		}
	}
}
