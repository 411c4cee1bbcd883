/*
 * Declares a COM-visible dual interface that is initialized with a service URL and study session
 * ID, takes words one at a time, and reports readiness.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

namespace Campus.Learning.VoiceRecognition.Component
{
    [Guid("C888A95E-9786-403C-B38F-01A3E3FAA488")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IThesaurus
    {
        bool IsAllReady();
        void Initialize(string serviceURL, string StudySessionID);
        void AddWord(string Word);
    }
}
