/*
 * Supplies a question count and a testing time for a given personal lesson and training product.
 */
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common
{
    public interface ITestParamService
    {
        int GetQuestionsCount(IPersonalLesson lesson, ITrainingProduct product);
        int GetTestingTime(IPersonalLesson lesson, ITrainingProduct product);
    }
}
