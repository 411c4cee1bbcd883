/*
 * Builds a fixed four-row glossary menu without reading the storage tree. The first group is an
 * enabled training group with order 0, holding one active "gt" item with three attempts. The
 * second is a disabled control-testing group with order 1, holding one inactive "gt" item. Every
 * row gets new random NodeID and MenuNodeID values plus the study session's ID, so each call adds
 * a fresh, unrelated set of rows. Order number 1 is what GtNavigation and ccGlossarTraining
 * compare against to detect control mode.
 */
using System;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.GT
{
	public class TGlossarMixer : ITestMixer
	{
		#region ITestMixer Members

		public void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			// Null arguments throw ArgumentNullException before any row is added, so a failed call
			// leaves dsUniversal unchanged.
			if (StudySession == null)
				throw new ArgumentNullException("StudySession");
			if (dsStorage == null)
				throw new ArgumentNullException("dsStorage");
			if (dsUniversal == null)
				throw new ArgumentNullException("dsUniversal");

			var TrainingGroup = dsUniversal.MenuNode.NewMenuNodeRow();
			TrainingGroup.NodeID = Guid.NewGuid();
			TrainingGroup.IsActiveNode = false;
			TrainingGroup.IsEnabled = true;
			TrainingGroup.MenuNodeID = Guid.NewGuid();
			TrainingGroup.Caption = rsStrings.Треннинг;
			TrainingGroup.OrderNumber = 0;
			TrainingGroup.NodeType = "группа";
			TrainingGroup.StudySessionID = StudySession.StudySessionID;
			dsUniversal.MenuNode.AddMenuNodeRow(TrainingGroup);

			var msrTraining = dsUniversal.MenuNode.NewMenuNodeRow();
			msrTraining.NodeID = Guid.NewGuid();
			msrTraining.IsActiveNode = true;
			msrTraining.IsEnabled = true;
			msrTraining.MenuNodeID = Guid.NewGuid();
			msrTraining.OrderNumber = 0;
			msrTraining.NodeType = "gt";
			// The group's MenuNodeID was assigned above, so the child can point at it here.
			msrTraining.ParentID = TrainingGroup.MenuNodeID;
			msrTraining.StudySessionID = StudySession.StudySessionID;
			// Only the training item gets an attempts count; the control item below leaves
			// AttemptsRemaining unset.
			msrTraining.AttemptsRemaining = 3;

			dsUniversal.MenuNode.AddMenuNodeRow(msrTraining);


			var ControlGroup = dsUniversal.MenuNode.NewMenuNodeRow();
			ControlGroup.NodeID = Guid.NewGuid();
			ControlGroup.IsActiveNode = false;
			ControlGroup.IsEnabled = false;
			ControlGroup.MenuNodeID = Guid.NewGuid();
			ControlGroup.Caption = rsStrings.Контрольное_тестирование;
			ControlGroup.OrderNumber = 1;
			ControlGroup.NodeType = "группа";
			ControlGroup.StudySessionID = StudySession.StudySessionID;
			dsUniversal.MenuNode.AddMenuNodeRow(ControlGroup);

			msrTraining = dsUniversal.MenuNode.NewMenuNodeRow();
			msrTraining.NodeID = Guid.NewGuid();
			msrTraining.IsActiveNode = false;
			msrTraining.IsEnabled = true;
			msrTraining.MenuNodeID = Guid.NewGuid();
			msrTraining.OrderNumber = 0;
			msrTraining.NodeType = "gt";
			msrTraining.ParentID = ControlGroup.MenuNodeID;
			msrTraining.StudySessionID = StudySession.StudySessionID;

			dsUniversal.MenuNode.AddMenuNodeRow(msrTraining);
		}

		#endregion
	}
}
