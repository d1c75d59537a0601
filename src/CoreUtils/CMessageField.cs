namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// A field of a log line: its kind and the format of its value.
	/// </summary>
	public class CMessageField
	{
		public CMessageField(EMessageFieldType i_eType) : this(i_eType, "{0}")
		{
		}

		public CMessageField(EMessageFieldType i_eType, string i_sFormat)
		{
			m_eType = i_eType;
			m_sFormat = i_sFormat;
		}

		public EMessageFieldType p_eType
		{
			get { return m_eType; }
		}

		public string p_sFormat
		{
			get { return m_sFormat; }
		}

		private readonly EMessageFieldType m_eType;
		private readonly string m_sFormat;
	}
}
