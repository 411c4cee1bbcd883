using System;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Группа узлов (тема, раздел): ответа не принимает, в результат не входит.
    /// Данные - заголовки вложенных пунктов меню.
    /// </summary>
    public class TGroupController : TBaseQuestionController
    {
        public TGroupController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }

        public override void Prepare()
        {
        }

        public override object GetNodeData()
        {
            return _menuItem.Children.Select(i => i.Caption).ToArray();
        }

        public override void SetUserAnswer(object userAnswer)
        {
        }

        public override decimal GetMaxResult()
        {
            return 0;
        }

        public override decimal GetUserResult()
        {
            return 0;
        }

        public override decimal CheckQuestion(object userAnswer)
        {
            return 0;
        }
    }
}
