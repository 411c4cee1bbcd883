/*
 * Serializable data holders for a recognition result: a status plus a list of hypotheses, each an
 * utterance with its confidence.
 */
using System;
using System.Collections.Generic;

namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    [Serializable]
    public class TRecognizeResult
    {
        public ERecognizeStatus status { get; set; }
        public List<THypothese> hypotheses { get; set; }
    }

    [Serializable]
    public class THypothese
    {
        public double confidence { get; set; }
        public String utterance { get; set; }
    }
}
