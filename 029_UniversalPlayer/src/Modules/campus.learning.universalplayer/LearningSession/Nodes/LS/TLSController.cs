/*
 * Controller for a question in which the user links terms into parent-child pairs. Prepare sets
 * the attempt count on first use, and GetNodeData loads the terms from the SCORM Answer rows and
 * the saved links from the MatchListAnswer table. SetUserAnswer rejects answers that form a cycle
 * and syncs the stored rows with the submitted pairs. GetUserResult and CheckQuestion score the
 * saved links against the AnswerLink rows, and GetMarkKindName turns that score into a mark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Nodes.LS
{
    public class TLSController: TBaseQuestionController
    {
        public TLSController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        { }

        public override void Prepare()
        {
            // The count is changed only when it is -1; the new value is written back through the
            // MenuNode table.
            if (_menuItem.AttemptsRemaining == -1)
            {
                _menuItem.AttemptsRemaining = 5;
                _dataProvider.Update(_dsUniversal.MenuNode);
            }
        }

        public override object GetNodeData()
        {
            // The shared table is emptied and its changes accepted before loading, so it holds
            // only rows for this menu node.
            _dsUniversal.MatchListAnswer.Clear();
            _dsUniversal.MatchListAnswer.AcceptChanges();
            _dataProvider.LoadData(_dsUniversal.MatchListAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'");

            return new LSNodeModel
            {
                Terms = (from i in _dsScormData.Tables["Answer"].Select("NodeID='" + _menuItem.NodeID + "'")
                                                        select new TermModel
                                                           {
                                                               ID = new Guid(i["AnswerID"].ToString()),
                                                               AnswerText = _htmlProcessor((string)i["AnswerText"], 170, false),
                                                               Position = (int)i["Position"]
                                                           }).ToList(),

                Links = _dsUniversal.MatchListAnswer.Where(i => i.MenuNodeID == _menuItem.MenuNodeID).Select(i => new LSAnswerPair { ParentID = i.AnswerID1, ChildID = i.AnswerID2 }).ToList(),
                IsEnabled = _menuItem.IsEnabled,
                Caption = _dsScormData.Node.FindByNodeID(_menuItem.NodeID.ToString()).Caption
            };
        }

        public override void SetUserAnswer(object userAnswer)
        {
            // Any other type, or null, is refused with ArgumentException.
            var answerPairs = userAnswer as List<LSAnswerPair>;
            if (answerPairs == null) throw new ArgumentException();

            // CheckLoop removes pairs from the list it gets, so it works on a copy and answerPairs
            // stays whole for saving.
            var trueAnswerPairs = new List<LSAnswerPair>(answerPairs);
            CheckLoop(trueAnswerPairs);

            _dsUniversal.MatchListAnswer.Clear();
            _dsUniversal.MatchListAnswer.AcceptChanges();
            _dataProvider.LoadData(_dsUniversal.MatchListAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'");


            //Данные, которые будут удалены
            var existsLinks = _dsUniversal.MatchListAnswer.Where(i => i.MenuNodeID == _menuItem.MenuNodeID).ToList();

            // Pairs already stored are kept and removed from the delete list; new pairs get a new
            // row with OrderNumber 0. The stored rows left in existsLinks are deleted after the
            // loop.
            answerPairs.ForEach(
                    i =>
                    {
                        var existsLink = existsLinks.FirstOrDefault(r => r.AnswerID1 == i.ParentID && r.AnswerID2 == i.ChildID);
                        if (existsLink != null)
                        {
                            existsLinks.Remove(existsLink);
                            return;
                        }

                        var newMA = _dsUniversal.MatchListAnswer.NewMatchListAnswerRow();

                        newMA.AnswerID1 = i.ParentID;
                        newMA.AnswerID2 = i.ChildID;
                        newMA.MenuNodeID = _menuItem.MenuNodeID;
                        newMA.MatchListAnswerID = Guid.NewGuid();
                        newMA.OrderNumber = 0;

                        _dsUniversal.MatchListAnswer.AddMatchListAnswerRow(newMA);
                    }
                );

            existsLinks.ForEach(i => i.Delete());

            // The additions and deletions reach storage in this single Update, and the UI is
            // refreshed only after it.
            _dataProvider.Update(_dsUniversal.MatchListAnswer);

            _player.UpdateUI();
        }

        /// <summary>
        /// Consumes the list tree by tree, starting from its first remaining pair. It throws when a
        /// walk reaches the root's own parent. For A→B and B→A, the walk from A→B adds B, then A,
        /// so A is now seen and an exception is thrown.
        /// </summary>
        private void CheckLoop(List<LSAnswerPair> trLinks)
        {
            var nodes = new List<Guid>();

            while (trLinks.Count > 0)
            {
                var rootParentID = trLinks[0].ParentID;
                var rootParentSeen = nodes.Contains(rootParentID);
                CheckReqursive(trLinks[0], trLinks, nodes);
                if (!rootParentSeen && nodes.Contains(rootParentID))
                    throw new Exception("Looooop detected.");
            }
        }

        /// <summary>
        /// Depth-first walk that records each child and removes its pair, so every pair is visited
        /// once. A child that was already recorded throws. This covers a cycle and also a term
        /// reached by two paths.
        /// </summary>
        private void CheckReqursive(LSAnswerPair trLink, List<LSAnswerPair> trLinks, List<Guid> nodes)
        {
            if (nodes.Contains(trLink.ChildID))
                throw new Exception("Looooop detected.");

            nodes.Add(trLink.ChildID);
            trLinks.Remove(trLink);

            var childrenElements = trLinks.Where(i => i.ParentID == trLink.ChildID).ToArray();

            foreach (var item in childrenElements)
            {
                CheckReqursive(item, trLinks, nodes);
            }
        }

        public override decimal GetUserResult()
        {
            // LoadData returns the number of rows loaded; with no saved links the score is 0 and
            // CheckQuestion is not run.
            if (_dataProvider.LoadData(_dsUniversal.MatchListAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'") == 0)
            {
                return 0;
            }
            else
            {
                return CheckQuestion(_dsUniversal.MatchListAnswer.Where(i => i.MenuNodeID == _menuItem.MenuNodeID).Select(i => new LSAnswerPair { ParentID = i.AnswerID1, ChildID = i.AnswerID2 }).ToList());
            }
        }

        public override decimal CheckQuestion(object userAnswer)
        {
            var trUsrLinks = userAnswer as List<LSAnswerPair>;

            // Correct links are the AnswerLink rows whose first answer belongs to this node.
            var answersIDs = _dsScormData.Tables["Answer"].Select("NodeID='" + _menuItem.NodeID + "'").Select(i => (Guid)i["AnswerID"]).ToList();

            var trSourceLinks = (from DataRow i in _dsScormData.Tables["AnswerLink"].Rows
                                 where answersIDs.Contains((Guid)i["FirstAnswerID"])
                                 select new LSAnswerPair { ParentID = (Guid)i["FirstAnswerID"], ChildID = (Guid)i["SecondAnswerID"] }).ToList();

            // Wrong links count against the score, and so do correct links the user left out. With
            // 3 correct links, 2 right and 1 wrong user link give 2 / (3 + 1) = 0.5.
            int iRight = 0, iWrong = 0;

            trUsrLinks.ForEach(i =>
            {
                if (trSourceLinks.Any(s => i.ChildID == s.ChildID && i.ParentID == s.ParentID))
                    iRight++;
                else
                    iWrong++;
            });

            // With no correct links and no wrong ones the score is 1, which also avoids dividing
            // by zero.
            if (trSourceLinks.Count + iWrong == 0) return 1;
            return Convert.ToDecimal(iRight) / Convert.ToDecimal(trSourceLinks.Count + iWrong);
        }

        public string GetMarkKindName(decimal result)
        {
            var eval = _player.Controller.Services.GetService<IMarkEvaluator>();

            // The score becomes an integer percentage, truncated: 0.5 gives 50, and 0.999 gives
            // 99.
            return eval.GetMarkKind(_player.StudySession, (int)(result * 100)).Name;
        }
    }

    /// <summary>
    /// Term shown to the user; this controller fills only ID, AnswerText and Position.
    /// </summary>
    public class TermModel
    {
        public Guid ID { get; set; }
        public string AnswerText { get; set; }
        public int Position { get; set; }
        public TermModel Parent { get; set; }
        public List<TermModel> Children = new List<TermModel>();

    }

    /// <summary>
    /// Model that GetNodeData returns: the node's terms, its saved links and its caption.
    /// </summary>
    public class LSNodeModel : TBaseQuestion
    {
        public List<TermModel> Terms { get; set; }
        public List<LSAnswerPair> Links { get; set; }
        public string Caption { get; set; }
    }
}
