using System;
using System.IO;
using System.Text;

namespace DPFLite
{
	// Token: 0x0200000B RID: 11
	internal class clsWaveStream
	{
		// Token: 0x040000C8 RID: 200
		private const short AUDIO_TAGFORAMT_PCM = 1;

		// Token: 0x040000C9 RID: 201
		private const short AUDIO_NUM_CHANNELS = 2;

		// Token: 0x040000CA RID: 202
		private const int AUDIO_SAMPLE_RATE_16K = 16000;

		// Token: 0x040000CB RID: 203
		private const short AUDIO_BLOCK_ALIGN = 4;

		// Token: 0x040000CC RID: 204
		private const short AUDIO_BITS_PER_SAMPLE = 16;

		// Token: 0x040000CD RID: 205
		public short wFormatTag;

		// Token: 0x040000CE RID: 206
		public short nChannels;

		// Token: 0x040000CF RID: 207
		public int nSamplesPerSec;

		// Token: 0x040000D0 RID: 208
		public int nAvgBytesPerSec;

		// Token: 0x040000D1 RID: 209
		public short nBlockAlign;

		// Token: 0x040000D2 RID: 210
		public short wBitsPerSample;

		// Token: 0x0600009F RID: 159 RVA: 0x000064D4 File Offset: 0x000046D4
		public bool isValidAudioStream(string sPath)
		{
			// Throws if the path is missing or cannot be opened for reading. Nothing in this
			// method catches that.
			FileStream fileStream = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.Read);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			// Offset 20 is the 12-byte RIFF header plus the 4-byte "fmt " id and 4-byte chunk
			// size. This assumes the format chunk comes first; the layout is not checked.
			fileStream.Position = 20L;
			this.wFormatTag = binaryReader.ReadInt16();
			this.nChannels = binaryReader.ReadInt16();
			this.nSamplesPerSec = binaryReader.ReadInt32();
			this.nAvgBytesPerSec = binaryReader.ReadInt32();
			this.nBlockAlign = binaryReader.ReadInt16();
			// The six reads take 16 bytes and leave the stream at offset 36.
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
			// Sample rate and byte rate are not tested, so any rate passes. Block align 4 equals 2
			// channels × 16 bits / 8.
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

		// Token: 0x060000A0 RID: 160 RVA: 0x00006644 File Offset: 0x00004844
		private string ReadChunk(BinaryReader reader)
		{
			// Near the end of the stream Read may fill fewer than 4 bytes. The unfilled bytes stay
			// zero in the returned string.
			byte[] array = new byte[4];
			reader.Read(array, 0, array.Length);
			return Encoding.ASCII.GetString(array);
		}
	}
}
