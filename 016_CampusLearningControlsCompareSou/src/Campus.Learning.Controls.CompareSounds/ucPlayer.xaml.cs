/*
 * User control that records from the default microphone, loads MP3 or WAV streams, plays them and
 * shows three views: intonation, spectrum and waveform. The constructor fixes the capture format,
 * and RecordSound starts capture into a fresh sink. StopRecord, called from the button or an
 * auto-stop timer, turns the sink into WAV and passes it through InitSound. InitSound decodes the
 * stream, hands it to the media element, keeps the samples and calls Visualize, which stores the
 * spectral matrix that FftData exposes for comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Campus.Learning.Controls.CompareSounds.Common;
using Saluse.MediaKit.IO;
using Campus.Learning.Controls.CompareSounds.Common.FFT;
using System.Windows.Media.Imaging;
using Campus.Learning.Controls.CompareSounds.Resources;
using WaveMSS;
using System.Threading;
using System.Windows.Browser;

namespace Campus.Learning.Controls.CompareSounds
{
    /// <summary>
    /// Плеер для звуков: запись, воспроизведение и визуализация.
    /// </summary>
    public partial class ucPlayer : UserControl
    {
        #region private fields
        /// <summary>
        /// Samples of the current sound, returned as-is by getSamples.
        /// </summary>
        private short[] soundData;
        private TAbstractSoundVisualizer visualizer;
        private WriteableBitmap bufBitMap;
        private WaveFile wavefile;
        private double[,] fftData;
        private long FullDuration;
        private AudioCaptureDevice device;
        private CaptureSource captureSource;
        private TSimpleBinaryAudioSink audioSink;
        private bool _recording;
        #endregion

        public double[,] FftData { get { return this.fftData; } }
        public int SoundLength { get; set; }

        private bool _enableRecording = true;
        

        public ucPlayer()
        {
            // Get the default audio capture device
            device = CaptureDeviceConfiguration.GetDefaultAudioCaptureDevice();
            // Without a default microphone the control cannot be constructed.
            if (device == null)
                throw new Exception("Cannot go on without a mic...");

            // Picks the mono 16-bit format at the highest supported rate not above 48000 Hz; First
            // throws InvalidOperationException if no such format exists.
            AudioFormat format = device.SupportedFormats.Where(fmt => { return fmt.Channels == 1 && fmt.SamplesPerSecond == device.SupportedFormats.Where(i => i.SamplesPerSecond <= 48000).Max(i => i.SamplesPerSecond) && fmt.BitsPerSample == 16; }).First();

            device.DesiredFormat = format;
            device.AudioFrameSize = 100;

            captureSource = new CaptureSource();
            captureSource.AudioCaptureDevice = device;

            // Controls such as tabOsc exist only after InitializeComponent, so localization must
            // follow it.
            InitializeComponent();


            //локализация
            tabOsc.Header = rsStrings.Осциллограмма;
            tabSpectr.Header = rsStrings.Спектр;
            tabIntonation.Header = rsStrings.Интонация;

            btPlay.Content = rsStrings.Воспроизвести;
            btRecord.Content = rsStrings.Записать;
            btStopRecord.Content = rsStrings.Остановить;
        }

        public bool EnableRecording
        {
            get
            {
                return _enableRecording;
            }
            set
            {
                _enableRecording = value;
                // Both record buttons are hidden or shown together.
                btRecord.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btStopRecord.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Auto-stop delay for recording in milliseconds, passed to Thread.Sleep; 0 or less
        /// disables it.
        /// </summary>
        public int MaxSoundLength { get; set; }


        /// <summary>
        /// Заполнение  плера данными записи
        /// </summary>
        /// <param name="sound">Поток с файлом записи</param>
        /// <param name="fileFormat">Какой формат
        /// </param>
        public void InitSound(Stream sound, EFileFormat fileFormat)
        {
            if (fileFormat == EFileFormat.MP3)
            {
                MP3PCMStream mp3 = new MP3PCMStream(sound);
                MemoryStream ms = new MemoryStream();
                // Leaves the first 44 bytes free for the WAV header written after decoding;
                // MemoryStream zero-fills the gap when data is written past its end.
                ms.Seek(44, SeekOrigin.Begin);
                byte[] buff = new byte[2048];
                int length = mp3.Read(buff, 0, buff.Length);
                while (length > 0)
                {
                    ms.Write(buff, 0, length);
                    length = mp3.Read(buff, 0, buff.Length);
                }
                ms.Seek(0, SeekOrigin.Begin);

                // The header is built from the total length, including the reserved 44 bytes, and
                // from the decoder's channel count and frequency.
                byte[] wavheaader = WavFileHelper.GetWavFileHeader(ms.Length, mp3.ChannelCount, mp3.Frequency * 2,16);

                ms.Write(wavheaader, 0, wavheaader.Length);

                ms.Seek(0, SeekOrigin.Begin);

                sound = ms;
            }

            WaveMSS.WaveMediaStreamSource source = new WaveMSS.WaveMediaStreamSource(sound);
            wavPlayer.SetSource(source);

            this.soundData = source.GetSoundData();

            Visualize(this.soundData, new Campus.VoiceRecognition.Common.WaveFormat() { SampleRate = source.wavParser.WaveFormatEx.SamplesPerSec });

            // Length in milliseconds from the sample count: 48000 samples at 16000 Hz give 3000.
            this.SoundLength = this.soundData.Length * 1000 / source.wavParser.WaveFormatEx.SamplesPerSec;
            // Rewound so the caller can read the stream again.
            sound.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Построение кривых экстонации и основных частот
        /// </summary>
        /// <param name="soundData">Данные звука</param>
        /// <param name="waveformat">Параметры генератора звука</param>
        private void Visualize(short[] soundData, Campus.VoiceRecognition.Common.WaveFormat waveformat)
        {
            object ote;
            // Each view gets its own bitmap sized to the control's current layout, because each
            // Image shows the bitmap object it is assigned.
            bufBitMap = new WriteableBitmap((int)this.ActualWidth, (int)this.ActualHeight);
            TAbstractSoundVisualizer.GetVisualizer(EVisualizerType.Intonation).Visualize(bufBitMap, soundData, waveformat, out ote);

            imgIntonation.Source = bufBitMap;


            bufBitMap = new WriteableBitmap((int)this.ActualWidth, (int)this.ActualHeight);
            imgSpectr.Source = TAbstractSoundVisualizer.GetVisualizer(EVisualizerType.FFT).Visualize(bufBitMap, soundData, waveformat, out ote);

            // The FFT visualizer's out value is kept as the matrix FftData exposes, the type that
            // FFTComparer.Compare casts its inputs to.
            this.fftData = (double[,])ote;

            bufBitMap = new WriteableBitmap((int)this.ActualWidth, (int)this.ActualHeight);
            TAbstractSoundVisualizer.GetVisualizer(EVisualizerType.Simple).Visualize(bufBitMap, soundData,waveformat, out ote);
            imgOsc.Source = bufBitMap;
        }


        private void btPlay_Click(object sender, RoutedEventArgs e)
        {
            wavPlayer.Play();
        }

        
        private void btRecord_Click(object sender, RoutedEventArgs e)
        {
            RecordSound();
        }

        private void RecordSound()
        {
            // Capture starts only if the user grants device access.
            if (CaptureDeviceConfiguration.RequestDeviceAccess())
            {
                // Initialize the audio recording objects
                audioSink = new TSimpleBinaryAudioSink();
                // A new sink is made for each recording, so GetWav in StopRecord returns only this
                // take.
                audioSink.CaptureSource = captureSource;
                // Start recording
                captureSource.Start();
                btRecord.Visibility = System.Windows.Visibility.Collapsed;
                btStopRecord.Visibility = System.Windows.Visibility.Visible;
                _recording = true;

                if (MaxSoundLength > 0)
                {
                    // The timer captures this sink and stops only if it is still current, so a
                    // timer from an earlier take cannot cut a later one short. The stop itself
                    // runs on the UI thread through the Dispatcher.
                    TSimpleBinaryAudioSink sink = audioSink;
                    WaitCallback wc = (o) =>
                        {
                            Thread.Sleep(MaxSoundLength);
                            Dispatcher.BeginInvoke(() => { if (audioSink == sink) StopRecord(); });
                        };
                    ThreadPool.QueueUserWorkItem(wc);
                    
                }
            }
        }

        private void btStopRecord_Click(object sender, RoutedEventArgs e)
        {
            StopRecord();
        }

        /// <summary>
        /// Raised after a recording has been loaded, with null event args.
        /// </summary>
        public event EventHandler onSoundchanged;

        private void StopRecord()
        {
            try
            {
                // Guards against a second stop, e.g. the timer firing after the button was
                // pressed.
                if (!_recording)
                    return;
                captureSource.Stop();
                _recording = false;
                MemoryStream wav = audioSink.GetWav();

                InitSound(wav, EFileFormat.WAVPCM);
                if (onSoundchanged != null)
                    onSoundchanged(this, null);
                // Calls the host page's JavaScript function SoundRecorded.
                HtmlPage.Window.Invoke("SoundRecorded");
            }
            catch (InvalidOperationException exc)
            {
            }
            finally
            {
                // The buttons return to the idle state whether the stop succeeded or threw; an
                // InvalidOperationException is swallowed by the catch above.
                btRecord.Visibility = System.Windows.Visibility.Visible;
                btStopRecord.Visibility = System.Windows.Visibility.Collapsed;
            }

        }



        #region private methods

        /// <summary>
        /// Записанные (или загруженные) звуковые значения
        /// </summary>
        /// <returns></returns>
        public short[] getSamples()
        {
            // Returns the array itself, so changes made by a caller affect the player's samples.
            return soundData;
        }

        #endregion

    }
}
