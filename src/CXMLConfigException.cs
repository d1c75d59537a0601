/*
 * Reports XML configuration failures with an error code and an optional parameter text, and can
 * wrap an inner exception. Each constructor stores its values and then calls LogException.
 */
using System;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.BasicTypes;

namespace Telviro.Common.Base.Utils {
	public class CXMLConfigException : CExceptionBase {
		#region declarations
		/// <summary>
		/// Hides the base type's enum of the same name, and its explicit values keep each code's
		/// number fixed.
		/// </summary>
		public new enum EErrorCode {
			eException = 0,
			eXmlLoadError = 1,
			eMandatoryFieldMissing = 2,
			eElementIsNotParam = 3,
			eParamIsNotNumeric = 4,
			eInvalidParamValue = 5,
			eCryptoException = 6,
			eCryptoDataError = 7,
			eOther = 100
		}
		#endregion

		#region Constants
		private const String def_sExceptionName = "XML Config Exception";
		#endregion //Constants

		#region Fields
		private readonly EErrorCode m_eErrorCode;
		/// <summary>
		/// Starts as empty text so the constructors without a parameter still give a non-null value
		/// to Message.
		/// </summary>
		private String m_sParam = "";
		#endregion //Fields

		#region Constructors
		public CXMLConfigException(EErrorCode i_eErrorCode, String i_sParam) {
			m_eErrorCode = i_eErrorCode;
			m_sParam = i_sParam;
			LogException();
		}
		public CXMLConfigException(EErrorCode i_eErrorCode) {
			m_eErrorCode = i_eErrorCode;
			LogException();
		}
		public CXMLConfigException(EErrorCode i_eErrorCode, Exception i_oException) : base(i_oException) {
			m_eErrorCode = i_eErrorCode;
			LogException();
		}
		public CXMLConfigException(EErrorCode i_eErrorCode, String i_sParam, Exception i_oException) : base(i_oException) {
			m_eErrorCode = i_eErrorCode;
			m_sParam = i_sParam;
			LogException();
		}
		#endregion //Constructors


		#region UfxException
		public override String Message
		{
			get
			{
				String l_sMessage = base.Message;
				String l_sParam;

				if(!m_sParam.IsNullOrEmpty()) {
					l_sParam = String.Format(", Param({0})", m_sParam);
				}
				else {
					l_sParam = "";
				}

				if(l_sMessage.Length > 0) {
					l_sMessage = String.Format("/{0}", l_sMessage);
				}

				// For code eMandatoryFieldMissing, parameter "Port" and base message "abc", this
				// gives "CXMLConfigException(Errorcode(eMandatoryFieldMissing), Param(Port))/abc".
				// GetType().Name puts the runtime type's name here, so a derived class shows its
				// own name.
				return String.Format("{0}(Errorcode({1}){2}){3}", GetType().Name, m_eErrorCode, l_sParam, l_sMessage);
			}
		}
		public override String GetLongMessage() {
			return Message;
		}

		public override String GetExceptionName() {
			return def_sExceptionName;
		}
		#endregion

	}
}
