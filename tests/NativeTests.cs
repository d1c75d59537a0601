/*
 * Tests of CZipFile and CServiceInstall. The zip test round-trips a 100000-byte file through a
 * temporary directory that is deleted afterwards, and expects false for a missing input. The
 * service test installs a uniquely named service and expects a second install and a second removal
 * to fail.
 */
using Telviro.Common.Base.Utils;
using Xunit;

namespace Telviro.Common.Base.Utils.Tests
{
	public class NativeTests
	{
		[Fact]
		public void ZipFile_CompressesAndDecompressesAFile()
		{
			string sDir = Directory.CreateTempSubdirectory().FullName;
			string sOut = Directory.CreateDirectory(Path.Combine(sDir, "out")).FullName;
			try
			{
				string sInput = Path.Combine(sDir, "data.txt");
				// n % 251 gives bytes 0 to 250, repeating over the whole length.
				byte[] narrContent = Enumerable.Range(0, 100000).Select(n => (byte)(n % 251)).ToArray();
				File.WriteAllBytes(sInput, narrContent);
				CZipFile oZip = new CZipFile();
				Assert.True(oZip.Compress(sInput, sDir, "data.zip"));
				Assert.True(oZip.Decompress(Path.Combine(sDir, "data.zip"), sOut, out string sName));
				// Decompress reports the name of the file it restored, which is the original file
				// name.
				Assert.Equal("data.txt", sName);
				Assert.Equal(narrContent, File.ReadAllBytes(Path.Combine(sOut, sName)));

				Assert.False(oZip.Compress(Path.Combine(sDir, "missing.txt"), sDir, "missing.zip"));
			}
			finally
			{
				Directory.Delete(sDir, true);
			}
		}

		[Fact]
		public void ServiceInstall_InstallsAndRemovesOnce()
		{
			string sName = "TestService" + Guid.NewGuid().ToString("N");
			// The service runs /usr/bin/true; the dependencies are given as a comma-separated
			// string, or null for none.
			Assert.True(CServiceInstall.Install(sName, "Test service", "/usr/bin/true", "Tcpip,Dhcp"));
			Assert.False(CServiceInstall.Install(sName, "Test service", "/usr/bin/true", null));
			Assert.True(CServiceInstall.Remove(sName));
			Assert.False(CServiceInstall.Remove(sName));
		}
	}
}
