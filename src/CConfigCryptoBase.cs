/*
 * Adds a 4-byte length prefix to data before a subclass's EncryptData runs, and reads it back
 * after DecryptData to cut the result to its original size. Every public overload wraps its input
 * in CConfigCryptoData and goes through EncryptDataPrv or DecryptDataPrv. Those methods call
 * EncryptDataInternal or DecryptDataInternal, which hold the framing logic. The caught errors and
 * a bad length prefix come back as null, not as exceptions.
 */
using System;
using System.Security.Cryptography;

namespace Telviro.Common.Base.Utils
{
	public abstract class CConfigCryptoBase
	{
		public CConfigCryptoData	EncryptString(string i_sInputData)
		{
			CConfigCryptoData	oConfigCryptoData	= new CConfigCryptoData(i_sInputData);
			return this.EncryptDataPrv(oConfigCryptoData);
		}
		public CConfigCryptoData	EncryptHexString(string i_sInputData)
		{
			CConfigCryptoData	oConfigCryptoData	= new CConfigCryptoData(i_sInputData, true);
			return this.EncryptDataPrv(oConfigCryptoData);
		}
		public CConfigCryptoData	Encrypt(byte[] i_oInputBuffer)
		{
			CConfigCryptoData	oConfigCryptoData	= new CConfigCryptoData(i_oInputBuffer);
			return this.EncryptDataPrv(oConfigCryptoData);
		}
		public CConfigCryptoData	Encrypt(CConfigCryptoData i_oInputData)
		{
			return this.EncryptDataPrv(i_oInputData);
		}
		public string	EncryptStringToString(string i_sInputData, bool i_bLow)
		{
			CConfigCryptoData	oConfigCryptoData	= this.EncryptString(i_sInputData);
			// A null here means the subclass's EncryptData threw OverflowException; any other
			// exception from it propagates.
			if (oConfigCryptoData == null)
				return null;
			return oConfigCryptoData.GetHexString(i_bLow);
		}
		public string	DecryptStringToString(string i_sInputData)
		{
			CConfigCryptoData	oConfigCryptoData	= this.Decrypt(i_sInputData);
			if (oConfigCryptoData == null)
				return null;
			return oConfigCryptoData.p_sString;
		}
		public CConfigCryptoData	Decrypt(string i_sHexString)
		{
			CConfigCryptoData	oConfigCryptoData	= new CConfigCryptoData(i_sHexString, true);
			return this.DecryptDataPrv(oConfigCryptoData);
		}
		public CConfigCryptoData	Decrypt(byte[] i_oInputBuffer)
		{
			CConfigCryptoData	oConfigCryptoData	= new CConfigCryptoData(i_oInputBuffer);
			return this.DecryptDataPrv(oConfigCryptoData);
		}
		public CConfigCryptoData	Decrypt(CConfigCryptoData i_oInputData)
		{
			return this.DecryptDataPrv(i_oInputData);
		}
		private CConfigCryptoData	EncryptDataPrv(CConfigCryptoData i_oInputData)
		{
			if (i_oInputData == null)
				return null;
			// Null input returns null before the cipher is reached, and a null cipher result also
			// returns null.
			byte[]	oOutputBuffer	= this.EncryptDataInternal(i_oInputData.p_oBuffer);
			if (oOutputBuffer == null)
				return null;
			return new CConfigCryptoData(oOutputBuffer);
		}
		private CConfigCryptoData	DecryptDataPrv(CConfigCryptoData i_oInputData)
		{
			if (i_oInputData == null)
				return null;
			byte[]	oOutputBuffer	= this.DecryptDataInternal(i_oInputData.p_oBuffer);
			if (oOutputBuffer == null)
				return null;
			return new CConfigCryptoData(oOutputBuffer);
		}
		private byte[]	EncryptDataInternal(byte[] i_oInputData)
		{
			int	nLength	= 0;
			if (i_oInputData != null)
				nLength	= i_oInputData.Length;
			// Example: 10 input bytes give a 14-byte buffer, with bytes 0–3 holding 10 in
			// BitConverter's machine byte order and bytes 4–13 holding the data; null input
			// encrypts just the prefix, which holds 0.
			byte[]	oDataToEncrypt	= new byte[nLength + 4];
			// Velikost dat pro zašifrování.
			byte[]	oLength	= BitConverter.GetBytes(nLength);
			oLength.CopyTo(oDataToEncrypt, 0);
			// Kopirování dat.
			if (i_oInputData != null)
				i_oInputData.CopyTo(oDataToEncrypt, 4);
			try
			{
				return this.EncryptData(oDataToEncrypt);
			}
			catch (OverflowException)
			{
				// Chyba při šifrování.
				return null;
			}
		}
		private byte[]	DecryptDataInternal(byte[] i_oInputData)
		{
			// A null buffer returns null at once, so DecryptData never sees null.
			if (i_oInputData == null)
				return null;
			byte[]	oDecryptedData	= null;
			try
			{
				// OverflowException, and a cipher error such as data that is not whole blocks, give
				// null.
				oDecryptedData	= this.DecryptData(i_oInputData);
			}
			catch (OverflowException)
			{
				// Chyba pri desifrovani.
				return null;
			}
			catch (CryptographicException)
			{
				// Chyba pri desifrovani.
				return null;
			}
			// Nemůže se stát, ale kontroluji.
			if (oDecryptedData.Length < 4)
			{
				// Chyba pri desifrovani.
				return null;
			}
			// Odsifrovani velikosti dat.
			int	nLength	= BitConverter.ToInt32(oDecryptedData, 0);
			// Nesmí se stát, že poadviší přesáhne velikost dekryptovaného pole.
			if (nLength > oDecryptedData.Length - 4)
			{
				// Chyba pri desifrovani.
				return null;
			}
			// Zase něco, co nemůže nastat, ale kontroluji.
			if (nLength < 0)
			{
				// Chyba pri desifrovani.
				return null;
			}
			// Example: if decryption yields 16 bytes whose prefix reads 10, bytes 4–13 are
			// returned and the last 2 are dropped, so a subclass cipher may pad its output.
			byte[]	oOutputBuffer	= new byte[nLength];
			// Kopirovani dešifrovaných dat.
			Array.Copy(oDecryptedData, 4, oOutputBuffer, 0, nLength);
			return oOutputBuffer;
		}
		/// <summary>
		/// Whatever DecryptData gets back from this output must start with the same 4 prefix bytes
		/// and be at least as long as the input, or decryption returns null.
		/// </summary>
		protected abstract byte[]	EncryptData(byte[] i_oInputData);
		protected abstract byte[]	DecryptData(byte[] i_oInputData);
	}
}
