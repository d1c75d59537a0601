/*
 * Parses the command line, takes the value of the config argument, loads that XML configuration
 * and prints its type, version, server host and port, and trace switch. Exit code 1 means a bad or
 * missing argument, 2 a configuration that could not be read, and 0 success.
 */
using System;

namespace Telviro.Common.Base.Utils.Example
{
	/// <summary>
	/// Reads the XML configuration named by -config=&lt;file&gt; and prints what it holds.
	/// </summary>
	public static class CProgram
	{
		public static int Main(string[] i_sarrArgs)
		{
			CCommandParser oParser = new CCommandParser();
			int nIncorrectArg = 0;
			// On failure Parse reports the position of the rejected argument, which the parser
			// tests show counts from 1.
			if (!oParser.Parse(i_sarrArgs, ref nIncorrectArg))
			{
				Console.Error.WriteLine("Bad argument at position {0}. Usage: Example -config=<file>", nIncorrectArg);
				return 1;
			}

			string sConfigFile = null;
			// When -config appears more than once with a value, the last one overrides the earlier
			// ones.
			for (bool bMore = oParser.MoveFirst(); bMore; bMore = oParser.MoveNext())
			{
				CCommandParser.CArgument oArg = oParser.GetCurrent();
				if (oArg.p_sName == "config" && oArg.IsValue())
				{
					sConfigFile = oArg.p_sValue;
				}
			}
			if (sConfigFile == null)
			{
				Console.Error.WriteLine("Usage: Example -config=<file>");
				return 1;
			}

			// Only CXMLConfigException is handled here; any other exception leaves Main uncaught.
			try
			{
				CXMLConfigEx oConfig = new CXMLConfigEx();
				oConfig.LoadConfiguration(sConfigFile);
				oConfig.GetBaseInfo(out string sType, out string sVersion);
				Console.WriteLine("Config type {0}, version {1}", sType, sVersion);
				// The host must be present, while a missing port or trace falls back to 80 and
				// false.
				Console.WriteLine("Server {0}:{1}", oConfig.GetString_Mandatory("/Config/Server/Host"), oConfig.GetInt_Optional("/Config/Server/Port", 80));
				Console.WriteLine("Trace {0}", oConfig.GetYesNo_Optional("/Config/Trace", false));
				return 0;
			}
			catch (CXMLConfigException oEx)
			{
				Console.Error.WriteLine("Cannot read the configuration {0}: {1}", sConfigFile, oEx.Message);
				return 2;
			}
		}
	}
}
