namespace Telviro.Common.Base.BasicTypes
{
	/// <summary>
	/// Extension methods of the string type.
	/// </summary>
	public static class CStringExt
	{
		/// <summary>
		/// Checks if the string is null or has no characters.
		/// </summary>
		public static bool IsNullOrEmpty(this string i_sString)
		{
			return string.IsNullOrEmpty(i_sString);
		}
	}
}
