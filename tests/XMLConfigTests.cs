/*
 * Tests for CXMLConfigEx, which loads XML configuration from a file, a stream or a string and
 * reads typed values by path, and for CXMLConfigException and CDevelopTrace. Most tests parse the
 * shared def_sConfig through Load, so no state carries over between them. Files are written under
 * temporary or GUID names and deleted in finally blocks, so a failing assertion still cleans up.
 */
using System.Collections;
using System.Text;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Xunit;

namespace Telviro.Common.Base.Utils.Tests
{
	public class XMLConfigTests
	{
		public enum EMode { Slow, Fast }

		/// <summary>
		/// Each node serves a case: Empty gives an empty value, Bad is not a number, Off holds
		/// "Nie", and Items has two Item children and one Other, so filtering by name gives 2 of 3
		/// children.
		/// </summary>
		private const string def_sConfig =
			"<Config><VersionInfo Type=\"Test\" Version=\"1.2\"/>" +
			"<Name>Server</Name><Port>8080</Port><Short>12</Short><Enabled>yes</Enabled><Off>Nie</Off>" +
			"<Mode>FAST</Mode><Empty></Empty><Bad>abc</Bad>" +
			"<Items><Item>a</Item><Item>b<x/></Item><Other/></Items></Config>";

		/// <summary>
		/// Loads from a string; the second argument is passed through unchanged.
		/// </summary>
		private static CXMLConfigEx Load(string i_sXML)
		{
			CXMLConfigEx oConfig = new CXMLConfigEx();
			oConfig.LoadConfiguration(i_sXML, "test");
			return oConfig;
		}

		/// <summary>
		/// Returns a unique path in the temp folder without creating the file, so it also serves as
		/// a path that does not exist.
		/// </summary>
		private static string NewFileName()
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
		}

		[Fact]
		public void LoadConfiguration_ReadsAFileAStreamAndAString()
		{
			string sFile = NewFileName();
			File.WriteAllText(sFile, def_sConfig);
			try
			{
				CXMLConfigEx oFromFile = new CXMLConfigEx();
				oFromFile.LoadConfiguration(sFile);
				CXMLConfigEx oFromStream = new CXMLConfigEx();
				using (StreamReader oReader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(def_sConfig))))
				{
					oFromStream.LoadConfiguration(oReader, "stream");
				}
				// All three sources must give the same version info and value, which shows the
				// three load paths parse alike.
				foreach (CXMLConfigEx oConfig in new[] { oFromFile, oFromStream, Load(def_sConfig) })
				{
					Assert.True(oConfig.GetBaseInfo(out string sType, out string sVersion));
					Assert.Equal(("Test", "1.2"), (sType, sVersion));
					Assert.Equal("Server", oConfig.GetString_Mandatory("/Config/Name"));
				}
			}
			finally
			{
				File.Delete(sFile);
			}
		}

		[Fact]
		public void Getters_ReadValuesAndFallBackToDefaults()
		{
			CXMLConfigEx oConfig = Load(def_sConfig);
			// An empty element counts as found and yields "", while a missing node makes the
			// getter return false.
			Assert.True(oConfig.GetString("/Config/Empty", out string sEmpty));
			Assert.Equal("", sEmpty);
			Assert.False(oConfig.GetString("/Config/Missing", out string _));
			Assert.True(oConfig.GetInt("/Config/Port", out int nPort));
			Assert.Equal(8080, nPort);
			Assert.False(oConfig.GetInt("/Config/Missing", out int _));
			Assert.True(oConfig.GetShort("/Config/Short", out short nShort));
			Assert.Equal(12, nShort);
			Assert.True(oConfig.GetYesNo("/Config/Enabled", out bool bEnabled));
			Assert.True(bEnabled);
			// "Nie" is accepted and read as false, whereas "Server" throws in GetYesNo further
			// down.
			Assert.False(oConfig.GetYesNo_Mandatory("/Config/Off"));

			Assert.Equal(8080, oConfig.GetInt_Mandatory("/Config/Port"));
			Assert.Equal((short)12, oConfig.GetShort_Mandatory("/Config/Short"));
			Assert.Equal("def", oConfig.GetString_Optional("/Config/Missing", "def"));
			Assert.Equal(7, oConfig.GetInt_Optional("/Config/Missing", 7));
			Assert.Equal((short)8, oConfig.GetShort_Optional("/Config/Missing", (short)8));
			Assert.True(oConfig.GetYesNo_Optional("/Config/Missing", true));
		}

		[Fact]
		public void ListsAndEnums_MatchTheValueWithoutCase()
		{
			CXMLConfigEx oConfig = Load(def_sConfig);
			string[] sarrList = { "slow", "fast" };
			// Matching ignores case: "FAST" matches "fast" at index 1.
			Assert.True(oConfig.GetIndexFromList("/Config/Mode", sarrList, out int nIndex));
			Assert.Equal(1, nIndex);
			Assert.False(oConfig.GetIndexFromList("/Config/Name", sarrList, out int _));
			Assert.Equal(1, oConfig.GetIndexFromList_Mandatory("/Config/Mode", sarrList));
			// The default is also used when the node exists but its value is not in the list:
			// "Server" matches nothing, so 0 is returned.
			Assert.Equal(0, oConfig.GetIndexFromList_Optional("/Config/Name", sarrList, 0));
			Assert.Throws<CXMLConfigException>(() => oConfig.GetIndexFromList_Mandatory("/Config/Name", sarrList));

			// The enum comes back boxed as ValueType, and Assert.Equal compares it with EMode.Fast
			// through Equals.
			Assert.True(oConfig.GetEnumValue("/Config/Mode", typeof(EMode), out ValueType oMode));
			Assert.Equal(EMode.Fast, oMode);
			Assert.False(oConfig.GetEnumValue("/Config/Name", typeof(EMode), out ValueType _));
			Assert.Equal(EMode.Fast, oConfig.GetEnumValue_Mandatory("/Config/Mode", typeof(EMode)));
			Assert.Equal(EMode.Slow, oConfig.GetEnumValue_Optional("/Config/Missing", typeof(EMode), EMode.Slow));
			Assert.Throws<CXMLConfigException>(() => oConfig.GetEnumValue_Mandatory("/Config/Name", typeof(EMode)));
		}

		[Fact]
		public void Nodes_GiveChildConfigs()
		{
			CXMLConfigEx oConfig = Load(def_sConfig);
			// Only direct element children are counted (Item, Item, Other = 3); the nested <x/> is
			// a grandchild.
			Assert.Equal(3, oConfig.GetChildNodes("/Config/Items").Count);
			ArrayList oItems = oConfig.GetChildNodes("/Config/Items", "Item");
			// Inner XML is reserialized, so "<x/>" comes back as "<x />".
			Assert.Equal(new[] { "a", "b<x />" }, oItems.Cast<CXMLConfigEx>().Select(oItem => oItem.GetInnerXML()));
			Assert.Empty(oConfig.GetChildNodes("/Config/Missing"));
			Assert.Equal(2, oConfig.GetNodes("/Config/Items/Item").Count);
			Assert.Empty(oConfig.GetNodes("/Config/Missing"));

			CXMLConfigEx oItemsNode = oConfig.GetChildNode("/Config/Items");
			Assert.Equal("Items", oItemsNode.p_sName);
			// A child config resolves relative paths; Item[1] is 1-based as in XPath, so it
			// selects "a".
			Assert.Equal("a", oItemsNode.GetString_Mandatory("Item[1]"));
			Assert.Null(oConfig.GetChildNode("/Config/Missing"));
			CXMLConfigException oEx = Assert.Throws<CXMLConfigException>(() => oItemsNode.GetInt_Mandatory("Missing"));
			// The error from a child node reports the full path, so the child keeps its parent's
			// position.
			Assert.Contains("/Config/Items/Missing", oEx.Message);
		}

		[Fact]
		public void Errors_ThrowWithTheCodeAndThePath()
		{
			CXMLConfigEx oConfig = Load(def_sConfig);
			CXMLConfigException oMissing = Assert.Throws<CXMLConfigException>(() => oConfig.GetString_Mandatory("/Config/Missing"));
			Assert.Contains("Errorcode(eMandatoryFieldMissing)", oMissing.Message);
			Assert.Contains("/Config/Missing", oMissing.Message);

			// A value that is present but not numeric throws eException instead of returning
			// false.
			CXMLConfigException oBad = Assert.Throws<CXMLConfigException>(() => oConfig.GetInt("/Config/Bad", out int _));
			Assert.Contains("Errorcode(eException)", oBad.Message);
			Assert.Contains("/Config/Bad", oBad.Message);
			// Optional getters fall back only on a missing node; an empty Short value throws.
			Assert.Throws<CXMLConfigException>(() => oConfig.GetShort_Optional("/Config/Empty", (short)1));
			Assert.Throws<CXMLConfigException>(() => oConfig.GetYesNo("/Config/Name", out bool _));
			Assert.Throws<CXMLConfigException>(() => oConfig.GetYesNo_Optional("/Config/Empty", true));
		}

		[Fact]
		public void LoadConfiguration_FailsOnBadInput()
		{
			CXMLConfigEx oConfig = new CXMLConfigEx();
			// NewFileName points to no existing file, so loading fails with eXmlLoadError.
			CXMLConfigException oEx = Assert.Throws<CXMLConfigException>(() => oConfig.LoadConfiguration(NewFileName()));
			Assert.Contains("eXmlLoadError", oEx.Message);
			Assert.Throws<CXMLConfigException>(() => oConfig.LoadConfiguration("<Config>", "broken"));
			// Empty input and null input raise different exception types than malformed XML does.
			Assert.Throws<CInvalidArgumentException>(() => oConfig.LoadConfiguration("", "empty"));
			Assert.Throws<CNullReferenceException>(() => oConfig.LoadConfiguration((string)null, "null"));
			Assert.Throws<CNullReferenceException>(() => oConfig.LoadConfiguration((StreamReader)null, "null"));
		}

		[Fact]
		public void Exception_MessageAddsTheParamAndTheInnerMessage()
		{
			Assert.Equal("CXMLConfigException(Errorcode(eOther))", new CXMLConfigException(CXMLConfigException.EErrorCode.eOther).Message);
			CXMLConfigException oEx = new CXMLConfigException(CXMLConfigException.EErrorCode.eException, "/A", new FormatException("bad"));
			// The param appears in the brackets, and the inner exception's message follows after
			// "/".
			Assert.Equal("CXMLConfigException(Errorcode(eException), Param(/A))/bad", oEx.Message);
			Assert.Equal(oEx.Message, oEx.GetLongMessage());
		}

		[Fact]
		public void EncryptedValues_ReadBackAsText()
		{
			// The plaintext has a space and a non-ASCII letter, so the round trip checks the text
			// encoding as well.
			string sSecret = new CConfigCryptoDES().EncryptStringToString("pass wörd 1", false);
			CXMLConfigEx oConfig = Load("<Config><Secret>" + sSecret + "</Secret><Plain>text</Plain></Config>");
			// Set after loading; the test then reads the decrypted value, so decryption happens
			// when a value is read.
			oConfig.p_bEnableDecryption = true;
			Assert.Equal("pass wörd 1", oConfig.GetString_Mandatory("/Config/Secret"));
			// Plain text read with decryption on fails with eCryptoDataError.
			CXMLConfigException oEx = Assert.Throws<CXMLConfigException>(() => oConfig.GetString_Mandatory("/Config/Plain"));
			Assert.Contains("eCryptoDataError", oEx.Message);
		}

		[Fact]
		public void DeveloperTrace_WritesTheConfigLogOnlyWhenEnabled()
		{
			string sOn = NewFileName(), sOff = NewFileName();
			// The trace file name has no directory, so it resolves against the working directory,
			// not the temp folder.
			string sOnLog = "Config - " + Path.GetFileName(sOn) + ".DTR", sOffLog = "Config - " + Path.GetFileName(sOff) + ".DTR";
			File.WriteAllText(sOn, def_sConfig);
			File.WriteAllText(sOff, def_sConfig);
			try
			{
				CXMLConfigEx oConfig = new CXMLConfigEx();
				oConfig.p_bDTREnabled = true;
				oConfig.LoadConfiguration(sOn);
				oConfig.GetInt_Mandatory("/Config/Port");
				string sLog = File.ReadAllText(sOnLog);
				Assert.Contains("LoadConfiguration\t(Success)", sLog);
				// Log entries carry the method name, a tab, the outcome and, for getters, the
				// value read.
				Assert.Contains("GetInt_Mandatory\t(Success) - Value(8080)", sLog);

				CXMLConfigEx oQuiet = new CXMLConfigEx();
				oQuiet.LoadConfiguration(sOff);
				oQuiet.GetInt_Mandatory("/Config/Port");
				// With p_bDTREnabled left unset, loading and reading create no trace file.
				Assert.False(File.Exists(sOffLog));
			}
			finally
			{
				File.Delete(sOn);
				File.Delete(sOff);
				File.Delete(sOnLog);
			}
		}

		[Fact]
		public void DeveloperTrace_KeepsToTheLevelAndStartsAfreshWithoutAppend()
		{
			string sName = Guid.NewGuid().ToString("N");
			try
			{
				// The last argument caps the level: after this, a level above 5 is not written.
				CDevelopTrace oTrace = new CDevelopTrace(sName, false, 0, 5);
				oTrace.Log(1, "first {0}", 1);
				// Level 6 is above the cap of 5, so only two lines reach the file.
				oTrace.Log(6, "too high");
				oTrace.Log(5, "second");
				Assert.Equal(2, File.ReadAllLines(sName + ".DTR").Length);
				// A new trace with false rewrites the file, so it then holds one line.
				new CDevelopTrace(sName, false, 0, 5).Log(1, "third");
				string[] sarrLines = File.ReadAllLines(sName + ".DTR");
				Assert.Single(sarrLines);
				// Each line has a prefix before the message, so only the end is compared.
				Assert.EndsWith(" third", sarrLines[0]);
				// With true the file is appended to, giving two lines.
				new CDevelopTrace(sName, true, 0, 5).Log(1, "fourth");
				Assert.Equal(2, File.ReadAllLines(sName + ".DTR").Length);
			}
			finally
			{
				File.Delete(sName + ".DTR");
			}
		}
	}
}
