/*
 * Names a word's states; UnRecorded is 0, so it is the enum's default value.
 */
namespace Campus.Learning.VoiceRecognition.Component
{
    public enum EWordState
    {
        UnRecorded=0,
        UnChecked,
        Wrong,
        Success
    }
}
