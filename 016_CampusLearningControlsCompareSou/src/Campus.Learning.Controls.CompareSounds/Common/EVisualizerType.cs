/*
 * Selects which visualizer TAbstractSoundVisualizer.GetVisualizer returns for a sound.
 */
namespace Campus.Learning.Controls.CompareSounds.Common
{
    public enum EVisualizerType
    {
        Simple,
        FFT,
        Intonation
    }
}
