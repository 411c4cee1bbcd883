using System;
using System.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// Слайд: картинка слайда (таблица Slide продукта). Ответа не требует, в результат не входит;
    /// показанный слайд отмечается просмотренным.
    /// </summary>
    public class TSlideController : TBaseQuestionController
    {
        public TSlideController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// HTML слайда: картинка из папки продукта (адрес переписывается обработчиком HTML)
        /// </summary>
        public override object GetNodeData()
        {
            DataRow slide = _dsScormData.Tables["Slide"].Rows.Find(_menuItem.NodeID);
            if (slide == null || slide["SlideFileName"] == DBNull.Value)
                return "";
            return _htmlProcessor("<img src=\"" + (string)slide["SlideFileName"] + "\" class=\"slide\" alt=\"" + _menuItem.Caption + "\" />", 0, true);
        }

        /// <summary>
        /// Слайд просмотрен
        /// </summary>
        public override void SetUserAnswer(object userAnswer)
        {
            if (_menuItem.IsAnswered)
                return;
            _menuItem.IsAnswered = true;
            _dataProvider.Update(_dsUniversal.MenuNode);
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
