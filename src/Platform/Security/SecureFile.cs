using System.IO;
using System.Text;

namespace Platform.Security
{
	/// <summary>
	/// The sealed form of a saved file: a header, the CRC-32 of the data, then the data deflated
	/// (zlib). Loaders take sealed and plain data alike.
	/// </summary>
	public static class SecureFile
	{
		private static readonly byte[] HEADER = Encoding.ASCII.GetBytes("SECF");

		public static bool IsEncrypted(byte[] a_data)
		{
			if (a_data == null || a_data.Length < HEADER.Length + 4)
			{
				return false;
			}
			for (int i = 0; i < HEADER.Length; ++i)
			{
				if (a_data[i] != HEADER[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The data of a sealed file; throws when it doesn't match its CRC.
		/// </summary>
		public static byte[] Decode(byte[] a_data)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(a_data, HEADER.Length, a_data.Length - HEADER.Length));
			int crc = reader.ReadInt32();
			byte[] data = Ionic.Zlib.ZlibStream.UncompressBuffer(reader.ReadBytes(a_data.Length - HEADER.Length - 4));
			if (new Ionic.Crc.CRC32().GetCrc32(new MemoryStream(data)) != crc)
			{
				throw new InvalidDataException("Sealed file does not match its CRC");
			}
			return data;
		}
	}
}
