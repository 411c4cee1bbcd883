/*
 * Builds a two-part test from the storage node rows. MixTest turns the rows into root groups with
 * child questions, picks half the requested count spread over the groups, and adds them under a
 * first group row with OrderNumber 1. GetNextAdaptiveNode, reached through the player held in
 * _player, later appends one question at a time under a second group with OrderNumber 2, until
 * that group also holds half the count. Both parts read and write the player's dsStorage and
 * dsUniversal datasets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.Common;


namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
public class TTAMixer : TT.TMixerWithAttempts
	{
		private readonly TTTAPlayer _player;
		public TTAMixer(byte AttemptsRemaining, TTTAPlayer player) : base(AttemptsRemaining){ _player = player; }


		public override void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			var products = GenerateProductTree(dsStorage.Node.AsQueryable());
			// Integer division: a QuestionsCount of 9 asks for 4 here, and a count of 1 asks for
			// 0, which MixFirstPart rejects.
			var mixedProducts = MixFirstPart(products, QuestionsCount / 2);

			var part1Root = dsUniversal.MenuNode.NewMenuNodeRow();
			part1Root.IsActiveNode = true;
			part1Root.Caption = "Предварительное тестирование";

			part1Root.NodeID = Guid.NewGuid();
			part1Root.MenuNodeID = Guid.NewGuid();
			part1Root.OrderNumber = 1;
			part1Root.IsActiveNode = false;
			part1Root.MenuNodeType = EMenuNodeType.Group;
			part1Root.StudySessionID = StudySession.StudySessionID;
			dsUniversal.MenuNode.AddMenuNodeRow(part1Root);

			int i = 0;
			// Only the roots' direct children become rows; the first one is marked active, and i
			// passes the running index 0, 1, 2… to InitMenuNode.
			mixedProducts.SelectMany(n => n.ChildNodes).ToList().ForEach(delegate(SourceNode node)
			{
				NorlavexUniversal.MenuNodeRow row = dsUniversal.MenuNode.NewMenuNodeRow();
				row.ParentID = part1Root.MenuNodeID;
				row.IsActiveNode = i == 0;
				InitMenuNode(StudySession, row, node.Source, i++);
				dsUniversal.MenuNode.AddMenuNodeRow(row);
			});

		}

		/// <summary>
		/// Returns one group per source root, together holding exactly questionsCount random
		/// children, or throws when the count is not positive or exceeds all children.
		/// </summary>
		public SourceNode[] MixFirstPart(List<SourceNode> sourceNodes, int questionsCount)
		{
			if (questionsCount <= 0)
				throw new ArgumentException("questionsCount");

			if (sourceNodes == null)
				throw new ArgumentNullException("sourceNodes");

			int totalQuestionsCount = sourceNodes.Sum(i => i.ChildNodes.Count);

			if (totalQuestionsCount < questionsCount)
			{
				throw new NotEnoughQuestionCountException(totalQuestionsCount, questionsCount);
			}

			// Share taken from each root: with roots of 5 and 3 children and questionsCount 4 it
			// is 0.5, giving 2 and 1 after truncation.
			var part = (decimal)questionsCount / totalQuestionsCount;

			// ChildNodes is a fresh ToList list, so the trims and additions below leave the source
			// roots' lists unchanged; Math.Min stops any take from exceeding the root's size.
			var mixedNodes = sourceNodes.Select(i =>
			new SourceNode(i)
			{
				ChildNodes =
				i.ChildNodes
				.OrderBy(o => Guid.NewGuid())
				.Take(Math.Min((int)((decimal)i.ChildNodes.Count * part), i.ChildNodes.Count))
				.ToList()
			}).ToList();
			var mixedQuestionsCount = mixedNodes.Sum(i => i.ChildNodes.Count);

			var rand = new Random();
			// Trim pass: up to "excess" non-empty roots, smallest original size first, each lose
			// one random child, repeated until the excess is gone.
			while (mixedQuestionsCount > questionsCount)
			{
				var similarContentSource = sourceNodes.Where(i => mixedNodes.First(m => m.NodeID == i.NodeID).ChildNodes.Count > 0).OrderBy(i => i.ChildNodes.Count).Take(Math.Min(sourceNodes.Count, mixedQuestionsCount - questionsCount)).ToList();
				similarContentSource.ForEach(i =>
				  mixedNodes.First(m => m.NodeID == i.NodeID).ChildNodes.RemoveAt(rand.Next(mixedNodes.First(m => m.NodeID == i.NodeID).ChildNodes.Count)));
				mixedQuestionsCount = mixedNodes.Sum(i => i.ChildNodes.Count);
			}
			// Fill pass: roots with unchosen children, smallest first with random ties, each gain
			// one random unchosen child; at most as many roots per pass as questions are missing.
			// In the example the 3-child root gains one, making 2 + 2 = 4.
			while (mixedQuestionsCount < questionsCount)
			{
				var similarContentSource =
					sourceNodes.Where(i => i.ChildNodes.Any(c => !mixedNodes.First(m => m.NodeID == i.NodeID).ChildNodes.Any(m => m.NodeID == c.NodeID))).OrderBy(i => i.ChildNodes.Count).
					ThenBy(i => Guid.NewGuid()).
					Take(Math.Min(sourceNodes.Count, questionsCount - mixedQuestionsCount)).ToList();
				similarContentSource.ForEach(i =>
				{
					var mixed = mixedNodes.First(m => m.NodeID == i.NodeID).ChildNodes;
					// Matched by NodeID, because the chosen list holds new SourceNode objects
					// rather than the originals.
					var free = i.ChildNodes.Where(c => !mixed.Any(m => m.NodeID == c.NodeID)).ToList();
					mixed.Add(new SourceNode(free[rand.Next(free.Count)]));
				});
				mixedQuestionsCount = mixedNodes.Sum(i => i.ChildNodes.Count);
			}

			return mixedNodes.ToArray();
		}

		public List<SourceNode> GenerateProductTree(IQueryable<NorlavexScormData.NodeRow> nodes)
		{
			// Keyed by new Guid(NodeID); a duplicate row makes ToDictionary throw, and a
			// ParentNodeID absent from the rows makes the indexer below throw
			// KeyNotFoundException.
			var nodeDictionary = nodes.ToDictionary(k => new Guid(k.NodeID), i => new SourceNode(i));
			nodeDictionary.Values.ToList().ForEach(i =>
			{
				if (i.ParentNodeID.HasValue)
				{
					nodeDictionary[i.ParentNodeID.Value].ChildNodes.Add(i);
				}
			});
			return nodeDictionary.Values.Where(i => !i.ParentNodeID.HasValue).ToList();
		}

	
		#region Post Test

		public IMenuItem GetNextAdaptiveNode()
		{
			var dsStorage = _player.dsStorage;
			var dsUniversal = _player.dsUniversal;
			var StudySession = _player.StudySession;
			var QuestionsCount =
				_player.Controller.Services.GetService<ITestParamService>()
				.GetQuestionsCount(StudySession.PersonalLesson, StudySession.TrainingProduct)
				;
			
			// The adaptive group is the top-level row with OrderNumber 2, created on the first
			// call.
			var adaptiveRoot = dsUniversal.MenuNode.AsQueryable().FirstOrDefault(i => i.OrderNumber == 2 && i.IsParentIDNull());

			if (adaptiveRoot == null)
			{
				adaptiveRoot = dsUniversal.MenuNode.NewMenuNodeRow();
				adaptiveRoot.IsActiveNode = true;
				adaptiveRoot.Caption = "Адаптивное тестирование";

				adaptiveRoot.NodeID = Guid.NewGuid();
				adaptiveRoot.MenuNodeID = Guid.NewGuid();
				adaptiveRoot.OrderNumber = 2;
				adaptiveRoot.IsActiveNode = false;
				adaptiveRoot.MenuNodeType = EMenuNodeType.Group;
				adaptiveRoot.StudySessionID = StudySession.StudySessionID;
				dsUniversal.MenuNode.AddMenuNodeRow(adaptiveRoot);
			}

			// Stops at half the configured count: with 10 questions, a fifth call returns null.
			if (adaptiveRoot.Children.Length >= QuestionsCount / 2)
				return null;

			var products = GenerateProductTree(dsStorage.Node.AsQueryable());

			var sourceNodes = products.SelectMany(i => i.ChildNodes).ToList();
			sourceNodes.ForEach(i =>
			{
				var n = dsUniversal.MenuNode.AsQueryable().FirstOrDefault(m => m.NodeID == i.NodeID);
				// A question counts as shown if any menu row in either part has its NodeID, and
				// its Result is the user score divided by the maximum.
				i.IsInTest = n != null;
				if (i.IsInTest)
					i.Result = _player.GetNodeController(n).GetUserResult() / _player.GetNodeController(n).GetMaxResult();

			});

			var node = GetAdaptiveNodeInner(products,
				_player.Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(_player.StudySession));
			if (node == null)
				return null;

			var row = dsUniversal.MenuNode.NewMenuNodeRow();
			row.ParentID = adaptiveRoot.MenuNodeID;
			// The index is the adaptive group's current child count.
			InitMenuNode(StudySession, row, node.Source, adaptiveRoot.Children.Length);
			dsUniversal.MenuNode.Rows.Add(row);

			return row;
		}

		public SourceNode GetAdaptiveNodeInner(List<SourceNode> sourceNodes, int minGoodPercent)
		{
			// Among roots that still have unshown questions, picks the lowest mean Result over the
			// shown ones; a root with none shown scores 0 and goes first. Example: results 1 and
			// 0.5 average 0.75, beating a root at 0.2 only when compared for highest, so the 0.2
			// root is chosen. NoMoreThemeException means every question is already shown.
			var theme = sourceNodes.Where(i => i.ChildNodes.Any(c => !c.IsInTest)).OrderBy(i =>
			{
				var inTestCount = i.ChildNodes.Sum(c => c.IsInTest ? 1 : 0);
				return inTestCount > 0 ? i.ChildNodes.Sum(c => c.IsInTest ? c.Result : 0M) / inTestCount : 0M;
			}).Take(1).FirstOrDefault();
			if (theme == null)
			{
				throw new NoMoreThemeException();
			}

			// Picks a random unshown question from the chosen root.
			var question = theme.ChildNodes.Where(n => !n.IsInTest).OrderBy(n => Guid.NewGuid()).FirstOrDefault();
			if (question == null)
			{
				throw new NoMoreQuestionException();
			}

			return question;
		}

		#endregion
	}
}
