namespace Telviro.Interfaces.Common.Base.Utils
{
	/// <summary>
	/// A source of unique ids.
	/// </summary>
	public interface IIdentSource
	{
	}
}
