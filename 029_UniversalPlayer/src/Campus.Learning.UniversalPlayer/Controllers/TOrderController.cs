using System;
using System.Data;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Вопрос на упорядочивание: варианты (Answer узла, правильное место - Position) показываются перемешанными
    /// (OrderAnswer.OrderNumber), учащийся расставляет их по местам (OrderAnswer.UserOrderNumber).
    /// Ответ учащегося - TOrderUserAnswer: для каждого места по порядку - показанный номер (OrderNumber) варианта.
    /// </summary>
    public class TOrderController : TBaseQuestionController
    {
        public TOrderController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }

        public override void Prepare()
        {
            if (_dataProvider.LoadData(_dsUniversal.OrderAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'") > 0) return;
            // варианты еще не перемешаны для этого пункта меню
            try
            {
                var rndGen = new Random();
                var answers = _dsScormData.Tables["Answer"].Select("NodeID='" + _menuItem.NodeID + "'").OrderBy(a => rndGen.Next()).ToList();
                int i = 0;
                foreach (var answer in answers)
                {
                    var row = _dsUniversal.OrderAnswer.NewOrderAnswerRow();
                    row.OrderAnswerID = Guid.NewGuid();
                    row.MenuNodeID = _menuItem.MenuNodeID;
                    row.AnswerID = (Guid)answer["AnswerID"];
                    row.OrderNumber = i++;
                    row.UserOrderNumber = -1;
                    _dsUniversal.OrderAnswer.AddOrderAnswerRow(row);
                }
                _dataProvider.Update(_dsUniversal.OrderAnswer);
            }
            catch (Exception e)
            {
                throw new BaseEngine.Utils.TracedException("При замешивании вопроса на упорядочивание произошла ошибка.", e);
            }
        }

        private NorlavexUniversal.OrderAnswerRow[] GetRows()
        {
            return _dsUniversal.OrderAnswer.Where(a => a.MenuNodeID == _menuItem.MenuNodeID).OrderBy(a => a.OrderNumber).ToArray();
        }

        private int GetRightPosition(Guid answerID)
        {
            DataRow answer = _dsScormData.Tables["Answer"].Rows.Find(answerID);
            return answer == null || answer["Position"] == DBNull.Value ? -1 : (int)answer["Position"];
        }

        public override object GetNodeData()
        {
            Prepare();
            return new TOrderQuestion()
            {
                RightAnswerChecked = GetIsRightAnswerChecked(),
                QuestionText = _htmlProcessor((string)_dsScormData.Tables["Question"].Rows.Find(_menuItem.NodeID)["QuestionText"]),
                Answers = GetRows().Select(a => new TOrderAnswer()
                {
                    AnswerID = a.AnswerID,
                    AnswerText = _htmlProcessor((string)_dsScormData.Tables["Answer"].Rows.Find(a.AnswerID)["AnswerText"], 990),
                    OrderNumber = a.OrderNumber,
                    UserOrderNumber = a.UserOrderNumber
                }).ToArray(),
                IsEnabled = _menuItem.IsEnabled
            };
        }

        private static TOrderUserAnswer ToUserAnswer(object userAnswer)
        {
            if (userAnswer is string)
                return new TOrderUserAnswer((string)userAnswer);
            var result = userAnswer as TOrderUserAnswer;
            if (result == null || result.Answer == null)
                throw new ArgumentException("Ответ на вопрос на упорядочивание не задан.", "userAnswer");
            return result;
        }

        public override void SetUserAnswer(object userAnswer)
        {
            CheckSetUserAnswerState();
            Prepare();
            var answer = ToUserAnswer(userAnswer);
            var rows = GetRows();
            foreach (var row in rows)
                row.UserOrderNumber = Array.IndexOf(answer.Answer, row.OrderNumber);
            if (!_menuItem.IsAnswered)
                _menuItem.IsAnswered = true;
            //Сохраняем в базу новый ответ для данной ноды
            _dataProvider.Update(_dsUniversal.OrderAnswer);
            //Сохраняем в базу состояние, отвечено или нет
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public override decimal GetUserResult()
        {
            Prepare();
            var rows = GetRows();
            if (rows.Length == 0 || rows.Any(a => a.UserOrderNumber < 0))
                return 0;
            return CheckQuestion(new TOrderUserAnswer()
            {
                Answer = rows.OrderBy(a => a.UserOrderNumber).Select(a => a.OrderNumber).ToArray()
            });
        }

        public override decimal CheckQuestion(object userAnswer)
        {
            var answer = ToUserAnswer(userAnswer);
            var rows = GetRows();
            if (rows.Length == 0 || answer.Answer.Length != rows.Length)
                return 0;
            // на каждом месте должен стоять вариант с этим правильным местом
            var rightOrder = rows.Select(r => new { r.OrderNumber, Position = GetRightPosition(r.AnswerID) })
                .OrderBy(r => r.Position)
                .Select(r => r.OrderNumber)
                .ToArray();
            return rightOrder.SequenceEqual(answer.Answer) ? 1 : 0;
        }
    }
}
