/*
 * Hosts a COM-visible Windows Forms control that records speech as 8 kHz, 16-bit mono audio,
 * receives it split into fragments, lists them in a grid, and plays, deletes or uploads them. A
 * TSplitSound recorder raises onSentenceFound with each fragment's bytes. The handler wraps them
 * in a Sentence tied to the shared recognizer and inserts it into the SentencesContainer bound to
 * the grid. Any list change refreshes the grid and, once a file name exists, serializes the whole
 * list to that file. A fragment that reaches Recognized is sent to the save service on a pool
 * thread. The summed fragment time is checked against MaxSeconds after changes to stop recording,
 * and against both limits before the result text is returned.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Campus.Learning.VoiceRecognition.ActiveX.Common;
using Campus.Learning.VoiceRecognition.Common;
using NAudio.Wave;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;
using System.ServiceModel;
using System.Media;
using System.Runtime.Serialization.Formatters.Binary;

namespace Campus.Learning.VoiceRecognition.Component {
    [ComVisible(true),
    Guid("7DEED364-453B-44E2-BB91-6B1E6DD80A7F"),
    ProgId("Campus.Learning.VoiceRecognition.Component"),
    ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class ucSplitSound : UserControl,ISplitSound,IObjectSafety {
        #region IObjectSafety

        /// <summary>
        /// Option bits of the IObjectSafety contract; GetInterfaceSafetyOptions reports their OR
        /// (value 3) as both supported and enabled.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        /// <summary>
        /// Answers the same way for every riid and always returns S_OK.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            return S_OK;
        }
        /// <summary>
        /// Ignores the mask and the requested options and reports success, so nothing the host asks
        /// for changes the control's behaviour.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return S_OK;
        }
        #endregion
          /// <summary>
          /// Player shared by StartPlay and StopPlay; its Stream is replaced on each play.
          /// </summary>
          private SoundPlayer soundPlayer;
        /// <summary>
        /// Defaults of 900 and 600 seconds, that is 15 and 10 minutes, apply until a host sets
        /// MaxSeconds or MinSeconds.
        /// </summary>
        private int _maxSeconds = 900;
        private int _minSeconds = 600;
        /// <summary>
        /// Максимальное время записи в секундах
        /// </summary>
        public int MaxSeconds
        {
            get { return _maxSeconds; }
            // Lowering the limit re-runs CheckSumTime, so the caption updates, and a recording
            // already past the new limit is stopped at once with a message.
            set { _maxSeconds = value; CheckSumTime(); }
        }
        /// <summary>
        /// Минимальное время записи в секундах
        /// </summary>
        public int MinSeconds
        {
            get { return _minSeconds; }
            // Unlike MaxSeconds, this setter triggers no check; the value is only read by
            // DoMatchReq.
            set { _minSeconds = value; }
        }

        /// <summary>
        /// Инициализация без вопроса и адреса хранилища
        /// </summary>
        public void Initialize(string StudySessionID, string NodeID, string ServiceURL)
        {
            // Passes an empty question text, so uploads from this path send "" as the question.
            InitializeWithQuestion(StudySessionID,NodeID,ServiceURL,"");
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="StudySessionID">cессия</param>
        /// <param name="NodeID">вопрос</param>
        /// <param name="ServiceURL">Админка</param>
        /// <param name="QuestionText">Заголовок вопроса</param>
        public void InitializeWithQuestion(string StudySessionID, string NodeID, string ServiceURL,string QuestionText) {
            // The Guid constructor throws on a null or malformed string, so bad identifiers fail
            // here before any state is changed.
            _studySessionID = new Guid(StudySessionID);
            _nodeID = new Guid(NodeID);
            _serviceURL = ServiceURL;
            _questionText = QuestionText;
            // Refreshes the caption with the current total against MaxSeconds.
            CheckSumTime();
        }


        /// <summary>
        /// Full path of the save file; while it is null or empty, list changes and deletions are
        /// not written to disk.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Распознанные фрагменты сохраняются в файл
        /// </summary>
        public string FileName
        {
            get
            {
                // Reading FileName is enough to create a fresh temp path, which also switches on
                // saving from then on.
                if (string.IsNullOrEmpty(_fileName))
                {
                    _fileName= Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                }
                // Only the bare name is returned; the setter prepends the temp folder again, so a
                // value read from here can be passed back to reload the same file.
                return Path.GetFileName(_fileName);
            }
            set
            {
                // Path.Combine returns value unchanged when value is already an absolute path, so
                // only relative names are placed under the temp folder.
                value = Path.Combine(Path.GetTempPath(), value);
                if (File.Exists(value))
                {
                    var formatter = new BinaryFormatter();
                    using (var file = File.OpenRead(value))
                    {
                        // The loaded container replaces the list built in the constructor, so its
                        // event must be subscribed again on the next line.
                        sentences = (SentencesContainer)formatter.Deserialize(file);
                        sentences.onListChangedSync += sentences_onListChanged;
                        // Forces a grid refresh and a save. At this point _fileName still holds
                        // its previous value, so the save goes to the earlier file, or is skipped
                        // if none was set.
                        sentences_onListChanged(null, null);
                        foreach (var sentence in sentences)
                        {
                            // Deserialized sentences get the control's current recognizer before
                            // their readers are initialized.
                            sentence.recognizer = recognizer;
                            sentence.InitislizeReader();
                        }
                        // Rebinding the grid is needed because the grid still points at the old
                        // container.
                        gvSentences.DataSource = sentences;
                    }
                }
                // Set even when no file exists yet, so later changes start a new file at this
                // path.
                _fileName = value;
            }
        }

        /// <summary>
        /// Recorder that cuts the incoming audio into fragments and hands each one to
        /// splitSound_onSentenceFound.
        /// </summary>
        TSplitSound splitSound = new TSplitSound();
        SentencesContainer sentences = new SentencesContainer();
        /// <summary>
        /// 8000 Hz, 16 bits per sample, mono. The same format is given to the recorder, the
        /// recognizer and the upload's sample-rate argument.
        /// </summary>
        WaveFormat format = new WaveFormat(8000, 16, 1);

        public ucSplitSound()
        {
            // Controls must exist before the grid and columns are configured below.
            InitializeComponent();
            splitSound.onSentenceFound += splitSound_onSentenceFound;
            recognizer = new TSentenceRecognizer(format);
            // With automatic columns off, only the three designer columns are shown, bound through
            // the DataPropertyName values set next.
            gvSentences.AutoGenerateColumns = false;
            gvSentences.DataSource = sentences;
            Description.DataPropertyName = "Description";
            StateName.DataPropertyName = "StateName";
            RecognizedText.DataPropertyName = "RecognizedText";
            // Recognized text stays bound but hidden; only the description and state are visible.
            RecognizedText.Visible = false;
            soundPlayer = new SoundPlayer();
            sentences.onListChangedSync += sentences_onListChanged;
        }

        /// <summary>
        /// Raised by the container, possibly from a non-UI thread, which is why the grid refresh
        /// goes through Invoke.
        /// </summary>
        void sentences_onListChanged(object sender, ListChangedEventArgs e)
        {
            // Before the control has a window handle, Invoke cannot be used, so the refresh is
            // skipped.
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)(() =>
                {
                    gvSentences.Refresh();
                }));
            }

            try
            {
                if (!string.IsNullOrEmpty(_fileName))
                {
                    // Every change rewrites the whole list, so the file always reflects the latest
                    // state.
                    SaveSentences();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(rsStrings.FileSaveError + ex.Message);
            }
        }

        /// <summary>
        /// Serializes the entire container to _fileName; callers check that _fileName is set first.
        /// </summary>
        void SaveSentences()
        {
            var formatter = new BinaryFormatter();
            using (var file = File.OpenWrite(_fileName))
            {
                formatter.Serialize(file, sentences);
            }
        }


        /// <summary>
        /// Called by the recorder with one fragment's raw bytes; the work is marshalled to the UI
        /// thread because it touches the grid.
        /// </summary>
        void splitSound_onSentenceFound(byte[] data)
        {
            Invoke((MethodInvoker)(() =>
            {
                try
                {
                    var sentence = new Sentence(recognizer, data);
                    sentence.onStateChanged += SenOnOnStateChanged;
                    int rowIndex;
                    // A new fragment goes right after the selected row, otherwise at the end. The
                    // new row is then selected, so the next fragment follows it: with row 2
                    // selected, the new one lands at 3, and the one after at 4.
                    if (gvSentences.SelectedRows.Count > 0)
                    {
                        rowIndex = gvSentences.SelectedRows[0].Index + 1;
                        sentences.Insert(gvSentences.SelectedRows[0].Index + 1, sentence);
                    }
                    else
                    {
                        rowIndex = gvSentences.Rows.Count;
                        sentences.Add(sentence);
                    }
                    foreach (DataGridViewRow gvSentencesSelectedRow in gvSentences.SelectedRows)
                    {
                        gvSentencesSelectedRow.Selected = false;
                    }
                    gvSentences.Refresh();
                    // Selecting by rowIndex relies on the Refresh above having shown the inserted
                    // row.
                    gvSentences.Rows[rowIndex].Selected = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(rsStrings.AddFragmentError);
                }
                finally
                {
                    // Runs even if adding failed, so the caption and the MaxSeconds stop check
                    // always see the latest total.
                    CheckSumTime();
                }
            }));
        }

        /// <summary>
        /// Only the Recognized transition triggers an upload; other state changes are ignored here.
        /// </summary>
        private void SenOnOnStateChanged(object sender, EventArgs eventArgs)
        {
            var knownSentence = sender as Sentence;
            if (knownSentence.State==ESentenceState.Recognized)
            {
                // The service call runs on a pool thread so the UI is not blocked. Without a
                // service address, nothing is sent.
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(_serviceURL))
                        {
                            GetSaveService().SaveAnswerFragment(_studySessionID, _nodeID, knownSentence.WavData, knownSentence.OrderNumber, "wav", format.SampleRate, knownSentence.RecognizedText,_questionText);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed upload is shown by marking the fragment SaveError, which
                        // RowPrePaint paints magenta.
                        knownSentence.State= ESentenceState.SaveError;
                    }
                });
            }
        }

        /// <summary>
        /// Writes the caption as elapsed and remaining time. For example, with MaxSeconds 900 and
        /// 125 seconds recorded, it shows 02:05 and 12:55. Recording stops only when the total
        /// strictly exceeds MaxSeconds.
        /// </summary>
        void CheckSumTime()
        {
            var sumTime = sentences.GetSumTime();
            gbSentences.Text = string.Format(rsStrings.TimeInfo, TimeSpanToString(sumTime), TimeSpanToString(new TimeSpan(0,0,MaxSeconds).Subtract(sumTime)));

            if (sumTime.TotalSeconds>MaxSeconds)
            {
                if (splitSound.IsRecording)
                {
                    StopRecord();
                    MessageBox.Show(rsStrings.MaxTimeReached);
                }
            }
        }

        string TimeSpanToString(TimeSpan sumTime)
        {
            // Whole minutes come from TotalMinutes, not the Minutes part, so times over an hour
            // stay in minutes: 3725 seconds gives "62:05".
            var mins = (int)sumTime.TotalMinutes;
            return mins.ToString("D2") + @":" + sumTime.Seconds.ToString("D2");
        }
        void PlaySound(Sentence sentence)
        {
            // Builds a new SoundPlayer over the fragment's WAV bytes. The playback button uses
            // StartPlay instead.
            if (sentence == null) throw new ArgumentNullException("sentence");
            using (var stream = new MemoryStream(sentence.WavData))
            {
                var player = new SoundPlayer(stream);
                player.Play();
            }
        }

        private void btStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Starting is refused only when the total is already above the limit; a total
                // equal to MaxSeconds may still start.
                if (sentences.GetSumTime().TotalSeconds > MaxSeconds)
                {
                    
                    throw new Exception(string.Format(rsStrings.TimeIsLimitedTo,MaxSeconds));

                }
                StartRecord();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Стартовать запись
        /// </summary>
        public void StartRecord()
        {
            // The record and stop buttons swap visibility, and playback is disabled for the whole
            // recording.
            splitSound.StartRecord(format);
            btStartRecord.Visible = false;
            btEnd.Visible = true;
            IsPlayingDisable = true;
        }
        private void btEnd_Click(object sender, EventArgs e)
        {
            try
            {
                StopRecord();
            }
            catch (Exception ex)
            {
                MessageBox.Show(rsStrings.StopRecordError);
            }
        }
        /// <summary>
        /// Остановить запись
        /// </summary>
        public void StopRecord()
        {
            // Reverses every UI change made by StartRecord. CheckSumTime also calls it when the
            // limit is exceeded.
            splitSound.StopRecord();
            btStartRecord.Visible = true;
            btEnd.Visible = false;
            IsPlayingDisable = false;
        }
        /// <summary>
        /// Есть ли фрагменты, распознанные с ошибками
        /// </summary>
        public bool GetContainsErrors()
        {
            // Any state other than Recognized counts, including fragments still waiting or being
            // recognized. An empty list gives false.
            return sentences.FirstOrDefault(s => s.State != ESentenceState.Recognized) != null;
        }
        /// <summary>
        /// Полное время выложивается в диапазон
        /// </summary>
        public bool DoMatchReq()
        {
            // Both bounds are inclusive. With the defaults, 600 and 900 seconds pass, 599 and 901
            // fail.
            var sumTime = sentences.GetSumTime();
            return (sumTime.TotalSeconds <= MaxSeconds) && (sumTime.TotalSeconds >= MinSeconds);
        }
        /// <summary>
        /// Текст распознанной речи
        /// </summary>
        public string GetResultText() {
            // Both checks must pass before any text is built; each failure raises an exception
            // with a fixed message.
            if (GetContainsErrors()) {
                throw new Exception("Текст имеет элементы с ошибками, устраните ошибки и попробуйте еще раз.");

            }
            if (!DoMatchReq()) {
                throw new Exception("'Длительность записи должна быть от 10 до 15 минут.");

            }
            var sb = new StringBuilder();
            foreach (Sentence sentence in sentences)
            {
                // Each fragment's text is followed by ". ", so "a" and "b" give "a. b. ", trailing
                // space included.
                sb.Append(sentence.RecognizedText + ". ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Created in the constructor and given to every Sentence, including those loaded through
        /// FileName.
        /// </summary>
        ActiveX.Common.ISentenceRecognizer recognizer;
        string _questionText;
        private Guid _studySessionID;
        private Guid _nodeID;
        private string _serviceURL;

        private void btStopPlay_Click(object sender, EventArgs e)
        {
            StopPlay();
        }

        void StopPlay()
        {
            try
            {
                // Any failure is reported and then rethrown to the button handler.
                soundPlayer.Stop();
                btPlay.Visible = true;
                btStopPlay.Visible = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(rsStrings.StopPlayError);
                throw;
            }
        }

        private void btPlay_Click(object sender, EventArgs e)
        {
            // Plays only the first selected row; with nothing selected, the click does nothing.
            if (gvSentences.SelectedRows.Count==0)return;
            StartPlay((Sentence)gvSentences.SelectedRows[0].DataBoundItem);
        }

        void StartPlay(Sentence sentence)
        {
            try
            {

                // The stream is rewound so a fragment played before starts again from its
                // beginning.
                soundPlayer.Stream = sentence.GetStream();
                soundPlayer.Stream.Seek(0, SeekOrigin.Begin);
                // PlaySync blocks, so it runs on a pool thread. The play button stays disabled
                // until playback ends or fails.
                ThreadPool.QueueUserWorkItem((object o) =>
                {
                    try
                    {
                        try
                        {
                            IsPlayingDisable = true;
                            soundPlayer.PlaySync();
                        }
                        finally
                        {
                            IsPlayingDisable = false;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(rsStrings.PlayError);
                    }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(rsStrings.PlayError);
            }
        }


        bool _isPlayingDisable;
        /// <summary>
        /// The setter may be called from pool threads; Invoke runs the button change on the UI
        /// thread and waits for it. It needs the window handle to exist.
        /// </summary>
        protected bool IsPlayingDisable
        {
            get { return _isPlayingDisable; }
            set
            {
                Invoke((MethodInvoker)(() =>
                {
                    btPlay.Enabled = !value;
                }));
                _isPlayingDisable = value;
            }
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            // After removal, the file is rewritten and the caption and limit check are recomputed.
            DeleteSentences();
            if (!string.IsNullOrEmpty(_fileName))
            {
                SaveSentences();
            }
            CheckSumTime();
        }

        void DeleteSentences()
        {
            try
            {
                if (gvSentences.SelectedRows.Count==0)return;
                // Nothing is removed unless the user answers Yes.
                if (MessageBox.Show(rsStrings.ConfirmDelete,rsStrings.Delete,MessageBoxButtons.YesNo)==DialogResult.No)return;
                // One client is created for the whole batch, and only when a service address is
                // known.
                VoiceService.IVoiceSaver saver = null;
                if (!string.IsNullOrEmpty(_serviceURL))
                {
                    saver = GetSaveService();
                }

                foreach (DataGridViewRow selectedRow in gvSentences.SelectedRows)
                {
                    if (saver!=null)
                    {
                        try{
                        // A failed remote removal is reported, but the fragment is still removed
                        // from the local list below.
                        saver.RemoveAnswerFragment(_studySessionID, _nodeID, sentences[selectedRow.Index].OrderNumber);
                        }
                        catch (Exception exception)
                        {
                            ShowError(rsStrings.DeleteError, exception);
                        }
                    }
                    // Rows are looked up by grid index, so the remote call above uses the
                    // fragment's OrderNumber before this line removes it.
                    sentences.RemoveAt(selectedRow.Index);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(rsStrings.DeleteError);
                
            }
        }

        /// <summary>
        /// Shows only the message; the exception argument is not displayed.
        /// </summary>
        void ShowError(string message, Exception exception)
        {
            MessageBox.Show(message);
        }

        VoiceService.IVoiceSaver GetSaveService()
        {
            // Creates a new client per call. Messages go over transport security (HTTPS), and the
            // reader quota allows byte arrays of up to 100000 elements.
            var binding = new WSHttpBinding { ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas { MaxArrayLength = 100000 } };
            binding.Security.Mode = SecurityMode.Transport;
            return new VoiceService.VoiceSaverClient(binding,new EndpointAddress(_serviceURL));
        }

        private void gvSentences_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Colours the row from its fragment's state. Empty, Filled and Recognizing leave the
            // row style as it is, and any other state value throws.
            switch (sentences[e.RowIndex].State)
            {
                case ESentenceState.Empty:
                case ESentenceState.Filled:
                case ESentenceState.Recognizing:
                    break;
                case ESentenceState.Recognized:
                    gvSentences.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightCyan;
                    break;
                case ESentenceState.NonRecognized:
                    gvSentences.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightSalmon;
                    break;
                case ESentenceState.RecognizeError:
                    gvSentences.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
                    break;
                case ESentenceState.SaveError:
                    gvSentences.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Magenta;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region ISplitSound Members
        /// <summary>
        /// Проверка семантической близости по всем правилам, url - ссылка на сервис
        /// </summary>
        public double CheckSemanticNet(string url, string etalon, string target)
        {
            // A missing service address is an error, while empty texts are answered below without
            // calling the service.
            if (string.IsNullOrEmpty(url)) {
                throw new ArgumentException(rsStrings.ServiceInitError);
            
            }

            // If either text is empty, the score is 0 and no request is made.
            if (etalon=="" || target==""){
                return 0;
                
                
            }
            // A new service proxy is made for each call, pointed at the given url.
            var service = new Campus.Learning.SemanticNet.TextAnalystService { Url = url };
            
            return service.CompareTexts(etalon,target);
        }
        #endregion
        #region ISplitSound Members

        /// <summary>
        /// Возвращает версию компонента
        /// </summary>
        public string Version
        {
            // Fixed string returned to COM hosts.
            get { return "1.0.3"; }
        }
        #endregion

        private void gbSentences_Enter(object sender, EventArgs e)
        {

        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void labelControl1_Click(object sender, EventArgs e)
        {

        }

        private void gvSentences_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

       
    }

    /// <summary>
    /// Dual COM interface that script hosts use to drive the control; the class implements every
    /// member, and its Guid and order define the COM contract.
    /// </summary>
    [Guid("C74B36CE-1306-4AEC-8E8B-31F1051E1C04")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISplitSound
    {
        /// <summary>
        /// Инициализация компонента без вопроса и адреса хранилища
        /// </summary>
        void Initialize(string StudySessionID, string NodeID, string ServiceURL);
        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="StudySessionID">cессия</param>
        /// <param name="NodeID">вопрос</param>
        /// <param name="ServiceURL">Админка</param>
        /// <param name="QuestionText">Заголовок вопроса</param>
        void InitializeWithQuestion(string StudySessionID, string NodeID, string ServiceURL, string QuestionText);
        /// <summary>
        /// Распознанные фрагменты сохраняются в файл
        /// </summary>
        string FileName { get; set; }
        /// <summary>
        /// Максимальное время записи в секундах
        /// </summary>
        int MaxSeconds { get; set; }
        /// <summary>
        /// Минимальное время записи в секундах
        /// </summary>
        int MinSeconds { get; set; }

        /// <summary>
        /// Стартовать запись
        /// </summary>
        void StartRecord();
        /// <summary>
        /// Остановить запись
        /// </summary>
        void StopRecord();
        /// <summary>
        /// Есть ли фрагменты, распознанные с ошибками
        /// </summary>
        bool GetContainsErrors();
        /// <summary>
        /// Полное время выложивается в диапазон
        /// </summary>
        bool DoMatchReq();
        /// <summary>
        /// Текст распознанной речи
        /// </summary>
        string GetResultText();

        /// <summary>
        /// Проверка семантической близости по всем правилам, url - ссылка на сервис
        /// </summary>
        double CheckSemanticNet(string url, string etalon, string target);

        /// <summary>
        /// Возвращает версию компонента
        /// </summary>
        string Version { get; }


    }
}
