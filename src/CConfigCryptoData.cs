/*
 * Holds a byte buffer built from raw bytes, from a hex string, or from text in Encoding.Default,
 * and gives it back as bytes, hex or text. Every accessor returns null while the buffer is null.
 */
using System;
using System.Globalization;
using System.Text;
using Telviro.Common.Base.BasicTypes;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;

namespace Telviro.Common.Base.Utils {
	public class CConfigCryptoData {
		private readonly byte[] m_oBuffer;

		/// <summary>
		/// Keeps the caller's array itself rather than a copy, and p_oBuffer returns that same
		/// array.
		/// </summary>
		public CConfigCryptoData(byte[] i_oBuffer) {
			m_oBuffer = i_oBuffer;
		}
		public CConfigCryptoData(String i_sInputData, Boolean i_bIsHexString) {
			if(i_bIsHexString)
				m_oBuffer = ConvertHexStringToBuffer(i_sInputData);
			else {
				// An empty or null string leaves the buffer null instead of holding zero bytes.
				if(i_sInputData.IsNullOrEmpty())
					m_oBuffer = null;
				else
					m_oBuffer = Encoding.Default.GetBytes(i_sInputData);
			}
		}
		public CConfigCryptoData(String i_sInputData) : this(i_sInputData, false) {}

		public byte[] p_oBuffer
		{
			get
			{
				return m_oBuffer;
			}
		}
		public String p_sHexString
		{
			get
			{
				if(m_oBuffer == null)
					return null;

				return ConvertBufferToHexString(m_oBuffer, false);
			}
		}
		public String p_sString
		{
			get
			{
				if(m_oBuffer == null)
					return null;

				return Encoding.Default.GetString(m_oBuffer);
			}
		}

		public String GetHexString(Boolean i_bLow) {
			if(m_oBuffer == null)
				return null;

			return ConvertBufferToHexString(m_oBuffer, i_bLow);
		}
		public String GetString(Encoding i_oEncoding) {
			CUfxAssert.IsNotNull(i_oEncoding);

			if(m_oBuffer == null)
				return null;

			if(i_oEncoding == null)
				return null;

			return i_oEncoding.GetString(m_oBuffer);
		}

		/// <summary>
		/// BitConverter gives "0A-1F" for {0x0A, 0x1F}, so this returns "0A1F", or "0a1f" when
		/// i_bLow is set.
		/// </summary>
		private static String ConvertBufferToHexString(byte[] i_narrBuffer, bool i_bLow) {
			CUfxAssert.IsNotNull(i_narrBuffer);

			string l_sRetVal = BitConverter.ToString(i_narrBuffer);
			l_sRetVal = l_sRetVal.Replace("-", String.Empty);

			if(i_bLow)
				l_sRetVal = l_sRetVal.ToLower();

			return l_sRetVal;
		}
		/// <summary>
		/// Returns null for empty input, for odd length, and for any pair that does not parse, so
		/// it never yields a partly filled buffer.
		/// </summary>
		private static byte[] ConvertHexStringToBuffer(String i_sInputData) {
			if(i_sInputData.IsNullOrEmpty())
				return null;

			if(i_sInputData.Length % 2 == 1)
				return null;

			byte[] l_narrRetVal = new byte[i_sInputData.Length / 2];

			for(int i = 0; i < l_narrRetVal.Length; ++i)
				try {
					// Each pair of characters becomes one byte, so "0A1F" yields {0x0A, 0x1F}.
					l_narrRetVal[i] = byte.Parse(i_sInputData.Substring((i * 2), 2), NumberStyles.HexNumber);
				}
				catch {
					return null;
				}

			return l_narrRetVal;
		}
	}
}
