/*
 * Unit tests of CCommandParser. They cover the argument forms it accepts: -name=value, -name+,
 * -name-, bare -name, quoted and /-prefixed arguments. They also check the position it reports for
 * a bad argument, the value conversions of CArgument, and expansion of @file parameter files. Each
 * test builds its own parser, so no state is shared between them.
 */
using System.Text;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Xunit;
using EArgType = Telviro.Common.Base.Utils.CCommandParser.EArgType;

namespace Telviro.Common.Base.Utils.Tests
{
	public class CommandParserTests
	{
		[Fact]
		public void Parse_ReadsEveryFormAndIteratesTheArguments()
		{
			CCommandParser oParser = new CCommandParser();
			int nIncorrect = -1;
			// The quotes around -count=42 are stripped and / is read like -, as the normalized
			// CommandLineString output below shows; only the first = splits name from value, so
			// name gets a=b.
			Assert.True(oParser.Parse(new[] { "-name=a=b", "\"-count=42\"", "-on+", "-off-", "-switch", "/other" }, ref nIncorrect));
			// A successful parse resets nIncorrect to 0 even though it started at -1.
			Assert.Equal(0, nIncorrect);

			CCommandParser.CArgument[] oarrArgs = oParser.GetAllArguments();
			Assert.Equal(new[] { "-name=a=b", "-count=42", "-on+", "-off-", "-switch", "-other" },
				oarrArgs.Select(oArg => oArg.CommandLineString()));
			Assert.True(oarrArgs[1].GetInt(out int nValue));
			Assert.Equal(42, nValue);
			Assert.True(oarrArgs[1].GetUInt(out uint unValue));
			Assert.Equal(42u, unValue);
			Assert.True(oarrArgs[2].GetFlag());
			Assert.False(oarrArgs[3].GetFlag());
			// A bare switch carries no value, so it is the empty kind.
			Assert.True(oarrArgs[4].IsEmpty());

			Assert.True(oParser.MoveFirst());
			EArgType eType = EArgType.bitArgType_Empty;
			oParser.GetCurrent(out string sName, ref eType, out string sValue);
			Assert.Equal(("name", EArgType.bitArgType_Value, "a=b"), (sName, eType, sValue));
			// nCount starts at 1 for the argument MoveFirst already gave; six arguments mean five
			// successful MoveNext calls.
			int nCount = 1;
			while (oParser.MoveNext())
			{
				nCount++;
			}
			Assert.Equal(6, nCount);
			// Once iteration has run past the end, the current argument has an empty name and
			// further MoveNext calls stay false.
			Assert.Equal("", oParser.GetCurrent().p_sName);
			Assert.False(oParser.MoveNext());
		}

		[Theory]
		[InlineData("bad")]
		[InlineData("-")]
		[InlineData("-=x")]
		[InlineData("-x=")]
		[InlineData("-a-b")]
		[InlineData("-a+b")]
		public void Parse_RejectsABadArgumentAndGivesItsPosition(string i_sBad)
		{
			CCommandParser oParser = new CCommandParser();
			int nIncorrect = 0;
			// The bad argument sits second, so the reported position 2 counts from 1; parsing
			// stops there, keeping only -a=1 and never reaching -b.
			Assert.False(oParser.Parse(new[] { "-a=1", i_sBad, "-b" }, ref nIncorrect));
			Assert.Equal(2, nIncorrect);
			Assert.Single(oParser.GetAllArguments());
		}

		[Fact]
		public void Argument_ValueRulesFailWithoutThrowing()
		{
			// -5 parses as int but not as uint, an empty argument gives no int, and GetFlag on a
			// value argument throws rather than returning false.
			CCommandParser.CArgument oArg = new CCommandParser.CArgument("n", "-5", EArgType.bitArgType_Value);
			Assert.False(oArg.GetUInt(out uint _));
			Assert.True(oArg.GetInt(out int nValue));
			Assert.Equal(-5, nValue);
			Assert.False(new CCommandParser.CArgument("n", "", EArgType.bitArgType_Empty).GetInt(out int _));
			Assert.Throws<CExceptionBase>(() => oArg.GetFlag());
		}

		[Fact]
		public void Parse_ExpandsAWindows1250ParameterFile()
		{
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			// "-city=Łódź ż" in windows-1250, written byte by byte so that the test registers no code page
			byte[] narrCity = { 0x2D, 0x63, 0x69, 0x74, 0x79, 0x3D, 0xA3, 0xF3, 0x64, 0x9F, 0x20, 0xBF };
			File.WriteAllBytes(sFile, Encoding.ASCII.GetBytes("# comment\r\n\r\n  ")
				.Concat(narrCity).Concat(Encoding.ASCII.GetBytes("  \r\n  # indented comment\r\n-flag+\r\n")).ToArray());
			try
			{
				CCommandParser oParser = new CCommandParser();
				int nIncorrect = 0;
				// The @ prefix names a parameter file; per the expected output, its comment and
				// blank lines are dropped, surrounding spaces are trimmed, and its arguments come
				// before -last in order.
				Assert.True(oParser.Parse(new[] { "@" + sFile, "-last" }, ref nIncorrect));
				Assert.Equal(new[] { "-city=Łódź ż", "-flag+", "-last" },
					oParser.GetAllArguments().Select(oArg => oArg.CommandLineString()));
			}
			finally
			{
				File.Delete(sFile);
			}
		}

		[Fact]
		public void Parse_AMissingParameterFileAddsNothing()
		{
			CCommandParser oParser = new CCommandParser();
			int nIncorrect = 0;
			// A parameter file that does not exist is skipped without failing the parse.
			Assert.True(oParser.Parse(new[] { "@/no/such/params.txt", "-a" }, ref nIncorrect));
			Assert.Single(oParser.GetAllArguments());
		}
	}
}
