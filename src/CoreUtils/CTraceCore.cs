using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// Writes the lines of a log file: the fields given at construction, then the text.
	/// The file is &lt;directory&gt;/&lt;log name&gt;.&lt;kind&gt; and is made at the first line written.
	/// </summary>
	public class CTraceCore
	{
		#region Constructors
		/// <param name="i_sDirectory">directory of the log, the current one when null</param>
		/// <param name="i_sKind">kind of the log, the extension of its file</param>
		/// <param name="i_sLogName">name of the log, the process's name when empty</param>
		/// <param name="i_oReserved1">not used</param>
		/// <param name="i_oReserved2">not used</param>
		/// <param name="i_lMaxSize">size of the log, not limited here</param>
		/// <param name="i_oarrFields">fields written at the start of each line</param>
		/// <param name="i_bAppendLog">true - the lines are appended to the file, false - the file is started afresh</param>
		/// <param name="i_nMaxLevel">the highest level of the lines written</param>
		public CTraceCore(string i_sDirectory, string i_sKind, string i_sLogName, object i_oReserved1, object i_oReserved2,
			long i_lMaxSize, CMessageField[] i_oarrFields, bool i_bAppendLog, int i_nMaxLevel)
		{
			CUfxAssert.IsNotNull(i_oarrFields);
			m_sDirectory = i_sDirectory;
			m_sKind = i_sKind;
			m_sLogName = i_sLogName;
			m_oarrFields = i_oarrFields;
			m_bAppendLog = i_bAppendLog;
			m_nMaxLevel = i_nMaxLevel;
		}
		#endregion

		#region Public operations
		/// <summary>
		/// Changes the name of the log; the next line goes to the file of the new name.
		/// </summary>
		public void ChangeLogName(string i_sLogName)
		{
			lock (m_oLockObject)
			{
				m_sLogName = i_sLogName;
				m_bFileStarted = false;
			}
		}
		#endregion

		#region Protected operations
		/// <summary>
		/// The highest level of the lines written.
		/// </summary>
		protected int p_nMaxLevel
		{
			get { return m_nMaxLevel; }
		}

		/// <summary>
		/// Writes one line: the fields, each bitString with the next of the values, then the text.
		/// </summary>
		protected void Trace(object[] i_oarrValues, string i_sText)
		{
			StringBuilder oLine = new StringBuilder();
			int nValue = 0;
			foreach (CMessageField oField in m_oarrFields)
			{
				object oValue;
				switch (oField.p_eType)
				{
					case EMessageFieldType.bitTime:
						oValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
						break;
					case EMessageFieldType.bitProcId:
						oValue = Environment.ProcessId;
						break;
					case EMessageFieldType.bitPointer:
						oValue = Environment.CurrentManagedThreadId;
						break;
					case EMessageFieldType.bitString:
						if (i_oarrValues == null || nValue >= i_oarrValues.Length)
						{
							continue;
						}
						oValue = i_oarrValues[nValue++];
						break;
					default:
						continue;
				}
				oLine.AppendFormat(oField.p_sFormat, oValue).Append(' ');
			}
			oLine.Append(i_sText).Append(Environment.NewLine);

			lock (m_oLockObject)
			{
				string sLogName = m_sLogName;
				if (string.IsNullOrEmpty(sLogName))
				{
					sLogName = Process.GetCurrentProcess().ProcessName;
				}
				string sPath = Path.Combine(m_sDirectory ?? Directory.GetCurrentDirectory(), sLogName + "." + m_sKind);
				if (m_bAppendLog || m_bFileStarted)
				{
					File.AppendAllText(sPath, oLine.ToString());
				}
				else
				{
					File.WriteAllText(sPath, oLine.ToString());
				}
				m_bFileStarted = true;
			}
		}
		#endregion

		#region Private fields
		private readonly string m_sDirectory;
		private readonly string m_sKind;
		private string m_sLogName;
		private readonly CMessageField[] m_oarrFields;
		private readonly bool m_bAppendLog;
		private readonly int m_nMaxLevel;

		/// <summary>
		/// Set when the current file has got its first line.
		/// </summary>
		private bool m_bFileStarted;

		/// <summary>
		/// Lets one line at a time be written.
		/// </summary>
		private readonly object m_oLockObject = new object();
		#endregion
	}
}
