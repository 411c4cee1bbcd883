/*
 * Speaks text through NAudio by fetching audio from a web service. Play splits the text into
 * chunks of at most MaxLength characters. For each chunk it downloads BaseUrl plus the URL-encoded
 * chunk, decodes the reply as MP3 and blocks until that chunk finishes playing. PlayAsync runs
 * Play on a thread-pool thread. Stop ends the current chunk, and clearing the shared waveOut field
 * also skips the chunks left. Errors reach callers only through OnError.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using NAudio.Wave;
using System.Windows;
using System.Threading;

namespace Campus.Learning.VoiceRecognition.Component
{
    [Guid("FDFAA094-AFCD-4018-BD24-4B9337AA243F"),
    ComVisibleAttribute(true),
    ProgId("Campus.Learning.VoiceRecognition.TTextToSpeech")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TTextToSpeech : ITTextToSpeech, IObjectSafety
    {
        #region IObjectSafety Members
        const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        const int S_OK = 0;

        /// <summary>
        /// Reports both flags as supported and enabled for any riid and always returns S_OK.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions =    INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            return S_OK;
        }

        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return S_OK;
        }
        #endregion

        /// <summary>
        /// Базовый Url
        /// </summary>
        public String BaseUrl = "http://translate.google.ru/translate_tts?ie=UTF-8&tl=ru&total=1&idx=0&textlen=7&prev=input&q=";

        /// <summary>
        /// Максимальная длинна озвучиваемого сообщения(сплиттит на кусках по мере необходимости)
        /// </summary>
        public int MaxLength = 100;

        /// <summary>
        /// Остановить озвучку
        /// </summary>
        public void Stop()
        {
            // Stopping raises PlaybackStopped, which releases the wait in innerPlay; the null then
            // makes innerPlay skip the remaining chunks.
            if (waveOut != null)
            {
                waveOut.Stop();
                waveOut = null;
            }
        }

        /// <summary>
        /// Возникает в случае ошибки в момент озвучки сообщения
        /// </summary>
        public event onError OnError;

        /// <summary>
        /// Асинхронно озвучить переданный текст
        /// </summary>
        /// <param name="Text"></param>
        public void PlayAsync(string Text)
        {
            // Calls made while a Play is running are ignored.
            if (!IsPlaying)
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback((object state) => Play(Text)));
        }

        /// <summary>
        /// Синхронно озвучить переданный текст
        /// </summary>
        /// <param name="Text"></param>
        public void Play(string Text)
        {
            // Network, decoding or null-text failures are reported through OnError, prefixed with
            // rsStrings.PlaySoundError; the finally resets IsPlaying so PlayAsync works again.
            try
            {
                IsPlaying = true;
                var splittedText = SplitText(Text);
                innerPlay(splittedText);
            }
            catch (Exception Ex)
            {
                GenerateOnError(rsStrings.PlaySoundError + Ex.Message);
            }
            finally
            {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Вызов события OnError 
        /// </summary>
        /// <param name="Message"></param>
        private void GenerateOnError(String Message)
        {
            // Does nothing when no handler is subscribed.
            if (OnError != null)
                OnError(Message);
        }

        /// <summary>
        /// IsPlaying gates PlayAsync; waveOut holds the device of the chunk now playing and is
        /// shared with Stop.
        /// </summary>
        private bool IsPlaying = false;
        NAudio.Wave.WaveOut waveOut;

        private void innerPlay(List<string> items)
        {
            WaveCallbackInfo waveCallbackInfo = WaveCallbackInfo.FunctionCallback();

            foreach (var item in items)
            {
                String Url = BaseUrl + HttpUtility.UrlEncode(item);

                WebRequest req = HttpWebRequest.Create(Url);

                using (var resp = req.GetResponse())
                using (var str = resp.GetResponseStream())
                using (var ms = new System.IO.MemoryStream())
                {
                    // Buffers the whole response 1024 bytes at a time, then rewinds so the MP3
                    // reader starts at the beginning.
                    using (BinaryReader br = new BinaryReader(str))
                    {
                        byte[] buf = br.ReadBytes(1024);
                        while (buf.Length > 0)
                        {
                            ms.Write(buf, 0, buf.Length);
                            buf = br.ReadBytes(1024);
                        }
                        ms.Seek(0, SeekOrigin.Begin);
                    }

                    using (Mp3FileReader mp3Stream = new Mp3FileReader(ms))
                    using (WaveChannel32 st = new WaveChannel32(mp3Stream))
                    using (waveOut = new WaveOut(waveCallbackInfo))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        // If this stays true, WaveChannel32 pads with silence without end,
                        // playback never stops and WaitOne would block forever.
                        st.PadWithZeroes = false;
                        waveOut.PlaybackStopped += (sender, args) => { mre.Set(); };
                        waveOut.Init(st);
                        waveOut.Play();
                        // Blocks until the chunk ends or Stop halts it.
                        mre.WaitOne();
                    }

                    // A null here means Stop ran, so the rest of the chunks are dropped.
                    if (waveOut == null)
                        return;
                    waveOut = null;
                }
            }
        }

        /// <summary>
        /// Сплиттит переданный текст на куски MaxLength-длиной
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private List<string> SplitText(string text)
        {
            List<string> Result = new List<string>();
            char[] charsToTrim = { '.', '!', '?', ',', '-', ';', ':', ' ' };
            // Delimiters are tried in list order, not by position, and the chosen one is dropped.
            // With MaxLength 10, "Hello. World again now" gives "Hello". The remaining "World
            // again now" then gives "World" and "again now".
            while (MaxLength < text.Length)
            {
                int pos = -1;
                int i = 0;
                while (pos == -1 && i < charsToTrim.Length)
                    pos = text.Substring(0, MaxLength).LastIndexOf(charsToTrim[i++]);
                if (pos == -1)
                    pos = MaxLength;
                Result.Add(text.Substring(0, pos).Trim());
                text = text.Substring(pos + 1, text.Length - pos - 1).Trim();
            }
            // The remainder is always added, so empty text yields one empty string.
            Result.Add(text);
            return Result;
        }

    }
}
