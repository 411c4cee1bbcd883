/*
 * Works as the base training player, but questions come in storage order through
 * TMixerWithAttemptsNoMix, with three attempts each; the player passes itself to the mixer.
 */
using Campus.Learning.UniversalPlayer.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.CustomPlayers.TT;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.Learning.Common.Evaluators;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTALG2
{
    public class TTestTrainingALG2Player : TTestTrainingPlayer
    {
        public TTestTrainingALG2Player(Common.Data.IStudySession StudySession, IController Controller)
            : base(StudySession, Controller)
        { }

        protected override ITestMixer CreateMixer()
        {
            return new TMixerWithAttemptsNoMix(3, this);
        }
    }
}
