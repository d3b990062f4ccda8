/*
 * Reads the format fields of a WAV file from their fixed header position, keeps them in public
 * fields, prints them to the console, and reports whether the file is 16-bit stereo PCM. Only the
 * file header is opened and read, not the sample data.
 */
using System;
using System.IO;
using System.Text;

namespace DPFLite
{
	internal class clsWaveStream
	{
		private const short AUDIO_TAGFORAMT_PCM = 1;

		private const short AUDIO_NUM_CHANNELS = 2;

		private const int AUDIO_SAMPLE_RATE_16K = 16000;

		private const short AUDIO_BLOCK_ALIGN = 4;

		private const short AUDIO_BITS_PER_SAMPLE = 16;

		public short wFormatTag;

		public short nChannels;

		public int nSamplesPerSec;

		public int nAvgBytesPerSec;

		public short nBlockAlign;

		public short wBitsPerSample;

		public bool isValidAudioStream(string sPath)
		{
			FileStream fileStream = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.Read);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			// Offset 20 skips the 12-byte RIFF header and the 8-byte "fmt " chunk header of a
			// canonical WAV file; the reads then follow WAVEFORMATEX order. A file shorter than 36
			// bytes makes a read throw.
			fileStream.Position = 20L;
			this.wFormatTag = binaryReader.ReadInt16();
			this.nChannels = binaryReader.ReadInt16();
			this.nSamplesPerSec = binaryReader.ReadInt32();
			this.nAvgBytesPerSec = binaryReader.ReadInt32();
			this.nBlockAlign = binaryReader.ReadInt16();
			this.wBitsPerSample = binaryReader.ReadInt16();
			Console.WriteLine(string.Concat(new object[]
			{
				"AudioFormat = ",
				this.wFormatTag,
				" NumChannels = ",
				this.nChannels
			}));
			Console.WriteLine(string.Concat(new object[]
			{
				"SampleRate = ",
				this.nSamplesPerSec,
				" ByteRate = ",
				this.nAvgBytesPerSec
			}));
			Console.WriteLine(string.Concat(new object[]
			{
				"BlockAlign = ",
				this.nBlockAlign,
				" BitsPerSample = ",
				this.wBitsPerSample
			}));
			binaryReader.Close();
			fileStream.Close();
			bool result;
			// Only format tag, channel count, block alignment and bit depth decide the result; a
			// 44.1 kHz 16-bit stereo PCM file passes just as a 16 kHz one does.
			if (this.wFormatTag != AUDIO_TAGFORAMT_PCM || this.nChannels != AUDIO_NUM_CHANNELS || this.nBlockAlign != AUDIO_BLOCK_ALIGN || this.wBitsPerSample != AUDIO_BITS_PER_SAMPLE)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Reads four bytes and returns them as an ASCII string, the size of a RIFF chunk id such
		/// as "RIFF" or "data".
		/// </summary>
		private string ReadChunk(BinaryReader reader)
		{
			byte[] array = new byte[4];
			reader.Read(array, 0, array.Length);
			return Encoding.ASCII.GetString(array);
		}
	}
}
