/*
 * Encrypts and decrypts byte arrays with TripleDES, using either the built-in 24-byte key and
 * 8-byte IV or copies of caller-supplied arrays. Each operation builds a CryptoStream over a
 * MemoryStream through CreateCryptoStream, reads the result back, then disposes the stream and the
 * transform. Since the algorithm's padding is off, EncryptData fills the input to a multiple of 8
 * bytes with zeros, and DecryptData returns blocks of the same total length, zeros included.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;

namespace Telviro.Common.Base.Utils {

	/// <summary>
	///		https://msdn.microsoft.com/en-us/library/system.security.cryptography.tripledes.aspx
	///	</summary>
	public class CConfigCryptoTripleDES : CConfigCryptoBase {
		#region TripleDES static parameters
		/// <summary>
		/// Built-in key, shared by every instance made with the parameterless constructor.
		/// </summary>
		private static readonly byte[] def_oDefaultKey =
			new byte[] {
				0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17,
				0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27,
				0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37
			};
		private static readonly byte[] def_oDefaultIV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
		#endregion //TripleDES static parameters
		#region Fields
		private readonly byte[] m_oKey;
		private readonly byte[] m_oIV;
		#endregion //Fields
		#region Constructors
		public CConfigCryptoTripleDES() {
			m_oKey = def_oDefaultKey;
			m_oIV = def_oDefaultIV;
		}
		/// <summary>
		/// The arrays are copied, so the instance does not depend on the caller keeping its own
		/// arrays unchanged.
		/// </summary>
		public CConfigCryptoTripleDES(byte[] i_oKey, byte[] i_oIV) {
			m_oKey = new byte[i_oKey.Length];
			m_oIV = new byte[i_oIV.Length];
			i_oKey.CopyTo(m_oKey, 0);
			i_oIV.CopyTo(m_oIV, 0);
		}
		#endregion //Constructors


		#region Protected Methods
		protected override byte[] EncryptData(byte[] i_oInputData) {
			CUfxAssert.IsNotNull(i_oInputData, "i_oInputData == null");

			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = CreateCryptoStream(msEncrypt, true, out ICryptoTransform oTransform);
			csEncrypt.Write(i_oInputData, 0, i_oInputData.Length);
			//Padding
			int nDataLength = i_oInputData.Length;
			// The TripleDES block is 8 bytes: a 20-byte input gives nRest 4, four zero bytes are
			// appended, and FlushFinalBlock then writes 24 bytes of ciphertext.
			int nRest = nDataLength % 8; // DesBlockSize == 8
			if(nRest != 0) {
				byte[] narrPadding = new byte[8 - nRest];
				csEncrypt.Write(narrPadding, 0, 8 - nRest);
			}
			csEncrypt.FlushFinalBlock();

			// The MemoryStream must be rewound and read before the CryptoStream is disposed,
			// because that disposal closes it.
			msEncrypt.Seek(0, SeekOrigin.Begin);
			byte[] narrEncryptedData = new byte[msEncrypt.Length];
			msEncrypt.Read(narrEncryptedData, 0, (int)msEncrypt.Length);
			// The stream is disposed first, and the transform it uses only after that.
			csEncrypt.Dispose();
			oTransform.Dispose();

			return narrEncryptedData;
		}

		protected override byte[] DecryptData(byte[] i_oInputData) {
			CUfxAssert.IsNotNull(i_oInputData, "i_oInputData == null");

			MemoryStream msDecrypt = new MemoryStream();
			msDecrypt.Write(i_oInputData, 0, i_oInputData.Length);
			msDecrypt.Flush();
			msDecrypt.Seek(0, SeekOrigin.Begin);
			CryptoStream csDecrypt = CreateCryptoStream(msDecrypt, false, out ICryptoTransform oTransform);

			// Plaintext length equals ciphertext length here, so the buffer is sized from the
			// input.
			byte[] narrBuffer = new byte[msDecrypt.Length];
			csDecrypt.Read(narrBuffer, 0, (int)msDecrypt.Length);
			csDecrypt.Dispose();
			oTransform.Dispose();

			return narrBuffer;
		}
		#endregion //Protected Methods

		#region Private Methods
		private CryptoStream CreateCryptoStream(Stream i_oStream, bool i_bEncrypt, out ICryptoTransform o_oTransform) {
			using TripleDES oAlg = new TripleDESCryptoServiceProvider();
			oAlg.Padding = PaddingMode.None;

			ICryptoTransform cryptoTransform;
			CryptoStreamMode eMode;
			if(i_bEncrypt) {
				cryptoTransform = oAlg.CreateEncryptor(m_oKey, m_oIV);
				eMode = CryptoStreamMode.Write;
			}
			else {
				cryptoTransform = oAlg.CreateDecryptor(m_oKey, m_oIV);
				eMode = CryptoStreamMode.Read;
			}

			CryptoStream oRetVal = new CryptoStream(i_oStream, cryptoTransform, eMode);
			o_oTransform = cryptoTransform;

			return oRetVal;
		}
		#endregion //Private Methods
	}
}
