using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Campus.Learning.VoiceRecognition.Component;
using NAudio.Wave;

namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    /// <summary>
    /// Фрагмент (предложение) устного ответа: звук в формате WAV и распознанный текст.
    /// Распознается сам, в пуле потоков: Filled -> Recognizing -> Recognized / NonRecognized / RecognizeError.
    /// Список фрагментов сохраняется сериализацией (ucSplitSound.FileName); распознаватель после чтения задается заново.
    /// </summary>
    [Serializable]
    public class Sentence : INotifyPropertyChanged
    {
        private ESentenceState state = ESentenceState.Empty;

        [NonSerialized]
        private ISentenceRecognizer _recognizer;

        [NonSerialized]
        private TimeSpan duration;

        public Sentence(ISentenceRecognizer recognizer, byte[] wav)
        {
            if (wav == null)
                throw new ArgumentNullException("wav");
            _recognizer = recognizer;
            WavData = wav;
            InitislizeReader();
        }

        /// <summary>
        /// Распознаватель речи (не сохраняется вместе с фрагментом).
        /// </summary>
        public ISentenceRecognizer recognizer
        {
            get { return _recognizer; }
            set { _recognizer = value; }
        }

        /// <summary>
        /// Звук фрагмента (WAV с заголовком).
        /// </summary>
        public byte[] WavData { get; private set; }

        /// <summary>
        /// Номер фрагмента в ответе (его задает список при добавлении; по нему фрагмент хранится в службе ответов).
        /// </summary>
        public int OrderNumber { get; set; }

        /// <summary>
        /// Распознанный текст.
        /// </summary>
        public string RecognizedText { get; private set; }

        /// <summary>
        /// Длительность звука.
        /// </summary>
        public TimeSpan Duration
        {
            get { return duration; }
        }

        /// <summary>
        /// Состояние фрагмента.
        /// </summary>
        public ESentenceState State
        {
            get { return state; }
            set
            {
                if (state == value)
                    return;
                state = value;
                OnPropertyChanged("State");
                OnPropertyChanged("StateName");
                OnPropertyChanged("Description");
                if (onStateChanged != null)
                    onStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Описание для списка фрагментов: номер, длительность и распознанный текст.
        /// </summary>
        public string Description
        {
            get
            {
                string time = ((int)duration.TotalMinutes).ToString("D2") + ":" + duration.Seconds.ToString("D2");
                return string.IsNullOrEmpty(RecognizedText) ? string.Format("{0}. [{1}]", OrderNumber, time) : string.Format("{0}. [{1}] {2}", OrderNumber, time, RecognizedText);
            }
        }

        /// <summary>
        /// Название состояния (строки rsStrings с именами состояний).
        /// </summary>
        public string StateName
        {
            get { return rsStrings.ResourceManager.GetString(State.ToString(), rsStrings.Culture) ?? State.ToString(); }
        }

        /// <summary>
        /// Возникает при смене состояния.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler onStateChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Поток со звуком фрагмента (для проигрывания).
        /// </summary>
        public Stream GetStream()
        {
            return new MemoryStream(WavData, false);
        }

        /// <summary>
        /// Читает заголовок звука (длительность) и, если фрагмент еще не распознан, запускает распознавание.
        /// Вызывается при создании и после чтения сохраненного списка.
        /// </summary>
        public void InitislizeReader()
        {
            using (var reader = new WaveFileReader(new MemoryStream(WavData, false)))
            {
                duration = reader.TotalTime;
            }
            if (state == ESentenceState.Empty)
                state = ESentenceState.Filled;
            if (state == ESentenceState.Filled || state == ESentenceState.Recognizing)
                ThreadPool.QueueUserWorkItem(o => Recognize());
        }

        private void Recognize()
        {
            if (recognizer == null)
                return;
            State = ESentenceState.Recognizing;
            try
            {
                TRecognizeResult result = recognizer.Recognize(WavData);
                THypothese best = result == null || result.hypotheses == null ? null : result.hypotheses.OrderByDescending(h => h.confidence).FirstOrDefault();
                if (result != null && result.status == ERecognizeStatus.Recognized && best != null && !string.IsNullOrEmpty(best.utterance))
                {
                    RecognizedText = best.utterance;
                    State = ESentenceState.Recognized;
                }
                else
                {
                    State = ESentenceState.NonRecognized;
                }
            }
            catch (Exception)
            {
                State = ESentenceState.RecognizeError;
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
