namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// An argument with a value that is not allowed.
	/// </summary>
	public class CInvalidArgumentException : CExceptionBase
	{
		public CInvalidArgumentException(string i_sMessage) : base(i_sMessage)
		{
		}
	}
}
