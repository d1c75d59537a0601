/*
 * Encrypts and decrypts byte arrays with DES, using either shared built-in key and IV bytes or
 * copies of caller-supplied ones. EncryptData and DecryptData each get a CryptoStream from
 * CreateCryptoStream, which also returns the transform so it can be disposed after the stream.
 * Padding is switched off in the algorithm, so EncryptData pads the input with zero bytes itself
 * and DecryptData returns those bytes unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;

#region CConfigCryptoDES --> http://msdn.microsoft.com/en-us/library/system.security.cryptography.des.aspx
namespace Telviro.Common.Base.Utils {
	public class CConfigCryptoDES : CConfigCryptoBase {
		#region DES static parameters
		private static readonly byte[] def_narrDefaultKey = {0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88};
		private static readonly byte[] def_narrDefaultIV = {0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF};
		#endregion //DES static parameters

		#region Fields
		private readonly byte[] m_oKey;
		private readonly byte[] m_oIV;
		#endregion //Fields

		#region Constructors
		/// <summary>
		/// Both fields point at the static arrays, so every instance built this way shares the same
		/// key and IV arrays.
		/// </summary>
		public CConfigCryptoDES() {
			m_oKey = def_narrDefaultKey;
			m_oIV = def_narrDefaultIV;
		}

		/// <summary>
		/// Copies both arrays, so later changes the caller makes to its own arrays do not reach
		/// this instance.
		/// </summary>
		public CConfigCryptoDES(byte[] i_oKey, byte[] i_oIV) {
			m_oKey = new byte[i_oKey.Length];
			m_oIV = new byte[i_oIV.Length];
			i_oKey.CopyTo(m_oKey, 0);
			i_oIV.CopyTo(m_oIV, 0);
		}
		#endregion //Constructors

		#region Protected Methods
		protected override byte[] EncryptData(byte[] i_oInputData) {
			CUfxAssert.IsNotNull(i_oInputData);

			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = CreateCryptoStream(msEncrypt, true, out ICryptoTransform oTransform);
			csEncrypt.Write(i_oInputData, 0, i_oInputData.Length);
			//Padding
			int nDataLength = i_oInputData.Length;
			// With PaddingMode.None the transform accepts only whole 8-byte blocks: for a 13-byte
			// input nRest is 5, so 3 zero bytes are written and 16 bytes of ciphertext result.
			int nRest = nDataLength % 8; // DesBlockSize == 8
			if(nRest != 0) {
				byte[] narrPadding = new byte[8 - nRest];
				csEncrypt.Write(narrPadding, 0, 8 - nRest);
			}
			csEncrypt.FlushFinalBlock();

			// The ciphertext is read back before Dispose because disposing the CryptoStream also
			// closes the MemoryStream beneath it.
			msEncrypt.Seek(0, SeekOrigin.Begin);
			byte[] narrEncryptedData = new byte[msEncrypt.Length];
			msEncrypt.Read(narrEncryptedData, 0, (int)msEncrypt.Length);
			csEncrypt.Dispose();
			oTransform.Dispose();

			return narrEncryptedData;
		}

		protected override byte[] DecryptData(byte[] i_oInputData) {
			CUfxAssert.IsNotNull(i_oInputData);

			MemoryStream msDecrypt = new MemoryStream();
			msDecrypt.Write(i_oInputData, 0, i_oInputData.Length);
			msDecrypt.Flush();
			msDecrypt.Seek(0, SeekOrigin.Begin);
			CryptoStream csDecrypt = CreateCryptoStream(msDecrypt, false, out ICryptoTransform oTransform);

			// Without a padding mode the plaintext is as long as the ciphertext, so the buffer
			// takes the input length, and any zero bytes added by EncryptData stay at its end.
			byte[] narrBuffer = new byte[msDecrypt.Length];
			csDecrypt.Read(narrBuffer, 0, (int)msDecrypt.Length);
			csDecrypt.Dispose();
			oTransform.Dispose();

			return narrBuffer;
		}
		#endregion //Protected Methods

		#region Private Methods
		private CryptoStream CreateCryptoStream(Stream i_oStream, bool i_bEncrypt, out ICryptoTransform o_oTransform) {
			using DES desObj = new DESCryptoServiceProvider();
			desObj.Padding = PaddingMode.None;

			ICryptoTransform cryptoTransform;
			CryptoStreamMode eMode;
			if(i_bEncrypt) {
				cryptoTransform = desObj.CreateEncryptor(m_oKey, m_oIV);
				eMode = CryptoStreamMode.Write;
			}
			else {
				cryptoTransform = desObj.CreateDecryptor(m_oKey, m_oIV);
				eMode = CryptoStreamMode.Read;
			}

			CryptoStream oRetVal = new CryptoStream(i_oStream, cryptoTransform, eMode);
			o_oTransform = cryptoTransform;

			return oRetVal;
		}
		#endregion //Private Methods
	}
}
#endregion //CConfigCryptoDES
