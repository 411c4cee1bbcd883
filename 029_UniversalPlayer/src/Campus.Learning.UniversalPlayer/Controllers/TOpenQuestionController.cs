using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Открытый вопрос (ввод слова): правильные ответы - варианты Answer узла, ответ учащегося - таблица OpenAnswer.
    /// Ответ верен, если совпадает с одним из вариантов без учета регистра, лишних пробелов и "ё".
    /// </summary>
    public class TOpenQuestionController : TBaseQuestionController
    {
        public TOpenQuestionController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }

        public override void Prepare()
        {
            _dataProvider.LoadData(_dsUniversal.OpenAnswer, "MenuNodeID = '" + _menuItem.MenuNodeID + "'");
        }

        private string[] GetRightAnswers()
        {
            return _dsScormData.Tables["Answer"].Select("NodeID='" + _menuItem.NodeID + "'")
                .OrderBy(a => a["Position"] == DBNull.Value ? 0 : (int)a["Position"])
                .Select(a => Unescape((string)a["AnswerText"]))
                .ToArray();
        }

        private NorlavexUniversal.OpenAnswerRow GetUserAnswerRow()
        {
            return _dsUniversal.OpenAnswer.FindByMenuNodeID(_menuItem.MenuNodeID);
        }

        public override object GetNodeData()
        {
            Prepare();
            var userAnswer = GetUserAnswerRow();
            return new TOpenQuestion()
            {
                RightAnswerChecked = GetIsRightAnswerChecked(),
                QuestionText = _htmlProcessor((string)_dsScormData.Tables["Question"].Rows.Find(_menuItem.NodeID)["QuestionText"]),
                RightAnswer = GetRightAnswers().FirstOrDefault(),
                UserAnswer = userAnswer == null || userAnswer.IsAnswerTextNull() ? "" : userAnswer.AnswerText,
                IsEnabled = _menuItem.IsEnabled
            };
        }

        public override void SetUserAnswer(object userAnswer)
        {
            CheckSetUserAnswerState();
            Prepare();
            string text = userAnswer as string ?? "";
            var row = GetUserAnswerRow();
            if (row == null)
            {
                row = _dsUniversal.OpenAnswer.NewOpenAnswerRow();
                row.MenuNodeID = _menuItem.MenuNodeID;
                row.AnswerText = text;
                _dsUniversal.OpenAnswer.AddOpenAnswerRow(row);
            }
            else
                row.AnswerText = text;
            if (!_menuItem.IsAnswered)
                _menuItem.IsAnswered = true;
            //Сохраняем в базу новый ответ для данной ноды
            _dataProvider.Update(_dsUniversal.OpenAnswer);
            //Сохраняем в базу состояние, отвечено или нет
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public override decimal GetUserResult()
        {
            Prepare();
            var row = GetUserAnswerRow();
            if (row == null || row.IsAnswerTextNull())
                return 0;
            return CheckQuestion(row.AnswerText);
        }

        public override decimal CheckQuestion(object userAnswer)
        {
            string text = Normalize(userAnswer as string);
            if (text == "")
                return 0;
            return GetRightAnswers().Any(a => Normalize(a) == text) ? 1 : 0;
        }

        /// <summary>
        /// Конвертер экранирует кавычки в ответах (\' и \")
        /// </summary>
        private static string Unescape(string text)
        {
            return text.Replace("\\'", "'").Replace("\\\"", "\"");
        }

        private static string Normalize(string text)
        {
            if (text == null)
                return "";
            return Regex.Replace(text.Trim(), @"\s+", " ").ToLowerInvariant().Replace('ё', 'е');
        }
    }
}
