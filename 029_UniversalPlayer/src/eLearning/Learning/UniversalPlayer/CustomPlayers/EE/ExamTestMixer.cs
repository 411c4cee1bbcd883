using System;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EE
{
	/// <summary>
	/// Склеивальщик экзамена: корневая группа продукта с заданным количеством случайных вопросов
	/// и отдельный пункт асессирования (практико-ориентированная часть), оценку которого ставит асессор.
	/// Пункт асессирования лежит вне дерева вопросов: меню экзамена - дети корневой группы.
	/// </summary>
	public class ExamTestMixer : TBaseTestMixer
	{
		/// <summary>
		/// Тип узла асессирования (ExamWorkPlayer.GetAsNode)
		/// </summary>
		public const string AsessingNodeType = "асессирование";

		public override void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			if (StudySession == null) throw new ArgumentNullException("StudySession");
			if (dsStorage == null) throw new ArgumentNullException("dsStorage");
			if (dsUniversal == null) throw new ArgumentNullException("dsUniversal");

			var root = dsStorage.Node.First(i => i.IsParentNodeIDNull());
			var rootMenu = dsUniversal.MenuNode.NewMenuNodeRow();
			InitMenuNode(StudySession, rootMenu, root, 0);
			rootMenu.NodeType = "группа";
			dsUniversal.MenuNode.AddMenuNodeRow(rootMenu);

			var questions = GetQuestionNodes(dsStorage);
			int count = QuestionsCount > 0 ? Math.Min(QuestionsCount, questions.Count) : questions.Count;
			int orderNumber = 0;
			foreach (var question in Shuffle(questions).Take(count))
			{
				var row = dsUniversal.MenuNode.NewMenuNodeRow();
				row.ParentID = rootMenu.MenuNodeID;
				InitMenuNode(StudySession, row, question, orderNumber++);
				dsUniversal.MenuNode.AddMenuNodeRow(row);
			}

			var asessing = dsUniversal.MenuNode.NewMenuNodeRow();
			asessing.StudySessionID = StudySession.StudySessionID;
			asessing.MenuNodeID = Guid.NewGuid();
			asessing.NodeID = Guid.NewGuid();
			asessing.Caption = "Практико-ориентированная часть экзамена";
			asessing.NodeType = AsessingNodeType;
			asessing.OrderNumber = 1;
			asessing.IsEnabled = false;
			dsUniversal.MenuNode.AddMenuNodeRow(asessing);
		}
	}
}
