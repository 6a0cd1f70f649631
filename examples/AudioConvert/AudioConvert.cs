/*
 * Reads the input with FileRead in chunks of at most the reader's maxBufferSize and hands each
 * chunk to a FileWrite opened with the input's channels, rate and bit depth, until Read reports no
 * bytes. Durations and positions are in 100-ns units, hence the division by 1e7 to print seconds.
 */
using System;
using QuaviNor;

// Example of the reader and writer libraries: converts between WAV, MP3 and WMA by the file
// names' extensions, e.g. "mono AudioConvert.exe in.mp3 out.wav [kbps]".
static class AudioConvert
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: AudioConvert.exe INPUT OUTPUT [KBPS]");
            return 2;
        }
        // Without a third argument the writer gets 128 kbps; text that is not a non-negative
        // number makes uint.Parse throw and ends the program.
        uint kbps = args.Length > 2 ? uint.Parse(args[2]) : 128;
        FileRead reader = new FileRead();
        uint nAvgBytesPerSec, maxBufferSize, nSamplesPerSec;
        ushort nChannels, wBitsPerSample;
        reader.Open(args[0], out nAvgBytesPerSec, out nChannels, out nSamplesPerSec, out wBitsPerSample, out maxBufferSize);
        // A channel count of zero is taken as the reader's sign that the input could not be
        // opened.
        if (nChannels == 0)
        {
            Console.Error.WriteLine("cannot read " + args[0]);
            return 1;
        }
        Console.WriteLine("{0}: {1} Hz, {2}-bit, {3} channel(s), {4:0.000} s", args[0], nSamplesPerSec, wBitsPerSample, nChannels, reader.GetFileDuration() / 1e7);

        FileWrite writer = new FileWrite();
        writer.Open(args[1], nChannels, nSamplesPerSec, wBitsPerSample, kbps);
        byte[] buffer = new byte[maxBufferSize];
        long pos = 0;
        while (true)
        {
            int size = buffer.Length;
            // size goes in as the buffer's length and comes back as the bytes delivered; pos moves
            // on, so after the loop it holds the length written, printed in seconds.
            reader.Read(ref buffer, ref size, ref pos);
            if (size <= 0) break;
            writer.Write(buffer, size);
        }
        writer.Close();
        reader.Close();
        Console.WriteLine("{0}: {1:0.000} s written", args[1], pos / 1e7);
        return 0;
    }
}
