namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// The developer trace: a log of kind "DTR" whose lines hold the time and the text.
	/// </summary>
	public class CDevelopTrace : CTraceCore
	{
		private static readonly CMessageField[] def_oMessageFieldsArray =
			{
				new CMessageField(EMessageFieldType.bitTime),
			};

		/// <param name="i_sLogName">name of the log</param>
		/// <param name="i_bAppendLog">true - the lines are appended to the file</param>
		/// <param name="i_lMaxSize">size of the log</param>
		/// <param name="i_nMaxLevel">the highest level written</param>
		public CDevelopTrace(string i_sLogName, bool i_bAppendLog, long i_lMaxSize, int i_nMaxLevel) :
			base(null, "DTR", i_sLogName, null, null, i_lMaxSize, def_oMessageFieldsArray, i_bAppendLog, i_nMaxLevel)
		{
		}

		/// <summary>
		/// Switches the trace on and off.
		/// </summary>
		public bool p_bLogOn
		{
			get { return m_bLogOn; }
			set { m_bLogOn = value; }
		}

		/// <summary>
		/// Writes the formatted text when the trace is on and the level is not above the highest level.
		/// </summary>
		public void Log(int i_nLevel, string i_sFormat, params object[] i_oarrArgs)
		{
			if (!m_bLogOn || i_nLevel > p_nMaxLevel)
			{
				return;
			}
			Trace(null, string.Format(i_sFormat, i_oarrArgs));
		}

		private bool m_bLogOn = true;
	}
}
