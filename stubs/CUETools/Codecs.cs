// Stand-in for CUETools.Codecs (not served): the WAV reader and audio buffer that 030 TSentenceRecognizer calls
// (WAVReader(path, stream), PCM, Read(buffer, -1); AudioBuffer(reader, size)). Reads PCM WAV (8/16/24 bit).
using System;
using System.IO;
using System.Text;

namespace CUETools.Codecs
{
    /// <summary>
    /// Параметры PCM: разрядность, число каналов, частота.
    /// </summary>
    public class AudioPCMConfig
    {
        public AudioPCMConfig(int bitsPerSample, int channelCount, int sampleRate)
        {
            BitsPerSample = bitsPerSample;
            ChannelCount = channelCount;
            SampleRate = sampleRate;
        }

        public int BitsPerSample { get; private set; }
        public int ChannelCount { get; private set; }
        public int SampleRate { get; private set; }
        public int BlockAlign { get { return ChannelCount * ((BitsPerSample + 7) / 8); } }
    }

    /// <summary>
    /// Буфер отсчетов: Samples[отсчет, канал], Length - число отсчетов в буфере.
    /// </summary>
    public class AudioBuffer
    {
        public AudioBuffer(WAVReader source, int size)
        {
            PCM = source.PCM;
            Size = size;
            Samples = new int[size, PCM.ChannelCount];
        }

        public AudioPCMConfig PCM { get; private set; }
        public int Size { get; private set; }
        public int[,] Samples { get; private set; }
        public int Length { get; internal set; }
    }

    /// <summary>
    /// Чтение PCM из WAV (RIFF): заголовок fmt, затем отсчеты блока data.
    /// </summary>
    public class WAVReader
    {
        private readonly BinaryReader reader;
        private long remaining;

        public WAVReader(string path, Stream IO)
        {
            reader = new BinaryReader(IO ?? File.OpenRead(path));
            if (Tag(reader) != "RIFF")
                throw new InvalidDataException("Не WAV: нет заголовка RIFF.");
            reader.ReadInt32();
            if (Tag(reader) != "WAVE")
                throw new InvalidDataException("Не WAV: нет метки WAVE.");
            while (true)
            {
                string tag = Tag(reader);
                int size = reader.ReadInt32();
                if (tag == "fmt ")
                {
                    short format = reader.ReadInt16();
                    short channels = reader.ReadInt16();
                    int rate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    short bits = reader.ReadInt16();
                    if (format != 1 && format != -2)
                        throw new InvalidDataException("Поддерживается только PCM.");
                    reader.ReadBytes(size - 16 + (size & 1));
                    PCM = new AudioPCMConfig(bits, channels, rate);
                }
                else if (tag == "data")
                {
                    if (PCM == null)
                        throw new InvalidDataException("Блок data до блока fmt.");
                    // размер data мог остаться незаполненным (запись не закрыта): читается до конца потока
                    remaining = size > 0 ? size : long.MaxValue;
                    break;
                }
                else
                {
                    reader.ReadBytes(size + (size & 1));
                }
            }
        }

        public AudioPCMConfig PCM { get; private set; }

        /// <summary>
        /// Читает в буфер до maxLength отсчетов (-1 - сколько поместится); возвращает число прочитанных.
        /// </summary>
        public int Read(AudioBuffer buff, int maxLength)
        {
            int count = maxLength < 0 ? buff.Size : Math.Min(maxLength, buff.Size);
            int bytes = (PCM.BitsPerSample + 7) / 8;
            int read = 0;
            while (read < count && remaining >= PCM.BlockAlign)
            {
                byte[] frame = reader.ReadBytes(PCM.BlockAlign);
                if (frame.Length < PCM.BlockAlign)
                {
                    remaining = 0;
                    break;
                }
                remaining -= PCM.BlockAlign;
                for (int ch = 0; ch < PCM.ChannelCount; ch++)
                {
                    int offset = ch * bytes;
                    int value;
                    if (bytes == 1)
                        value = frame[offset] - 128;
                    else if (bytes == 2)
                        value = BitConverter.ToInt16(frame, offset);
                    else
                        value = (frame[offset] | frame[offset + 1] << 8 | (sbyte)frame[offset + 2] << 16);
                    buff.Samples[read, ch] = value;
                }
                read++;
            }
            buff.Length = read;
            return read;
        }

        private static string Tag(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }
    }
}
