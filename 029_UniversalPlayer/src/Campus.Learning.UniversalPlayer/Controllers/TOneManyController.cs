/*
 * Runs the server side of a choice question: it fixes a random answer order per menu node,
 * supplies display data, records the user's checks and scores them. Prepare copies the node's
 * answers from the SCORM Answer table into ManyManyAnswer rows once, and SetUserAnswer calls it
 * first so those rows exist before flags are written. GetNodeData, SetUserAnswer and CheckQuestion
 * join ManyManyAnswer rows back to Answer rows by AnswerID through Rows.Find. GetUserResult
 * reloads the stored flags and hands them to CheckQuestion, which returns 1 or 0.
 */
using System;
using System.Linq;
using Campus.Learning.UniversalPlayer.Services;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Catalog.Converter.Scorm.Data;
using System.Data;

namespace Campus.Learning.UniversalPlayer
{
    public class TOneManyController: TBaseQuestionController
    {
        public TOneManyController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
            
        }

        public override void Prepare()
        {
            // Rows already stored for this menu node mean the order was fixed on an earlier visit,
            // so it is kept instead of being reshuffled.
            if(_dataProvider.LoadData(_dsUniversal.ManyManyAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'")>0) return;
            // определяем замешан уже вопрос или нет
            // Если нет перемешиваем
            try
            {
                var nodes = _dsScormData.Tables["Answer"].AsEnumerable().Where(a => (Guid)a["NodeID"] == _menuItem.NodeID).ToList();
                var rndGen = new Random();
                var i = 0;
                // Each pass picks a random remaining answer and removes it, giving a uniform
                // permutation; with answers A, B, C and Next(3) returning 1, B gets OrderNumber 0,
                // then Next(2) chooses between A and C for OrderNumber 1.
                while (nodes.Count > 0)
                {
                    var position = rndGen.Next(nodes.Count);
                    var node = nodes[position];
                    var myNode = _dsUniversal.ManyManyAnswer.NewManyManyAnswerRow();
                    myNode.ManyManyAnswerID = Guid.NewGuid();
                    myNode.AnswerID = (Guid)node["AnswerID"];
                    myNode.OrderNumber = i;
                    myNode.MenuNodeID = _menuItem.MenuNodeID;
                    myNode.IsUserAnswer = false;
                    _dsUniversal.ManyManyAnswer.Rows.Add(myNode);
                    nodes.RemoveAt(position);
                    ++i;
                }
                // Only the finished set is saved; any failure while building or saving it is
                // wrapped in a TracedException that keeps the inner error.
                _dataProvider.Update(_dsUniversal.ManyManyAnswer);
            }
            catch (Exception e)
            {
                throw new BaseEngine.Utils.TracedException("При замешивании вопроса один из многих произошла ошибка.", e);
            }
        }
        public override object GetNodeData()
        {
            
            return new TManyManyQuestion()
                {
                    RightAnswerChecked = GetIsRightAnswerChecked(),
                    QuestionText = _htmlProcessor((string)_dsScormData.Tables["Question"].Rows.Find(_menuItem.NodeID)["QuestionText"]),
                    Answers = _dsUniversal.ManyManyAnswer.Where(a => a.MenuNodeID == _menuItem.MenuNodeID)
                        .Select(a =>
                        {
                            DataRow answer = _dsScormData.Tables["Answer"].Rows.Find(a.AnswerID);
                            return new TAnswer()
                            {
                                AnswerText = _htmlProcessor ((string) answer["AnswerText"], 990),
                                OrderNumber = a.OrderNumber,
                                AnswerID = a.AnswerID,
                                IsUserAnswer = a.IsUserAnswer,
                                IsRight = (bool)answer["IsRight"],
                                AttemptsRemaining = _menuItem.AttemptsRemaining
                            };
                        })
                     .ToArray(),
                    IsEnabled = _menuItem.IsEnabled
                };
        }

        public override void SetUserAnswer(object userAnswer)
        {
            CheckSetUserAnswerState();
            Prepare();
            // Items are keyed by AnswerID, so a submission naming the same answer twice makes
            // ToDictionary throw.
            var UserAnswers = (userAnswer as TManyManyUserAnswer).Items.ToDictionary(n => n.AnswerID, n => n.IsChecked );
            var answersList = _dsUniversal.ManyManyAnswer
                    .Where(a => a.MenuNodeID == _menuItem.MenuNodeID)
                    .ToList();
            answersList.ForEach(a =>
                {
                    // Answers missing from the submission count as unchecked; a radio list sends
                    // only its selected item, so this clears the previous choice.
                    if (!UserAnswers.ContainsKey(a.AnswerID))
                    {
                        a.IsUserAnswer = false;
                        return;
                    }
                    if(a.IsUserAnswer != UserAnswers[a.AnswerID])
                    {
                        a.IsUserAnswer = UserAnswers[a.AnswerID];
                    }

                }
                );
            // The answered flag lives on the menu node, so MenuNode is saved after the answer
            // rows.
            if (!_menuItem.IsAnswered)
            {
                _menuItem.IsAnswered = true;
            }
            //Сохраняем в базу новый ответ для данной ноды
            _dataProvider.Update(_dsUniversal.ManyManyAnswer);
            //Сохраняем в базу состояние, отвечено или нет
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public override decimal GetUserResult()
        {
            // Reloads the stored flags so scoring does not rely on what is in memory; no rows
            // means the question was never prepared, and it scores 0.
            if (_dataProvider.LoadData(_dsUniversal.ManyManyAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'") == 0) return 0;
            var userAnswer = new TManyManyUserAnswer()
                                 {
                                     Items = _dsUniversal.ManyManyAnswer.Where(a => a.MenuNodeID == _menuItem.MenuNodeID)
                                         .Select(i => new TManyManyUserAnswerItem(){ 
                                             AnswerID = i.AnswerID,
                                             IsChecked = i.IsUserAnswer
                                         })
                                         .ToArray()
                                 };
          return CheckQuestion(userAnswer);
        }

        public override decimal CheckQuestion(object userAnswer)
        {
            // Scoring is all or nothing: the sorted IDs of checked items must equal the sorted IDs
            // of answers marked IsRight. With right answers {A, C}, checking C and A gives 1,
            // while checking only A, or A, B and C, gives 0.
            var checkedAnswer = (userAnswer as TManyManyUserAnswer).Items
                .Where(i => i.IsChecked)
                .OrderBy(i => i.AnswerID)
                .Select(i => i.AnswerID)
                .ToArray();
            // Right answers come from this node's ManyManyAnswer rows, so those rows must already
            // be loaded, as GetUserResult ensures.
            var checkRes = _dsUniversal.ManyManyAnswer
                .Where(a => a.MenuNodeID == _menuItem.MenuNodeID && (bool)_dsScormData.Tables["Answer"].Rows.Find(a.AnswerID)["IsRight"])
                .OrderBy(a => a.AnswerID)
                .Select(a => a.AnswerID)
                .SequenceEqual(checkedAnswer) ? 1 : 0;
            return (decimal) checkRes;
        }
    }
}
