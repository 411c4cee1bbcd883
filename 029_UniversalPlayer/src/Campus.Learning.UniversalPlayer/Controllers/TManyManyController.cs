/*
 * Adds no behaviour of its own: TManyManyController reuses every preparation, answer-saving and
 * scoring step of TOneManyController, so both question kinds share one storage and grading path.
 */
using Campus.Learning.UniversalPlayer.Services;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer
{
    public class TManyManyController : TOneManyController
    {
        public TManyManyController(IMenuItem menuItem, TUniversalDataProvider dataProvider, NorlavexUniversal dsUniversal, NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
            
        }
    }
}
