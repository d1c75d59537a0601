/*
 * Tests of the config ciphers, the CConfigCryptoData conversions and CEncrypt. The round-trip
 * theory runs each cipher with its default key and with an explicit key and initial vector. It
 * uses a long Unicode text, a short text, hex and raw bytes, and checks that a text encrypted
 * under one key does not decrypt under the other. The failure cases expect null, not an exception.
 */
using System.Security.Cryptography;
using Telviro.Common.Base.Utils;
using Xunit;

namespace Telviro.Common.Base.Utils.Tests
{
	public class CryptoTests
	{
		/// <summary>
		/// Forty repeats give a text far longer than one cipher block, with non-ASCII letters to
		/// exercise the text encoding.
		/// </summary>
		private static readonly string def_sLongText = string.Concat(Enumerable.Repeat("Zażółć gęślą jaźń 0123456789 ", 40));

		public static IEnumerable<object[]> Ciphers()
		{
			// DES gets an 8-byte key and Triple DES a 24-byte one, each with an 8-byte initial
			// vector.
			yield return new object[] { new CConfigCryptoDES(), new CConfigCryptoDES(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }, new byte[8]) };
			yield return new object[] { new CConfigCryptoTripleDES(),
				new CConfigCryptoTripleDES(Enumerable.Range(40, 24).Select(n => (byte)n).ToArray(), new byte[8]) };
		}

		[Theory]
		[MemberData(nameof(Ciphers))]
		public void Cipher_RoundTripsStringsHexAndBytes(CConfigCryptoBase i_oDefault, CConfigCryptoBase i_oKeyed)
		{
			foreach (CConfigCryptoBase oCipher in new[] { i_oDefault, i_oKeyed })
			{
				string sEncrypted = oCipher.EncryptStringToString(def_sLongText, true);
				// With true the encrypted hex comes back in lower case.
				Assert.Equal(sEncrypted.ToLower(), sEncrypted);
				Assert.Equal(def_sLongText, oCipher.DecryptStringToString(sEncrypted));
				Assert.Equal("abc", oCipher.DecryptStringToString(oCipher.EncryptStringToString("abc", false)));

				CConfigCryptoData oHex = oCipher.EncryptHexString("00A1FF");
				// Hex input comes back in upper case after the round trip.
				Assert.Equal("00A1FF", oCipher.Decrypt(oHex.p_oBuffer).p_sHexString);
				byte[] narrBytes = Enumerable.Range(0, 77).Select(n => (byte)n).ToArray();
				Assert.Equal(narrBytes, oCipher.Decrypt(oCipher.Encrypt(narrBytes)).p_oBuffer);
			}
			string sDefault = i_oDefault.EncryptStringToString("abc", false);
			Assert.NotEqual(sDefault, i_oKeyed.EncryptStringToString("abc", false));
			// Decrypting under the wrong key yields null rather than wrong text or an exception.
			Assert.Null(i_oKeyed.DecryptStringToString(sDefault));
		}

		[Fact]
		public void Decrypt_OfBadHexGivesNull()
		{
			CConfigCryptoDES oCipher = new CConfigCryptoDES();
			Assert.Null(oCipher.DecryptStringToString("zz"));
			// Non-hex characters and an odd count of hex digits both give null, as does a null
			// buffer.
			Assert.Null(oCipher.DecryptStringToString("ABC"));
			Assert.Null(oCipher.Decrypt((byte[])null));
		}

		[Fact]
		public void CryptoData_ConvertsHexAndStrings()
		{
			// Hex input is read in either case; p_sHexString renders upper case and
			// GetHexString(true) lower case. An invalid digit leaves the buffer null, and an empty
			// string gives a null p_sString.
			CConfigCryptoData oData = new CConfigCryptoData("0a1B", true);
			Assert.Equal(new byte[] { 0x0A, 0x1B }, oData.p_oBuffer);
			Assert.Equal("0A1B", oData.p_sHexString);
			Assert.Equal("0a1b", oData.GetHexString(true));
			Assert.Null(new CConfigCryptoData("0g", true).p_oBuffer);
			Assert.Null(new CConfigCryptoData("").p_sString);
			Assert.Equal("łąka", new CConfigCryptoData("łąka").p_sString);
			Assert.Equal("łąka", new CConfigCryptoData("łąka").GetString(System.Text.Encoding.UTF8));
		}

		[Fact]
		public void EncodeText_DecodesWithTheSamePassword()
		{
			CEncrypt oEncrypt = new CEncrypt();
			string sEncoded = oEncrypt.EncodeText("secret", "Tekst źdźbła");
			// The encoded text has four characters per input character, here 4 × 12 = 48.
			Assert.Equal(4 * "Tekst źdźbła".Length, sEncoded.Length);
			Assert.Equal("Tekst źdźbła", oEncrypt.DecodeText("secret", sEncoded));
			Assert.NotEqual("Tekst źdźbła", oEncrypt.DecodeText("other", sEncoded));
			// A wrong password decodes to some other text, while input that is not valid encoded
			// text yields null.
			Assert.Null(oEncrypt.DecodeText("secret", "XYZW"));
		}

		[Fact]
		public void Sign_IsVerifiedOnlyForTheSameText()
		{
			using RSA oKey = RSA.Create(1024);
			CEncrypt oEncrypt = new CEncrypt();
			string sSignature = oEncrypt.Sign("signed text", oKey.ToXmlString(true));
			// A 1024-bit RSA signature is 128 bytes, so 256 characters means two characters per
			// byte.
			Assert.Equal(256, sSignature.Length);
			Assert.True(oEncrypt.VerifySign("signed text", oKey.ToXmlString(false), sSignature));
			Assert.False(oEncrypt.VerifySign("signed text!", oKey.ToXmlString(false), sSignature));
		}
	}
}
