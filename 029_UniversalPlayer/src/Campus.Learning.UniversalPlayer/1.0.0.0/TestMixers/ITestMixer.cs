/*
 * Contract that mixes a test for a study session from two data sets and a question count,
 * returning nothing.
 */
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.TestMixers
{
    public interface ITestMixer
    {
        void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount);
    }
}
