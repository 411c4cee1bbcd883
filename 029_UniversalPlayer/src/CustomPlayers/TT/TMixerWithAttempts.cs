using System;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TT
{
    /// <summary>
    /// Склеивальщик теста-тренинга: случайные вопросы продукта, на каждый дается заданное число попыток
    /// </summary>
    public class TMixerWithAttempts : TBaseTestMixer
    {
        public TMixerWithAttempts(byte AttemptsRemaining)
        {
            if (AttemptsRemaining == 0)
                throw new ArgumentOutOfRangeException("AttemptsRemaining", "Количество попыток должно быть больше нуля.");
            DefaultAttemptsRemaining = AttemptsRemaining;
        }

        /// <summary>
        /// Количество попыток на вопрос
        /// </summary>
        public int AttemptsRemaining
        {
            get { return DefaultAttemptsRemaining; }
        }

        public override void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
        {
            if (dsStorage == null) throw new ArgumentNullException("dsStorage");
            // тест-тренинг всегда состоит из вопросов: без заданного количества берутся все
            base.MixTest(StudySession, dsStorage, dsUniversal, QuestionsCount > 0 ? QuestionsCount : GetQuestionNodes(dsStorage).Count);
        }
    }
}
