/*
 * Runs a glossary matching exercise on top of the match-list controller. Prepare fills the
 * MatchListAnswer table with randomly paired answer IDs, GetNodeData turns the current node's
 * pairs into a TGlossarQuestion, and NextQuestion moves the learner on. In training mode, when the
 * parent node's OrderNumber is 0, each page draws up to PageSize answers that no sibling node has
 * matched correctly yet, and pages are added one at a time as earlier ones are passed. In control
 * mode, all answers are split into pages up front, one menu node per page. Scoring counts
 * correctly matched rows instead of giving all-or-nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.CustomPlayers.GT;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Nodes.QuestionMatchList;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
    public class GlossarController : TMatchListController
    {
        /// <summary>
        /// Maximum number of answer pairs on one page, used by both init modes and also sent to the
        /// client in GetNodeData.
        /// </summary>
        public int PageSize = 10;
        /// <summary>
        /// NextQuestion calls RefreshMenu and UpdateUI through this property, so it needs the
        /// player to be a GlossarTrainingPlayer.
        /// </summary>
        private GlossarTrainingPlayer Player
        {
            get
            {
                return this._player as GlossarTrainingPlayer;
            }
        }
        public GlossarController(IMenuItem menuItem, TUniversalDataProvider dataProvider,
            Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal,
            NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor,player)
        {
        }
        /// <summary>
        /// Pairs are generated only when none are stored for this node yet, so revisiting a page
        /// keeps its layout and the user's saved arrangement. Unlike the base Prepare, the table is
        /// not cleared before loading.
        /// </summary>
        public override void Prepare()
        {
            bool hasInitData = _dataProvider.LoadData(_dsUniversal.MatchListAnswer,
                "MenuNodeID = '" + _menuItem.MenuNodeID + "'") > 0;
            if (!hasInitData)
            {
                if (IsTraining)
                {
                    this.InitTrainingMode();
                }
                else
                {
                    this.InitControlmode();
                }
            }
        }

        /// <summary>
        /// Splits every row of the Answer table into randomly chosen pages of at most PageSize. The
        /// first page goes to the current menu item, and each further page gets a new sibling
        /// MenuNode with OrderNumber 1, 2 and so on and one attempt. For example, 23 answers with
        /// PageSize 10 give pages of 10, 10 and 3: the current node plus two new nodes. Both tables
        /// are saved in one Update at the end.
        /// </summary>
        private void InitControlmode()
        {
            List<Guid> answers = _dsScormData.Tables["Answer"].Select().Select(i => (Guid)i["AnswerID"]).ToList();
            Random rnd = new Random();
            int orderNum = 0;
            while (answers.Count > 0)
            {
                int curPageSize = PageSize;
                curPageSize = Math.Min(curPageSize, answers.Count);
                List<Guid> curAnsPart = new List<Guid>(curPageSize);
                for (int i = 0; i < curPageSize; i++)
                {
                    // Drawing a random index and removing it takes each answer at most once, so no
                    // two pages share an answer.
                    int r = rnd.Next(answers.Count);
                    Guid g = answers[r];
                    answers.RemoveAt(r);
                    curAnsPart.Add(g);
                    if (answers.Count == 0)
                    {
                        break;
                    }
                }
                // Page 0 reuses the current menu item as its node instead of creating a new row.
                NorlavexUniversal.MenuNodeRow newMenuNode = _menuItem as NorlavexUniversal.MenuNodeRow;
                if (orderNum != 0)
                {
                    newMenuNode = _dsUniversal.MenuNode.NewMenuNodeRow();
                    newMenuNode.ParentID = _menuItem.ParentItem.MenuNodeID;
                    newMenuNode.IsEnabled = true;
                    newMenuNode.OrderNumber = orderNum;
                    newMenuNode.MenuNodeID = Guid.NewGuid();
                    newMenuNode.NodeType = "gt";
                    newMenuNode.AttemptsRemaining = 1;
                    newMenuNode.NodeID = _menuItem.NodeID;
                    newMenuNode.StudySessionID = _menuItem.StudySessionID;
                    _dsUniversal.MenuNode.AddMenuNodeRow(newMenuNode);
                }
                // The right column starts as a copy of the same answers, so each answer appears
                // exactly once on each side of the page.
                List<Guid> rightAnswers = new List<Guid>(curAnsPart);
                for (int i = 0; i < curPageSize; i++)
                {
                    // Left and right entries are drawn independently and then removed, which gives
                    // a random pairing. A row counts as correct once the user's arrangement makes
                    // AnswerID1 equal AnswerID2.
                    int leftPos = rnd.Next(curAnsPart.Count);
                    int rightPos = rnd.Next(curAnsPart.Count);
                    NorlavexUniversal.MatchListAnswerRow newMatchListRow = _dsUniversal.MatchListAnswer.NewMatchListAnswerRow();
                    newMatchListRow.AnswerID1 = curAnsPart[leftPos];
                    newMatchListRow.AnswerID2 = rightAnswers[rightPos];
                    newMatchListRow.OrderNumber = i;
                    newMatchListRow.MenuNodeID = newMenuNode.MenuNodeID;
                    newMatchListRow.MatchListAnswerID = Guid.NewGuid();
                    _dsUniversal.MatchListAnswer.AddMatchListAnswerRow(newMatchListRow);
                    curAnsPart.RemoveAt(leftPos);
                    rightAnswers.RemoveAt(rightPos);
                }
                orderNum++;
            }
            _dataProvider.Update(_dsUniversal.MenuNode, _dsUniversal.MatchListAnswer);
        }

        /// <summary>
        /// Training or control mode is chosen by the parent node's position: the parent with
        /// OrderNumber 0 is training, and any other is control.
        /// </summary>
        protected bool IsTraining
        {
            get
            {
                return this._menuItem.ParentItem.OrderNumber == 0;
            }
        }
        /// <summary>
        /// Builds a single page for the current node only, drawing up to PageSize answers from
        /// GetAnswerPool so that answers already matched correctly on earlier training pages are
        /// left out. Only MatchListAnswer is saved, since no menu nodes are created here.
        /// </summary>
        private void InitTrainingMode()
        {
            List<DataRow> items = this.GetAnswerPool();
            Random rnd = new Random();
            int curPageSize = PageSize;
            List<Guid> curAnsPart = new List<Guid>();
            // With a pool of 4 answers and PageSize 10, the break ends the loop after 4 draws when
            // items runs out.
            for (int i = 0; i < curPageSize; i++)
            {
                int r = rnd.Next(items.Count);
                Guid g = (Guid)items[r]["AnswerID"];
                items.RemoveAt(r);
                curAnsPart.Add(g);
                if (items.Count == 0)
                {
                    break;
                }
            }
            // если текущего пула не хватило
            curPageSize = Math.Min(curAnsPart.Count, curPageSize);
            List<Guid> rightAnswers = new List<Guid>(curAnsPart);
            for (int i = 0; i < curPageSize; i++)
            {
                int leftPos = rnd.Next(curAnsPart.Count);
                int rightPos = rnd.Next(curAnsPart.Count);
                NorlavexUniversal.MatchListAnswerRow newMatchListRow =
                    _dsUniversal.MatchListAnswer.NewMatchListAnswerRow();
                newMatchListRow.AnswerID1 = curAnsPart[leftPos];
                newMatchListRow.AnswerID2 = rightAnswers[rightPos];
                newMatchListRow.OrderNumber = i;
                newMatchListRow.MenuNodeID = this._menuItem.MenuNodeID;
                newMatchListRow.MatchListAnswerID = Guid.NewGuid();
                _dsUniversal.MatchListAnswer.AddMatchListAnswerRow(newMatchListRow);
                curAnsPart.RemoveAt(leftPos);
                rightAnswers.RemoveAt(rightPos);
            }
            _dataProvider.Update(_dsUniversal.MatchListAnswer);
        }
        /// <summary>
        /// Reloads MatchListAnswer with the rows of every node under the same parent, the current
        /// node included. Rows where AnswerID1 equals AnswerID2 are treated as answers already
        /// matched correctly, and the Answer rows not among them are returned. Because of the
        /// Clear, the table afterwards holds all those sibling rows and not just the current
        /// node's.
        /// </summary>
        private List<DataRow> GetAnswerPool()
        {
            _dsUniversal.MatchListAnswer.Clear();
            _dataProvider.LoadData(_dsUniversal.MatchListAnswer,
                "MenuNodeID in(select MenuNodeID from MenuNode where ParentID='" +
                this._menuItem.ParentItem.MenuNodeID + "')");

            var rightAnswers = _dsUniversal
                .MatchListAnswer.Select("AnswerID1=AnswerID2").Select(i => (Guid)i["AnswerID1"]).ToList();
            var lst = _dsScormData.Tables["Answer"].Select().Where
                (i => !rightAnswers.Contains((Guid)i["AnswerID"])).ToList();
            return lst;
        }
        /// <summary>
        /// Builds the client model from this node's stored pairs sorted by OrderNumber. AnswerText1
        /// comes from the left answer's row and AnswerText2 from the right answer's row, each
        /// looked up by the Answer table's primary key and rendered at width 350. QuestionText
        /// stays empty.
        /// </summary>
        public override object GetNodeData()
        {
            int width = 350;
            var node = new TGlossarQuestion()
            {
                IsTraining = this.IsTraining,
                PageSize = this.PageSize,
                IsEnabled = this._menuItem.IsEnabled,
                NodeID = this._menuItem.NodeID,
                QuestionText = "",
                RightAnswerChecked = this.GetIsRightAnswerChecked(),
                Answers = _dsUniversal.MatchListAnswer.Where(a => a.MenuNodeID == _menuItem.MenuNodeID)
                .OrderBy(a => a.OrderNumber).Select(
                a => new TMatchListAnswerPair()
                {
                    AnswerID1 = a.AnswerID1,
                    AnswerID2 = a.AnswerID2,
                    AnswerText1 = _htmlProcessor(
                        (string)_dsScormData.Tables["Answer"].Rows.Find(a.AnswerID1)["AnswerText1"],
                        width, false),
                    AnswerText2 = _htmlProcessor(
                        (string)_dsScormData.Tables["Answer"].Rows.Find(a.AnswerID2)["AnswerText2"],
                        width, false),
                }).ToArray(),
            };
            return node;
        }
        /// <summary>
        /// Stays on the current page while attempts remain and not every pair is correct.
        /// Otherwise, if unmatched answers remain, it appends a new active node right after this
        /// one with three attempts. If none remain, it disables the whole parent group and
        /// activates the first child of the next parent node. The GetAnswerPool call also reloads
        /// MatchListAnswer with all sibling rows.
        /// </summary>
        public void NextQuestion()
        {
            // если есть попытки
            if (this._menuItem.AttemptsRemaining >= 1
                //и есть ошибки на тренировке
                && this.GetUserResult() != this.GetMaxResult())
            {
                return;
            }
            if (this.GetAnswerPool().Count > 0)
            {
                var newNode = this._dsUniversal.MenuNode.NewMenuNodeRow();
                newNode.IsEnabled = true;

                newNode.ParentID = this._menuItem.ParentItem.MenuNodeID;
                newNode.MenuNodeID = Guid.NewGuid();
                newNode.NodeType = "gt";
                newNode.OrderNumber = _menuItem.OrderNumber + 1;
                newNode.IsActiveNode = true;
                newNode.StudySessionID = this._menuItem.StudySessionID;
                newNode.NodeID = this._menuItem.NodeID;
                newNode.AttemptsRemaining = 3;
                _menuItem.IsActiveNode = false;
                this._dsUniversal.MenuNode.AddMenuNodeRow(newNode);
                this._dataProvider.Update(_dsUniversal.MenuNode);
                Player.RefreshMenu();
                Player.UpdateUI();
            }
            else
            {
                _menuItem.ParentItem.IsEnabled = false;
                _menuItem.IsActiveNode = false;
                // Requires the parent to have a next sibling with at least one child.
                _menuItem.ParentItem.NextSibling.Children[0].IsActiveNode = true;
                this._dataProvider.Update(_dsUniversal.MenuNode);
                Player.UpdateUI();
                Player.RefreshMenu();
            }
        }
        /// <summary>
        /// Persists the MenuNode table after the base class changes the attempt count.
        /// </summary>
        public void DecAttemptNumber()
        {
            this.DecAttempt();
            this._dataProvider.Update(_dsUniversal.MenuNode);
        }
        /// <summary>
        /// Scores partially, one point per position where the left and right IDs are the same. For
        /// example, Answer1 [a,b,c] and Answer2 [a,c,b] give 1. Answer2 must be at least as long as
        /// Answer1. The base GetUserResult calls this override, so NextQuestion compares this count
        /// with GetMaxResult.
        /// </summary>
        public override decimal CheckQuestion(object userAnswer)
        {
            var uA = userAnswer as TMatchListUserAnswer;
            if (uA == null)
            {
                throw new ArgumentNullException("userAnswer");
            }
            int res = 0;
            for (int i = 0; i < uA.Answer1.Length; i++)
            {
                if (uA.Answer1[i] == uA.Answer2[i])
                {
                    res++;
                }
            }
            return res;
        }
        /// <summary>
        /// Number of stored pairs for this node, which is the score when every pair is matched.
        /// </summary>
        public override decimal GetMaxResult()
        {
            return _dsUniversal.MatchListAnswer.Select("MenuNodeID = '" + _menuItem.MenuNodeID + "'").Length;
        }
    }
}
