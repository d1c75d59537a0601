/*
 * Offers two separate services. One is a password-keyed XOR encoding of text, written as four hex
 * digits per character. The other is RSA signing and verification of SHA-1 hashes, with signatures
 * carried as uppercase hex. The encoding chains its key: it starts from a 16-bit value derived
 * from the password, and each encoded character becomes the key for the next one. Decoding repeats
 * that chain exactly. The public encode and decode methods only forward to the static internals.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
  public class CEncrypt
  {
    public String EncodeText(
      String i_sPassword,
      String i_sPlainText)
    {
      return EncodeText_Internal(i_sPassword, i_sPlainText);
    }
    
    public String DecodeText(
      String i_sPassword,
      String i_sEncodedText)
    {
      return DecodeText_Internal(i_sPassword, i_sEncodedText);
    }
    
    
    public String Sign(String i_sText, String i_sPrivateKey)
    {
      CUfxAssert.IsNotNull(i_sText);
      CUfxAssert.IsNotNull(i_sPrivateKey);
      
      // UnicodeEncoding yields UTF-16 little-endian, two bytes per character. VerifySign must hash
      // with the same encoding or valid signatures will not match.
      UnicodeEncoding l_oEncoding = new UnicodeEncoding();
      Byte[] l_abyContent = l_oEncoding.GetBytes(i_sText);
      using RSACryptoServiceProvider l_oProvider = new RSACryptoServiceProvider(1024);
      // The XML key must include the private parameters, or SignHash cannot produce a signature.
      l_oProvider.FromXmlString(i_sPrivateKey);

      using SHA1Managed l_oHash = new SHA1Managed();
      Byte[] l_abyHashBuffer = l_oHash.ComputeHash(l_abyContent);

      Byte[] l_abySignature = l_oProvider.SignHash
        (
          l_abyHashBuffer,
          CryptoConfig.MapNameToOID("SHA1")
        );

      // Each byte becomes two uppercase hex digits, so a 128-byte signature turns into 256
      // characters.
      StringBuilder l_oTemp = new StringBuilder(512);
      foreach(Byte l_byTemp in l_abySignature)
      {
        l_oTemp.Append(l_byTemp.ToString("X2"));
      }

      String l_sSignature = l_oTemp.ToString();
      return l_sSignature;
    }
    
    public Boolean VerifySign(String i_sText, String i_sPublicKey, String i_sSignature)
    {
      CUfxAssert.IsNotNull(i_sText);
      CUfxAssert.IsNotNull(i_sPublicKey);
      CUfxAssert.IsNotNull(i_sSignature);
      
      UnicodeEncoding l_oEncoding = new UnicodeEncoding();
      Byte[] l_abyContent = l_oEncoding.GetBytes(i_sText);
      using RSACryptoServiceProvider l_oProvider = new RSACryptoServiceProvider(1024);
      l_oProvider.FromXmlString(i_sPublicKey);

      using SHA1Managed l_oHash = new SHA1Managed();
      Byte[] l_abyHashBuffer = l_oHash.ComputeHash(l_abyContent);

      // Hex pairs are turned back into bytes. An odd trailing character is dropped, and a non-hex
      // pair makes Byte.Parse throw.
      Int32 l_nDataLength = i_sSignature.Length / 2;
      Byte[] l_abySignature = new Byte[l_nDataLength];
      for(Int32 l_nIndex = 0; l_nIndex < l_nDataLength; ++l_nIndex)
      {
        String l_sTemp = i_sSignature.Substring(l_nIndex * 2, 2);
        Byte l_byTemp = Byte.Parse(l_sTemp, System.Globalization.NumberStyles.HexNumber);
        l_abySignature[l_nIndex] = l_byTemp;
      }

      // Returns false when the signature does not match the hash under this public key.
      Boolean l_bValid = l_oProvider.VerifyHash
        (
          l_abyHashBuffer,
          CryptoConfig.MapNameToOID("SHA1"),
          l_abySignature
        );

      return l_bValid;
    }
    
    private static String EncodeText_Internal(
      String i_sPassword,
      String i_sPlainText)
    {
      CUfxAssert.IsNotNull(i_sPassword);
      CUfxAssert.IsNotNull(i_sPlainText);
      
      UInt16 l_usCode = GenerateHashCode(i_sPassword);

      System.Text.StringBuilder l_oEncodedText = new System.Text.StringBuilder(i_sPlainText.Length * 4);

      for(Int32 l_nIndex = 0; l_nIndex < i_sPlainText.Length; ++l_nIndex)
      {
        UInt16 l_usCurrChar = i_sPlainText[l_nIndex];
        // With key 0x0085 and plain 'A' (0x0041), the result is 0x00C4, which is written as
        // "00C4".
        UInt16 l_usEncChar = (UInt16)(l_usCurrChar ^ l_usCode);

        l_oEncodedText.Append(l_usEncChar.ToString("X4"));
        // Chaining on the output means the same character encodes differently at different
        // positions.
        l_usCode = l_usEncChar;
      }
      return l_oEncodedText.ToString();
    }

    private static String DecodeText_Internal(
      String i_sPassword,
      String i_sEncodedText)
    {
      CUfxAssert.IsNotNull(i_sPassword);
      CUfxAssert.IsNotNull(i_sEncodedText);

      UInt16 l_usCode = GenerateHashCode(i_sPassword);
      try
      {
        // Four hex digits per character; any leftover characters at the end are ignored.
        Int32 l_nLength = i_sEncodedText.Length / 4;

        System.Text.StringBuilder l_oPlainText = new System.Text.StringBuilder(l_nLength);

        for(Int32 l_nIndex = 0; l_nIndex < l_nLength; ++l_nIndex)
        {
          String l_sTemp = i_sEncodedText.Substring(l_nIndex * 4, 4);
          UInt16 l_usEncCh = UInt16.Parse(l_sTemp, System.Globalization.NumberStyles.HexNumber);
          UInt16 l_usCh = (UInt16)(l_usEncCh ^ l_usCode);
          String l_sCh = ((Char)l_usCh).ToString();
          l_oPlainText.Append(l_sCh);
          // The key becomes the encoded value, not the decoded one, which mirrors the encoder's
          // chain.
          l_usCode = l_usEncCh;

        }
        return l_oPlainText.ToString();
      }
      catch (Exception )
      {
      }
      // Any parse failure in the loop is swallowed and the method returns null instead of
      // throwing.
      return null;
    }

    /// <summary>
    /// XORs all characters together, adds the length with 16-bit wraparound, and then sets bit
    /// 0x80. For "ab": 0x61 ^ 0x62 = 0x03, plus 2 gives 0x05, and OR 0x80 gives 0x85.
    /// </summary>
    private static UInt16 GenerateHashCode(String i_sText)
    {
      UInt16 l_usCode = 0x0000;
      for(Int32 l_nIndex = 0; l_nIndex < i_sText.Length; ++l_nIndex)
      {
        UInt16 l_usCurrChar = i_sText[l_nIndex];
        l_usCode ^= l_usCurrChar;
      }
      l_usCode += (UInt16)i_sText.Length;
      l_usCode |= 0x0080;
      return l_usCode;
    }
  }
}
