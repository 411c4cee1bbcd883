using System;
using System.Data;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Nodes.QuestionBlank
{
    /// <summary>
    /// Бланк: образец заполнения и текст бланка (таблица Blank продукта), в бланк выбираются правильные варианты
    /// (Answer узла). Выбор хранится и проверяется, как у вопроса с выбором нескольких ответов.
    /// </summary>
    public class TBlankController : TManyManyController
    {
        public TBlankController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }

        public override object GetNodeData()
        {
            var question = (TManyManyQuestion)base.GetNodeData();
            DataRow blank = _dsScormData.Tables["Blank"].Rows.Find(_menuItem.NodeID);
            return new TBlankQuestion()
            {
                RightAnswerChecked = question.RightAnswerChecked,
                QuestionText = question.QuestionText,
                IsEnabled = question.IsEnabled,
                Answers = question.Answers,
                SampleText = blank == null || blank["SampleText"] == DBNull.Value ? "" : _htmlProcessor((string)blank["SampleText"]),
                BlockText = blank == null || blank["BlockText"] == DBNull.Value ? "" : _htmlProcessor((string)blank["BlockText"]),
                AttemptCount = _menuItem.AttemptsRemaining
            };
        }
    }
}
