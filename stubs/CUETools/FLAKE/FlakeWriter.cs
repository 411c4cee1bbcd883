// Stand-in for CUETools.Codecs.FLAKE (not served): the FLAC writer that 030 TSentenceRecognizer calls
// (FlakeWriter(path, stream, pcm), Write(buffer), Close()). It writes valid FLAC without compression:
// STREAMINFO, then frames of 4096 samples with VERBATIM subframes (header CRC-8, frame CRC-16).
using System;
using System.Collections.Generic;
using System.IO;

namespace CUETools.Codecs.FLAKE
{
    public class FlakeWriter
    {
        private const int BlockSize = 4096;
        private readonly Stream output;
        private readonly AudioPCMConfig pcm;
        private readonly List<int[]> pending = new List<int[]>();
        private readonly MemoryStream frames = new MemoryStream();
        private long totalSamples;
        private int frameNumber;

        public FlakeWriter(string path, Stream IO, AudioPCMConfig pcm)
        {
            this.output = IO ?? File.Create(path);
            this.pcm = pcm;
        }

        public void Write(AudioBuffer buff)
        {
            for (int i = 0; i < buff.Length; i++)
            {
                var sample = new int[pcm.ChannelCount];
                for (int ch = 0; ch < pcm.ChannelCount; ch++)
                    sample[ch] = buff.Samples[i, ch];
                pending.Add(sample);
                if (pending.Count == BlockSize)
                    WriteFrame();
            }
        }

        public void Close()
        {
            if (pending.Count > 0)
                WriteFrame();
            var header = new BitWriter();
            header.WriteBytes(new[] { (byte)'f', (byte)'L', (byte)'a', (byte)'C' });
            header.Write(1, 1);              // последний блок метаданных
            header.Write(0, 7);              // STREAMINFO
            header.Write(34, 24);
            header.Write(BlockSize, 16);     // минимальный размер блока
            header.Write(BlockSize, 16);     // максимальный
            header.Write(0, 24);             // размеры кадров неизвестны
            header.Write(0, 24);
            header.Write(pcm.SampleRate, 20);
            header.Write(pcm.ChannelCount - 1, 3);
            header.Write(pcm.BitsPerSample - 1, 5);
            header.Write(totalSamples >> 32, 4);
            header.Write(totalSamples & 0xFFFFFFFF, 32);
            header.WriteBytes(new byte[16]);  // MD5 не вычисляется
            byte[] bytes = header.ToArray();
            output.Write(bytes, 0, bytes.Length);
            frames.WriteTo(output);
            output.Flush();
        }

        private void WriteFrame()
        {
            var frame = new BitWriter();
            frame.Write(0x3FFE, 14);          // синхрокод
            frame.Write(0, 1);
            frame.Write(0, 1);                // кадры постоянного размера
            frame.Write(7, 4);                // размер блока: 16 бит (размер - 1) после номера кадра
            frame.Write(0, 4);                // частота из STREAMINFO
            frame.Write(pcm.ChannelCount - 1, 4);
            frame.Write(0, 3);                // разрядность из STREAMINFO
            frame.Write(0, 1);
            frame.WriteBytes(Utf8Number(frameNumber++));
            frame.Write(pending.Count - 1, 16);
            frame.WriteBytes(new[] { Crc8(frame.ToArray()) });
            for (int ch = 0; ch < pcm.ChannelCount; ch++)
            {
                frame.Write(0, 1);
                frame.Write(1, 6);            // VERBATIM
                frame.Write(0, 1);
                foreach (int[] sample in pending)
                    frame.Write(sample[ch] & ((1L << pcm.BitsPerSample) - 1), pcm.BitsPerSample);
            }
            frame.AlignToByte();
            byte[] data = frame.ToArray();
            ushort crc = Crc16(data);
            frames.Write(data, 0, data.Length);
            frames.WriteByte((byte)(crc >> 8));
            frames.WriteByte((byte)crc);
            totalSamples += pending.Count;
            pending.Clear();
        }

        private static byte[] Utf8Number(int value)
        {
            if (value < 0x80)
                return new[] { (byte)value };
            var bytes = new List<byte>();
            int rest = value;
            while (true)
            {
                bytes.Insert(0, (byte)(0x80 | (rest & 0x3F)));
                rest >>= 6;
                int count = bytes.Count + 1;
                if (rest < (1 << (7 - count)))
                {
                    bytes.Insert(0, (byte)((0xFF << (8 - count)) | rest));
                    return bytes.ToArray();
                }
            }
        }

        private static byte Crc8(byte[] data)
        {
            int crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x80) != 0 ? ((crc << 1) ^ 0x07) & 0xFF : (crc << 1) & 0xFF;
            }
            return (byte)crc;
        }

        private static ushort Crc16(byte[] data)
        {
            int crc = 0;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x8005) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return (ushort)crc;
        }

        /// <summary>
        /// Запись битов старшими вперед.
        /// </summary>
        private class BitWriter
        {
            private readonly List<byte> bytes = new List<byte>();
            private int current;
            private int used;

            public void Write(long value, int bits)
            {
                for (int i = bits - 1; i >= 0; i--)
                {
                    current = (current << 1) | (int)((value >> i) & 1);
                    if (++used == 8)
                    {
                        bytes.Add((byte)current);
                        current = 0;
                        used = 0;
                    }
                }
            }

            public void WriteBytes(byte[] data)
            {
                foreach (byte b in data)
                    Write(b, 8);
            }

            public void AlignToByte()
            {
                if (used > 0)
                    Write(0, 8 - used);
            }

            public byte[] ToArray()
            {
                return bytes.ToArray();
            }
        }
    }
}
