using System;
using System.Collections;
using System.IO;
using System.Text;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
	/// <summary>
	/// Stores a list of command-line arguments.
	/// </summary>
	public class CCommandParser
	{
		/// <summary>
		/// List of command line arguments copied from the parsed command line.
		/// It does not preserve the quotation marks if any. The client does not need to
		/// code the quotation marks when asking for arguments.
		/// </summary>
		private readonly ArrayList m_alArgList = new ArrayList(2);

		/// <summary>
		/// Index of the current element.
		/// </summary>
		private int m_nCurrent;

		/// <summary>
		/// Parses the command line. An argument of the form @filename is replaced
		/// by the parameters read from that file.
		/// </summary>
		/// <param name="i_sArgs">command line arguments to be parsed</param>
		/// <param name="io_nIncorrectArg">position of the incorrect argument, 0 if all are correct</param>
		/// <returns>
		/// <br><code>true</code> if all arguments are correct
		/// <br><code>false</code> if an argument is written incorrectly
		/// </returns>
		public bool Parse(string[] i_sArgs, ref int io_nIncorrectArg)
		{
			// The incorrect position is reset before any work, so a successful call always leaves
			// it at 0, even if an earlier call failed.
			CUfxAssert.IsNotNull(i_sArgs);
			io_nIncorrectArg = 0;

			//empty command line
			if (i_sArgs.Length == 0)
			{
				//we must parse even empty command line to eliminate previously stored params
				//because constructor is not called the list could be not-empty
				return PARSER_Parse(i_sArgs.Length, i_sArgs, ref io_nIncorrectArg);
			}
			//non empty command line

			//answer the files in command line
			ArrayList lstParams = new ArrayList();

			// Expansion is one level only. A line "@other" inside a parameter file is added as a
			// plain parameter, and it is then rejected because it does not start with '-' or '/'.
			for (int nI = 0; nI < i_sArgs.Length; nI++)
			{
				// argument of the form "@filename":
				// add parameters from that file

				if (i_sArgs[nI].StartsWith("@"))
				{
					// A file that cannot be read is logged inside GetFileParams and adds nothing,
					// so Parse can still return true. A bare "@" passes an empty file name.
					GetFileParams(i_sArgs[nI].Substring(1), lstParams);
				}
				else
				{
					lstParams.Add(i_sArgs[nI]);
				}
			}

			//copy params to array because of parser functio param
			//add one for first element ignored by arg parser
			string[] sArgV = new string[lstParams.Count + 1];
			// Slot 0 stays null because PARSER_Parse starts reading at index 1. The position
			// reported through io_nIncorrectArg counts expanded parameters, not the original
			// arguments. With {"@p.txt", "x"} and three usable lines in p.txt, a bad "x" is
			// reported as 4.
			for (int nI = 0; nI < lstParams.Count; nI++)
			{
				//parser does not use 1-st element
				sArgV[nI + 1] = (string)lstParams[nI];
			}

			// Parse does not move the current index. Only MoveFirst sets it back to 0 for the new
			// list.
			return PARSER_Parse(sArgV.Length, sArgV, ref io_nIncorrectArg);
		}

		/// <summary>
		/// Populates variables with information about the current argument.
		/// </summary>
		/// <param name="o_sName">Name of the argument or an empty string upon end of the list.</param>
		/// <param name="io_eType">type bit oriented information about parameter</param>
		/// <param name="o_sValue">
		/// String representation of the argument that need parsing or an empty string.
		/// Repetitive calls to this method return the same value until {@link #MoveFirst}
		/// or {@link #MoveNext} is called.
		/// </param>
		public void GetCurrent(out string o_sName, ref EArgType io_eType, out string o_sValue)
		{
			// At the end of the list the outputs keep these defaults: empty name and value, and
			// type Empty.
			o_sName = "";
			io_eType = EArgType.bitArgType_Empty;
			o_sValue = "";

			//test if we aren't are at the end of the list
			if (IsEof())
			{
				//return empty values
			}
			else
			{
				CArgument oArg = (CArgument)m_alArgList[m_nCurrent];
				o_sName = oArg.p_sName;
				io_eType = oArg.p_eType;
				o_sValue = oArg.p_sValue;
			}
		}

		/// <summary>
		/// Returns the current argument.
		/// </summary>
		public CArgument GetCurrent()
		{
			string sName;
			EArgType eType = EArgType.bitArgType_Empty;
			string sValue;
			GetCurrent(out sName, ref eType, out sValue);
			// Never returns null. Past the end this is an Empty argument with an empty name.
			return new CArgument(sName, sValue, eType);
		}

		/// <summary>
		/// Moves the current index to the first element.
		/// </summary>
		/// <returns>
		/// <code>false</code> if the list is empty -> can't move to the first element
		/// <code>true</code> the current was moved to the first element in the list
		/// </returns>
		public bool MoveFirst()
		{
			// On an empty list the index equals Count at once, so the cursor is already at the end
			// and false is returned.
			m_nCurrent = 0;

			//check if the list has at least one element
			if (IsEof())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Moves the current index to the next element.
		/// </summary>
		/// <returns>
		/// <code>false</code> if we are at the end of list -> can't move to the next element
		/// <code>true</code> the current was moved to the next element in the list
		/// </returns>
		public bool MoveNext()
		{
			//check if are we at the end of command line arguments
			if (IsEof())
			{
				return false;
			}
			//we are not at the end of list

			//move current to the next position
			m_nCurrent++;

			//check if we are not at EOL after the move
			if (IsEof())
			{
				// After stepping past the last element the index equals Count and stays there.
				// Further calls return false without moving.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Answer all pares from command line in the object.
		/// </summary>
		/// <returns>array of all arguments</returns>
		public CArgument[] GetAllArguments()
		{
			if (m_alArgList.Count == 0)
			{
				// An empty list gives null, not an empty array.
				return null;
			}

			// A new array is built on each call. The CArgument objects are shared, but they cannot
			// be changed.
			CArgument[] oArray = new CArgument[m_alArgList.Count];
			for (int nI = 0; nI < m_alArgList.Count; nI++)
			{
				oArray[nI] = (CArgument)m_alArgList[nI];
			}
			return oArray;
		}

		// PRIVATE METHODS *******************

		/// <summary>
		/// Answer params from file as a list, ssilently ignore empty lines and lines starting with '#'.
		/// It uses the windows-1250 encoding.
		/// </summary>
		/// <param name="i_sFileName">name of the parameter file</param>
		/// <param name="io_lstParams">returned list of parameter as strings</param>
		private static void GetFileParams(string i_sFileName, IList io_lstParams)
		{
			CUfxAssert.StringNotEmpty(i_sFileName);

			StreamReader oReader = null;
			try
			{
				// Parameter files are always read as windows-1250, whatever the system code page
				// is.
				Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
				Encoding oFileEncoding = Encoding.GetEncoding("windows-1250");

				// false turns off byte-order-mark detection, so a mark at the start of the file is
				// read as text of the first line.
				oReader = new StreamReader(i_sFileName, oFileEncoding, false);

				//read a line from each file
				string sLine = oReader.ReadLine();
				while (sLine != null)
				{
					// Trimming comes before the checks, so indented '#' lines are comments too.
					// Each remaining line is one parameter, inner spaces included.
					sLine = sLine.Trim();
					//ignore empty lines
					if (sLine.Length != 0)
					{
						//check comments
						if (!sLine.StartsWith("#"))
						{
							//add to the param. list
							io_lstParams.Add(sLine);
						}
					}
					//read next line
					sLine = oReader.ReadLine();
				}
				oReader.Close();
			}
			catch (IOException oFEx)
			{
				if (oReader != null)
				{
					oReader.Close();
				}
				// Read errors are logged, not thrown. Lines read before the failure stay in the
				// list.
				CExceptionSink.LogException(oFEx);
			}
			catch (Exception oEx)
			{
				if (oReader != null)
				{
					oReader.Close();
				}
				CExceptionSink.LogException(oEx);
			}
			return;
		}

		/// <summary>
		/// Adds a command line argument to the object.
		/// </summary>
		/// <param name="i_sName">Name of the argument.</param>
		/// <param name="i_eType">Type of the argument.</param>
		/// <param name="i_sValue">Value of the argument.</param>
		void AddArg(string i_sName, EArgType i_eType, string i_sValue)
		{
			CArgument oArg = new CArgument(i_sName, i_sValue, i_eType);
			m_alArgList.Add(oArg);
		}

		/// <summary>
		/// Checks an argument from the command line and adds it to the list.
		/// <br>Accepted forms: name=value, name-, name+ and name (a switch without value)
		/// </summary>
		/// <param name="i_sArg">non empty argument from the command line, without the preceding '-' or '/'
		/// </param>
		private bool CheckArg(string i_sArg)
		{
			//check if the argument is in the form -name=value
			int nSepIdx = i_sArg.IndexOf('=');
			// '=' is tested first, so everything after the first '=' is the value: "path=a=b-"
			// gives name "path" and value "a=b-".
			if (nSepIdx >= 0)
			{
				// An empty name ("=x") or an empty value ("x=") is rejected.
				if (nSepIdx == 0 || nSepIdx == i_sArg.Length - 1)
				{
					return false;
				}
				//valid name and value parameter
				AddArg(i_sArg.Substring(0, nSepIdx), EArgType.bitArgType_Value, i_sArg.Substring(nSepIdx + 1));
				return true;
			}
			//not a name/value parameter

			//check if the argument is in the form -name-
			nSepIdx = i_sArg.IndexOf('-');
			if (nSepIdx >= 0)
			{
				// The first '-' must be the last character, so a name containing '-' ("a-b",
				// "a-b-") is rejected. The stored value is the single "-".
				if (nSepIdx == 0 || nSepIdx != i_sArg.Length - 1)
				{
					return false;
				}
				//valid switch argument '-'
				AddArg(i_sArg.Substring(0, nSepIdx), EArgType.bitArgType_Flag, i_sArg.Substring(nSepIdx));
				return true;
			}
			//not a name- parameter

			//check if the argument is in the form -name+
			nSepIdx = i_sArg.IndexOf('+');
			if (nSepIdx >= 0)
			{
				// The same rule applies to '+'. It is reached only when there is no '=' or '-',
				// and the value stored is "+".
				if (nSepIdx == 0 || nSepIdx != i_sArg.Length - 1)
				{
					return false;
				}
				//valid switch argument '+'
				AddArg(i_sArg.Substring(0, nSepIdx), EArgType.bitArgType_Flag, i_sArg.Substring(nSepIdx));
				return true;
			}
			//not a name+ parameter

			//a switch without value
			AddArg(i_sArg, EArgType.bitArgType_Empty, "");
			// Anything else, including names with other punctuation, is accepted as a switch with
			// an empty value.
			return true;
		}

		/// <summary>
		/// <p>Parses the command line arguments and stores them in the list.
		/// Each argument has to start with '-' or '/' and must be at least two characters long.
		/// Empty arguments are skipped.</p>
		/// </summary>
		/// <param name="i_nArgc">Count of arguments in i_sArgv array (including first - application name)</param>
		/// <param name="i_sArgv">Arguments (including first - application name, which is ignored)</param>
		/// <param name="io_nIncorrectArg">detects in which argument is an invalid value of parameter</param>
		private bool PARSER_Parse(int i_nArgc, string[] i_sArgv, ref int io_nIncorrectArg)
		{
			//clear the list of command line arguments: we could be parsing
			//for the second, third ... time
			if (m_alArgList.Count != 0)
			{
				// Earlier results are dropped first. On failure the list keeps the arguments
				// accepted before the bad one.
				m_alArgList.Clear();
			}

			//start loop in the list at pos 1 - ignore name of executable is argv[0]
			for (int nI = 1; nI < i_nArgc; nI++)
			{
				//remove unneeded quotation marks if any
				string sArg = i_sArgv[nI].TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });

				// All leading and trailing '"' are already removed, so the length checks apply to
				// the unquoted text: "\"-a\"" becomes "-a".
				int nArgLength = sArg.Length;
				if (nArgLength == 0)
				{
					//skip, empty argument - it can be issued by splitting a command line
					continue;
				}

				// A lone "-" or "/" has no name.
				if (nArgLength == 1)
				{
					//a switch cannot be so short: need at least two characters
					io_nIncorrectArg = nI;
					return false;
				}
				//nArgLength is >= 2

				//The switch sign can be '-' or '/'
				if (sArg[0] != '-' && sArg[0] != '/')
				{
					io_nIncorrectArg = nI;
					return false;
				}

				//check each argument: skip the switch sign in sArgV and accept the rest of the string
				if (!CheckArg(sArg.Substring(1)))
				{
					io_nIncorrectArg = nI;
					return false;
				}

			}
			return true;
		}

		#region private methods
		/// <returns>
		/// <code>true</code> if the list is empty because of no arguments in the list at all
		/// or by calling {@link #MoveFirst} or  {@link #MoveNext} until reaching the end of list
		/// <br>
		/// <code>false</code> if the list has at least one argument and the current index does not point to EOL
		/// </returns>
		private bool IsEof()
		{
			// A new Parse can leave the index past Count of a shorter list: that is the end too.
			return m_nCurrent >= m_alArgList.Count;
		}
		#endregion

		#region public struct
		#region inner classes
		/// <summary>
		/// <p>Represents a single argument: its name, value and type.</p>
		/// </summary>
		public class CArgument
		{
			/// <summary>
			/// Name of the argument.
			/// </summary>
			private readonly string m_sName;

			/// <summary>
			/// String-represented value of the argument.
			/// </summary>
			private readonly string m_sValue;

			/// <summary>
			/// Type of the argument.
			/// </summary>
			private readonly EArgType m_eType;

			public CArgument(string i_sName, string i_sValue, EArgType i_eType)
			{
				m_sName = i_sName;
				m_sValue = i_sValue;
				m_eType = i_eType;
			}

			/// <summary>
			/// gets the name of the argument
			/// </summary>
			public string p_sName
			{
				get { return m_sName; }
			}

			/// <summary>
			/// gets the value string of the argument
			/// </summary>
			public string p_sValue
			{
				get { return m_sValue; }
			}

			/// <summary>
			/// gets the type of the argument
			/// </summary>
			public EArgType p_eType
			{
				get { return m_eType; }
			}
			/// <summary>
			/// Checks if Flag 
			/// </summary>
			public bool IsFlag()
			{
				// Each argument carries exactly one EArgType bit, so these tests use == rather
				// than bit masks.
				return m_eType == EArgType.bitArgType_Flag;
			}
			/// <summary>
			/// Checks if Empty 
			/// </summary>
			public bool IsEmpty()
			{
				return m_eType == EArgType.bitArgType_Empty;
			}
			/// <summary>
			/// Checks if Value 
			/// </summary>
			public bool IsValue()
			{
				return m_eType == EArgType.bitArgType_Value;
			}

			/// <summary>
			/// no exceptions
			/// <br>tests if value is int
			/// </summary>
			public bool GetInt(out int o_nValue)
			{
				// On failure the output is -1, which is also a valid parsed value, so rely on the
				// return value. A switch without a value holds "" and fails.
				o_nValue = -1;
				try
				{
					o_nValue = int.Parse(m_sValue);
					return true;
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// no exceptions
			/// <br>tests if value is uint
			/// </summary>
			public bool GetUInt(out uint o_nValue)
			{
				// On failure the output is 0. Negative text fails rather than wrapping.
				o_nValue = 0;
				try
				{
					o_nValue = uint.Parse(m_sValue);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}

			/// <summary>
			/// no exceptions
			/// <br>tests if value is '+' or '-'
			/// </summary>
			public bool GetFlag()
			{
				CUfxAssert.Assert(IsFlag(), "Parametr nie jest flagą - typ({0})", m_eType.ToString());

				// CheckArg stores the trailing sign itself as the value of a Flag argument, so
				// only "+" and "-" are expected here.
				if (m_sValue == "+")
				{	// '+' -> flaga został podniesiona
					return true;
				}
				else if (m_sValue == "-")
				{	//'-' -> flaga został opuszczona
					return false;
				}
				else
				{	//not a flag
					CUfxAssert.Impossible("Parametr nie jest flagą - wartość({0})", m_sValue);
					return false;
				}
			}

			public string CommandLineString()
			{
				switch (m_eType)
				{
					case EArgType.bitArgType_Empty:
						// The text is always rebuilt with '-', even if '/' was used, and without
						// quotes, in the forms CheckArg accepts.
						return "-" + m_sName;

					case EArgType.bitArgType_Flag:
						return string.Format("-{0}{1}", m_sName, m_sValue);

					case EArgType.bitArgType_Value:
						return string.Format("-{0}={1}", m_sName, m_sValue);

						//never the case - only for compilers
					default:
						CUfxAssert.Impossible("Niemożliwy warunek switch(m_eType) z wartością({0})", m_eType.ToString());
						return "";
				}
			}
		}
		#endregion

		#region internal struct
		/// <summary>
		/// Represents the type of a command line argument.
		/// </summary>
		[Flags()]
		public enum EArgType
		{
			/// <summary>
			/// An argument without any value.
			/// </summary>
			bitArgType_Empty = 0x01,

			/// <summary>
			/// An argument whose name ends with [-|+].
			/// </summary>
			bitArgType_Flag = 0x02,

			/// <summary>
			/// A name/value pair argument.
			/// </summary>
			bitArgType_Value = 0x04
		};
		#endregion
		#endregion
	}
}
