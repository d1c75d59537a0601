using System;

namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// The sink for exceptions that are caught and not rethrown.
	/// </summary>
	public static class CExceptionSink
	{
		/// <summary>
		/// Writes the exception to the standard error. It never throws.
		/// </summary>
		public static void LogException(Exception i_oException)
		{
			try
			{
				CExceptionBase oAppException = i_oException as CExceptionBase;
				if (oAppException != null)
				{
					Console.Error.WriteLine("{0}: {1}", oAppException.GetExceptionName(), oAppException.GetLongMessage());
				}
				else
				{
					Console.Error.WriteLine(i_oException);
				}
			}
			catch (Exception)
			{
				//nothing more can be done
			}
		}
	}
}
