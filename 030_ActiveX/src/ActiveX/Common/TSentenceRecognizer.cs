using System;
using System.Linq;
using NAudio.Wave;
using System.IO;
using System.Net;

namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    /// <summary>
    /// Encodes a complete WAV file as FLAC and posts it to the recognition URL, with the sample
    /// rate taken from audioFormat.
    /// </summary>
    public class TSentenceRecognizer : ISentenceRecognizer
    {
        public WaveFormat audioFormat { get; set; }
        public TSentenceRecognizer(NAudio.Wave.WaveFormat audioFormat)
        {
            //проверим входные данные
            if (audioFormat == null)
                throw new ArgumentNullException("audioFormat");
            this.audioFormat = audioFormat;
        }
        public TRecognizeResult Recognize(byte[] wavData)
        {
            //проверим входные данные
            if (wavData == null)
                throw new ArgumentNullException("wavData");

            //преобразуем звук в flac
            var FlacData = WaveToFlac(wavData);
            //отправим запрос в Google
            var result = GoogleSpeechRequest(FlacData, audioFormat.SampleRate);
            return result;
        }

        private TRecognizeResult GoogleSpeechRequest(byte[] flac, int sampleRate)
        {
            //Создадим запрос к сервису Google
            var request = WebRequest.Create(Component.Properties.Settings.Default.SpeechRecognitionUrl);
            request.Method = "POST";
            byte[] byteArray = flac;
            // For example "audio/x-flac; rate=16000" for a 16 kHz recording.
            request.ContentType = "audio/x-flac; rate=" + sampleRate;
            // Must equal the number of bytes written below, or the request fails.
            request.ContentLength = byteArray.Length;
            //Поместим в данные запроса распознаваемое содержимое
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();
            //Отправим запрос и получим результат
            var response = request.GetResponse();
            dataStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);
            string responseFromServer = reader.ReadToEnd();

            reader.Close();
            dataStream.Close();
            response.Close();
            //Вернем распознанные слова
            var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The body must be a JSON object matching TRecognizeResult; properties missing from it
            // keep their defaults.
            var res = ser.Deserialize<TRecognizeResult>(responseFromServer);
            return res;
        }
        
        private byte[] WaveToFlac(byte[] wavData)
        {
            using (var FlackData = new MemoryStream())
            {
                using (var WavStream = new MemoryStream(wavData))
                {
                    //Пишем wav поток в WAVEReader
                    var Reader = new CUETools.Codecs.WAVReader("", WavStream);
                    //создадим буфер, в который будем считывать wav данные
                    var Buffer = new CUETools.Codecs.AudioBuffer(Reader, 65536);

                    //Создадим FLAC писатель и укажем, что в него будем писать с параметрами wav писателя
                    var fw = new CUETools.Codecs.FLAKE.FlakeWriter("", FlackData, Reader.PCM);
                    int sampleRate = Reader.PCM.SampleRate;
                    var Writer = fw;
                    //Считываем содержимое wav потока в буфер...
                    while (Reader.Read(Buffer, -1) != 0)
                    {
                        //...и записываем его во flac поток
                        Writer.Write(Buffer);
                    }

                    // Closing finishes the FLAC output; reading FlackData before this would lose
                    // the buffered tail. MemoryStream.ToArray still works after the stream is
                    // closed.
                    Writer.Close();
                    
                    return FlackData.ToArray();
                }
            }
        }


    }
}
