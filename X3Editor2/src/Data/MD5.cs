/*
 * Wraps a 16-byte MD5 digest, computes one from a file or stream with the framework MD5 class, and
 * renders it as 32 uppercase hex digits.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace GALRALIX.Data
{
	public class MD5Checksum
	{
		byte[] m_data;

		public byte[] data { get { return m_data; } }

		public MD5Checksum(byte[] data)
		{
			// Any array whose length is not 16, the MD5 digest size, is rejected; an accepted
			// array is stored as given.
			if (data.Length != 16)
				throw new ArgumentException("Expected 16 bytes of data.");

			m_data = data;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(32);
			foreach(byte b in m_data)
			{
				sb.AppendFormat("{0:X2}", b);
			}
			return sb.ToString();
		}

		public static MD5Checksum CalculateFromFile(string fileName)
		{
			using (var stream = File.OpenRead(fileName))
			{
				return CalculateFromStream(stream);
			}
		}

		public static MD5Checksum CalculateFromStream(Stream stream)
		{
			using (var crypt = MD5.Create())
			{
				crypt.Initialize();
				return new MD5Checksum(crypt.ComputeHash(stream));
			}
		}

	}
}
