using System;

namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// Base class of the application's exceptions.
	/// </summary>
	public class CExceptionBase : Exception
	{
		#region Constructors
		/// <summary>
		/// An exception with an empty message.
		/// </summary>
		public CExceptionBase() : base("")
		{
		}

		public CExceptionBase(string i_sMessage) : base(i_sMessage)
		{
		}

		/// <summary>
		/// An exception that takes the message of the inner one.
		/// </summary>
		public CExceptionBase(Exception i_oInnerException) : base(i_oInnerException.Message, i_oInnerException)
		{
		}
		#endregion

		#region Public operations
		/// <summary>
		/// Returns the full text of the exception.
		/// </summary>
		public virtual string GetLongMessage()
		{
			return Message;
		}

		/// <summary>
		/// Returns the name of the exception.
		/// </summary>
		public virtual string GetExceptionName()
		{
			return GetType().Name;
		}
		#endregion

		#region Protected operations
		/// <summary>
		/// Hands the exception to the exception sink.
		/// </summary>
		protected void LogException()
		{
			CExceptionSink.LogException(this);
		}
		#endregion
	}
}
