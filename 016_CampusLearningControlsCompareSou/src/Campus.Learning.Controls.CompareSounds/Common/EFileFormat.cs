/*
 * Audio formats that ucPlayer.InitSound accepts: MP3 is decoded first, WAVPCM is read directly.
 */
namespace Campus.Learning.Controls.CompareSounds.Common
{
    /// <summary>
    /// Форматы
    /// </summary>
    public enum EFileFormat
    {
        MP3,
        WAVPCM
    }
}
