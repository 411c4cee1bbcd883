/*
 * Handles a question whose answers are matched in pairs. Prepare stores a random pairing of the
 * node's answers in MatchListAnswer once, GetNodeData renders the pairs with the question text,
 * and SetUserAnswer overwrites the stored pairing with the user's arrangement. A stored row is
 * correct when its AnswerID1 equals its AnswerID2, and CheckQuestion returns 1 only when every row
 * is. GetUserResult scores the stored rows through the virtual CheckQuestion, so a subclass
 * override changes how results are scored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;
using System.ServiceModel;
using Campus.BaseEngine.Utils;
using Campus.Learning.UniversalPlayer.Bussines;

namespace Campus.Learning.UniversalPlayer.Nodes.QuestionMatchList
{
    public class TMatchListController : TBaseQuestionController
    {
        public TMatchListController(IMenuItem menuItem, TUniversalDataProvider dataProvider,
            Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal,
            NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor,player)
        {
        }
        /// <summary>
        /// Clearing first means only this node's rows decide whether pairs already exist, and new
        /// pairs are generated only when none are stored.
        /// </summary>
        public override void Prepare()
        {
            _dsUniversal.MatchListAnswer.Clear();
            bool hasInitData = _dataProvider.LoadData(_dsUniversal.MatchListAnswer,
                "MenuNodeID = '" + _menuItem.MenuNodeID + "'") > 0;
            if (!hasInitData)
            {
	                // Only answers whose NodeID is this question node are paired.
	                List<Guid> answers = _dsScormData.Tables["Answer"].AsEnumerable()
	                    .Where((n) => ((Guid)n["NodeID"]) == _menuItem.NodeID)
	                    .Select(n => (Guid)n["AnswerID"]).ToList();
	                List<Guid> rightAnswers = new List<Guid>(answers);
	                Guid iniData = Guid.NewGuid();
	                // Each generator is seeded with the sum of a fresh GUID's 16 bytes, a value
	                // from 0 to 4080. The left and right columns use separate generators.
	                Random rnd = new Random(iniData.ToByteArray().Sum(q => q));
	                Random rnd1 = new Random(Guid.NewGuid().ToByteArray().Sum(q => q));
	                int i = 0;
	                while (answers.Count > 0)
	                {
	                    // Drawing and removing one index from each list pairs every answer exactly
	                    // once on each side in random order, and OrderNumber records the display
	                    // position.
	                    int nextElement = rnd.Next(answers.Count);
	                    int nextElement1 = rnd1.Next(answers.Count);
	                    NorlavexUniversal.MatchListAnswerRow newRow = _dsUniversal.MatchListAnswer.NewMatchListAnswerRow();
	                    newRow.MatchListAnswerID = Guid.NewGuid();
	                    newRow.AnswerID1 = answers[nextElement];
	                    newRow.AnswerID2 = rightAnswers[nextElement1];
	                    newRow.MenuNodeID = _menuItem.MenuNodeID;
	                    newRow.OrderNumber = i;
	                    _dsUniversal.MatchListAnswer.Rows.Add(newRow);
	                    answers.RemoveAt(nextElement);
	                    rightAnswers.RemoveAt(nextElement1);
	                    i++;
	                }
	                _dataProvider.Update(_dsUniversal.MatchListAnswer);
            }
        }
        /// <summary>
        /// The question text is rendered at width 0 and the answer texts at 350. Pairs are returned
        /// in OrderNumber order, the same order that SetUserAnswer writes in.
        /// </summary>
        public override object GetNodeData()
        {
            int width = 350;
            var node = new TMatchListQuestion()
            {
                NodeID = _menuItem.NodeID,
                QuestionText = _htmlProcessor(
                (string)_dsScormData.Tables["Question"].Rows.Find(_menuItem.NodeID)["QuestionText"],
                0, false),
                RightAnswerChecked = GetIsRightAnswerChecked(),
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
                IsEnabled = _menuItem.IsEnabled
            };
            return node;
        }
        /// <summary>
        /// Reloads this node's rows, sorts them by OrderNumber and writes the user's i-th pair into
        /// the i-th row, so the stored pairing becomes the user's arrangement.
        /// </summary>
        public override void SetUserAnswer(object userAnswer)
        {
            var uA = userAnswer as TMatchListUserAnswer;
            if (uA == null)
            {
                throw new ArgumentNullException("userAnswer");
            }
	            _dsUniversal.MatchListAnswer.Clear();
	            _dataProvider.LoadData(_dsUniversal.MatchListAnswer,
	                "MenuNodeID = '" + _menuItem.MenuNodeID + "'");
	            NorlavexUniversal.MatchListAnswerRow[] orowsUniversal = _dsUniversal.MatchListAnswer
	                .Where(n => n.MenuNodeID == _menuItem.MenuNodeID).OrderBy(n=>n.OrderNumber).ToArray();
	            // Rejects a submission whose arrays differ in length from the stored rows.
	            if (orowsUniversal.Length != uA.Answer1.Length
	                || orowsUniversal.Length != uA.Answer2.Length)
	            {
	                throw new TracedException("Неверный формат данных.");
	            }
	            // Each submitted column must hold exactly the stored IDs, so the user can reorder
	            // answers but cannot add, drop or duplicate any.
	            if (!IsPermutation(orowsUniversal.Select(n => n.AnswerID1), uA.Answer1)
	                || !IsPermutation(orowsUniversal.Select(n => n.AnswerID2), uA.Answer2))
	            {
	                throw new TracedException("Неверный формат данных.");
	            }
	            for (int i = 0; i < orowsUniversal.Length; i++)
	            {
	                orowsUniversal[i].AnswerID1 = uA.Answer1[i];
	                orowsUniversal[i].AnswerID2 = uA.Answer2[i];
	            }
	            _dataProvider.Update(_dsUniversal.MatchListAnswer);
			    // The node is marked answered on the first submission, and saving MenuNode
			    // persists that flag.
			    if (!_menuItem.IsAnswered)
        	    {
				     _menuItem.IsAnswered = true;
				}
	            _dataProvider.Update(_dsUniversal.MenuNode);
        }
        /// <summary>
        /// Returns 0 when no rows are stored for the node; otherwise it scores whatever the table
        /// holds for it.
        /// </summary>
        public override decimal GetUserResult()
        {
            if (_dataProvider.LoadData(_dsUniversal.MatchListAnswer,
                "MenuNodeID = '" + _menuItem.MenuNodeID + "'") == 0)
            {
                return 0;
            }

            return this.GetUserResultInner(_dsUniversal);
        }

        /// <summary>
        /// Both arrays come from the same row sequence, so position i in each refers to the same
        /// stored row even though the rows are not sorted.
        /// </summary>
        private decimal GetUserResultInner(Campus.Learning.UniversalPlayer.Data.NorlavexUniversal innerDS)
        {
            var rows = innerDS.MatchListAnswer.Where(
                (a) => a.MenuNodeID == _menuItem.MenuNodeID);
            
            return CheckQuestion(new TMatchListUserAnswer()
            {
                Answer1 = rows.Select(i => i.AnswerID1).ToArray(),
                Answer2 = rows.Select(i => i.AnswerID2).ToArray()
            });
        }

        /// <summary>
        /// All-or-nothing scoring: 1 only when every position has equal IDs. For example, [a,b]
        /// against [a,b] gives 1, while [a,b] against [b,a] gives 0.
        /// </summary>
        public override decimal CheckQuestion(object userAnswer)
        {
            var uA = userAnswer as TMatchListUserAnswer;
            if (uA == null)
            {
                throw new ArgumentNullException("userAnswer");
            }
            return uA.Answer1.SequenceEqual(uA.Answer2) ? 1 : 0;
        }

        /// <summary>
        /// Compares sorted copies, so order is ignored but counts matter. For example, [x,y,y]
        /// against [y,x,y] is true, while [x,y] against [x,x] is false.
        /// </summary>
        private static bool IsPermutation(IEnumerable<Guid> expected, IEnumerable<Guid> actual)
        {
            return expected.OrderBy(g => g).SequenceEqual(actual.OrderBy(g => g));
        }
    }
}
