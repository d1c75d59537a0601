namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// A null reference where an object is required.
	/// </summary>
	public class CNullReferenceException : CExceptionBase
	{
		public CNullReferenceException(string i_sMessage) : base(i_sMessage)
		{
		}
	}
}
