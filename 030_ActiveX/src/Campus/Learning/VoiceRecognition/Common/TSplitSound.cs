using System;
using System.Linq;
using NAudio.Wave;
using System.IO;
using NAudio.Wave.SampleProviders;
namespace Campus.Learning.VoiceRecognition.Common
{
    /// <summary>
    /// Cuts microphone input into sentences. Each chunk is appended to a WAV stream. When the last
    /// SentenceSplitLenght seconds stay within SentenceSplitLevel, or the stream grows past
    /// MaxSentenceLength seconds, the stream is raised through onSentenceFound and a new one is
    /// started.
    /// </summary>
    public class TSplitSound
    {
        bool VoiceDetected = false;
        /// <summary>
        /// Низний поріг звукового сигналу, для детекту завершення слова
        /// </summary>
        public Double SentenceSplitLevel = 0.1;
        /// <summary>
        /// Мінімальна тривалість для детекту завершення слова
        /// </summary>
        public Double SentenceSplitLenght = 0.4;
        /// <summary>
        /// Максимальна довжина речення
        /// </summary>
        public int MaxSentenceLength = 10;
        /// <summary>
        /// Источник аудиоданных
        /// </summary>
        WaveIn waveIn;
        /// <summary>
        /// Писатель аудиоданных
        /// </summary>
        WaveFileWriter writer;
        
        /// <summary>
        /// Текущий аудиопоток с аудиоданными(wav)
        /// </summary>
        MemoryStream CurrentWavStream = null;

        /// <summary>
        /// Признак идет ли процесс записи
        /// </summary>
        public Boolean IsRecording = false;

        public event OnSample onSample;

        public delegate void OnSample(float[] SampleData);

        public WaveFormat format
        {
            // Throws NullReferenceException before the first StartRecord, because waveIn is still
            // null.
            get { return waveIn.WaveFormat; }
        }

        private void invokeOnSample(float[] mData)
        {
            if (onSample != null)
                onSample(mData);
        }

        public event OnSentenceFound onSentenceFound;

        public delegate void OnSentenceFound(byte[] data);

        private void InvokeOnSentenceFound(byte[] data)
        {
            if (onSentenceFound != null)
                onSentenceFound(data);
        }

        /// <summary>
        /// Returns true if any of the last count-1 samples exceeds SplitLevel in magnitude, that
        /// is, when there is sound. False means a pause. It needs count-1 to be no larger than
        /// mData.Length.
        /// </summary>
        private bool CheckSoundPause(float[] mData, double SplitLevel, int count)
        {
            for (int i = 1; i < count; i++)
            {
                if (Math.Abs(mData[mData.Length - i]) > SplitLevel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Начало записи речи
        /// </summary>
        public void StartRecord(WaveFormat format)
        {
            //создадим загрузчик аудиофайла(микрофона) с нужным нам форматом.
            waveIn = new WaveIn();
            // The format must be set before StartRecording.
            waveIn.WaveFormat = format;
            CurrentWavStream = new MemoryStream();
            writer = new WaveFileWriter(CurrentWavStream, waveIn.WaveFormat);
            waveIn.DataAvailable += new EventHandler<WaveInEventArgs>(waveIn_DataAvailable);
            waveIn.RecordingStopped += waveIn_RecordingStopped;
            IsRecording = true;
            waveIn.StartRecording();
        }
        /// <summary>
        /// Остановка записи речи
        /// </summary>
        public void StopRecord()
        {
           
            IsRecording = false;
            // IsRecording is cleared first, so chunks that arrive late return early.
            // RecordingStopped then disposes the writer and the stream.
            waveIn.StopRecording();
        }

        /// <summary>
        /// Событие, остановки записи. Производим освобождения потока
        /// </summary>
        private void waveIn_RecordingStopped(object sender, EventArgs e)
        {
            IsRecording = false;
            if (writer != null)
            {
                //Освобождаем поток
                writer.Dispose();
                CurrentWavStream.Dispose();
            }
        }

        /// <summary>
        /// Событие, о том, что звуковые данные получены.
        /// </summary>
        void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            //проверяем, включена ли запись на данный момент и если нет, то просто выходим.
            if (!IsRecording)
                return;
            //Пишем полученные данные из потока в storage
            float[] mData = this.GetSampleData(e.Buffer);
            invokeOnSample(mData);
            
            //Добавляем к текущему аудиопотоку полученные данные
            writer.Write(e.Buffer, 0, e.Buffer.Length);
            //Для обновления заголовков.
            writer.Flush();
            
            float[] LastData = GetSampleDataFromWriter(CurrentWavStream);
            // At 16000 Hz, 0.4 s is 6400 samples. Nothing is checked until the stream holds more
            // than that, which also keeps CheckSoundPause within bounds.
            if ((int)(SentenceSplitLenght * waveIn.WaveFormat.SampleRate) < LastData.Length)
            {
                //если тишина или становиться длиной больше чем MaxSentenceLength, тогда записываем результат и удаляем поток с данными
                if (!CheckSoundPause(LastData, SentenceSplitLevel, (int) (SentenceSplitLenght * waveIn.WaveFormat.SampleRate)) ||
                    LastData.Length > MaxSentenceLength * waveIn.WaveFormat.SampleRate)
                {
                    // Only emitted after sound was seen in an earlier chunk and the stream is
                    // longer than 0.8 s (12800 samples at 16 kHz). This drops pure silence and
                    // short clicks.
                    if (VoiceDetected && LastData.Length > 2 * SentenceSplitLenght * waveIn.WaveFormat.SampleRate && IsRecording)
                    {
                        //Получим текущие аудиоданные
                        InvokeOnSentenceFound(CurrentWavStream.ToArray());
                    }
                    //Закроем текущий писать
                    writer.Close();
                    //Создадим новый аудиопоток
                    CurrentWavStream = new MemoryStream();
                    //И создадим для него новый писатель.
                    writer.Dispose();
                    writer = new WaveFileWriter(CurrentWavStream, waveIn.WaveFormat);
                    VoiceDetected = false;
                }
                else
                    VoiceDetected = true;
            }
        }

        /// <summary>
        /// Обработать звуковые данные
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private float[] GetSampleData(byte[] buffer)
        {
            //Временный поток, куда будет скопированы данные из входного буфера.
            using (var tempM = new MemoryStream())
            {
                //Создадим временный писатель с тем же форматом источника звука
                using (var tw = new WaveFileWriter(tempM, waveIn.WaveFormat))
                {
                    // Wrapping the raw buffer in a temporary WAV lets the same 16-bit decoding
                    // path read it.
                    tw.Write(buffer, 0, buffer.Length);
                    tw.Flush();
                    return GetSampleDataFromWriter(tempM);
                }
            }
        }

        private static float[] GetSampleDataFromWriter(MemoryStream tempM)
        {
            // The reader parses the header from the start. The header lengths are only current
            // after the writer's Flush.
            tempM.Seek(0, SeekOrigin.Begin);
            //откроем временный поток для репликации
            using (var ReplicateReader = new WaveFileReader(tempM))
            {
                //Репликатор
                var Replicator = new Pcm16BitToSampleProvider(ReplicateReader);
                //Здесь будем сохранять результат
                float[] mData = new float[ReplicateReader.SampleCount];
                //Реплицируем данные
                Replicator.Read(mData, 0, mData.Length);

                return mData;
            }
        }

        ~TSplitSound()
        {
            if (writer != null)
                writer.Dispose();
        }
    }
}
