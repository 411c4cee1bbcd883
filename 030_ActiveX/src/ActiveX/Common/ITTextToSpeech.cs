/*
 * Declares a COM-visible dual interface with two text-playing calls, a stop call, and an onError
 * event that passes subscribers a message string.
 */
using System.Runtime.InteropServices;
using System;
using NAudio.Wave;

namespace Campus.Learning.VoiceRecognition.Component
{
    public delegate void onError(string Message);
    [Guid("40130147-A770-43F0-8B2D-6EF5DC15A063")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITTextToSpeech
    {
        void Play(string Text);
        void PlayAsync(string Text);
        void Stop();

        event onError OnError;
    }
}
