using System;
using System.IO;
using System.Text;

namespace DevAge.IO
{
	/// <summary>
	/// Writes and reads simple values on a stream: an Int32 as 4 little-endian bytes, a string as
	/// its byte length (Int32) followed by its bytes in the given encoding.
	/// </summary>
	public static class StreamPersistence
	{
		public static void Write(Stream p_Stream, int p_Value)
		{
			p_Stream.Write(BitConverter.GetBytes(p_Value), 0, 4);
		}

		public static int ReadInt32(Stream p_Stream)
		{
			byte[] buffer = new byte[4];
			if (p_Stream.Read(buffer, 0, 4) != 4)
				throw new EndOfStreamException();
			return BitConverter.ToInt32(buffer, 0);
		}

		public static void Write(Stream p_Stream, string p_Value, Encoding p_Encoding)
		{
			byte[] buffer = p_Encoding.GetBytes(p_Value);
			Write(p_Stream, buffer.Length);
			p_Stream.Write(buffer, 0, buffer.Length);
		}

		public static string ReadString(Stream p_Stream, Encoding p_Encoding)
		{
			byte[] buffer = new byte[ReadInt32(p_Stream)];
			if (p_Stream.Read(buffer, 0, buffer.Length) != buffer.Length)
				throw new EndOfStreamException();
			return p_Encoding.GetString(buffer);
		}
	}
}
