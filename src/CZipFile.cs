using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Telviro.Common.Base.Utils
{
	/// <summary>
	/// class CZipFile,by which we can compress or decompress the file
	/// </summary>
	public class CZipFile
	{
		/// <summary>
		/// This is a compress function, this function uses ZipFile.dll
		/// </summary>
		/// <param name="i_sInputFilePath">It's the path of you want to compress file</param>
		/// <param name="i_sOutputFilePath">The directory of the compressed file</param>
		/// <param name="i_sCompressedFileName">The file name of the compressed file</param>
		/// <returns>Success return 0</returns>
		[DllImport("ZIPFILE.dll", EntryPoint = "ZIP_Compress", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern int ZIP_Compress(string i_sInputFilePath,
			string i_sOutputFilePath,
			string i_sCompressedFileName);

		/// <summary>
		/// This is a decompress function,this function uses ZipFile.dll
		/// </summary>
		/// <param name="i_sInputFilePath">It's the path of you want to decompress file</param>
		/// <param name="i_sOutputPath">The directory of decompress file</param>
		/// <param name="o_oFileName">The file name of decompress file</param>
		/// <returns>Success return 0</returns>
		[DllImport("ZIPFILE.dll", EntryPoint = "ZIP_Decompress", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		private static extern int ZIP_Decompress(string i_sInputFilePath,
			string i_sOutputPath,
			[MarshalAs(UnmanagedType.LPArray)] byte[] o_oFileName);

		/// <summary>
		/// Only a return of 0 counts as success, and any other native code becomes false. Strings
		/// are marshalled as ANSI, so path characters outside the system code page may not pass
		/// through unchanged.
		/// </summary>
		public bool Compress(string i_sInputFilePath, string i_sOutputFilePath, string i_sCompressedFileName)
		{
			if (ZIP_Compress(i_sInputFilePath, i_sOutputFilePath, i_sCompressedFileName) == 0)
				return true;
			else
				return false;
		}

		public bool Decompress(string i_sInputFilePath, string i_sOutputPath, out string o_sFileName)
		{
			// The native call writes the file name into this fixed 256-byte buffer. Its length is
			// not passed to ZIP_Decompress.
			byte[] narrFileName = new byte[256];
			int nRet = ZIP_Decompress(i_sInputFilePath, i_sOutputPath, narrFileName);
			// Trailing NUL bytes from the unused part of the buffer are trimmed, and ASCII
			// decoding turns bytes above 0x7F into '?'. o_sFileName is set even when nRet signals
			// failure.
			o_sFileName = Encoding.ASCII.GetString(narrFileName).TrimEnd(new char[] { '\0' });

			if (nRet == 0)
				return true;
			else
				return false;
		}
	}
}
