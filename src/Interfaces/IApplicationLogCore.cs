namespace Telviro.Interfaces.Common.Base.Utils
{
	/// <summary>
	/// The core of an application log, handed in by the library's caller.
	/// </summary>
	public interface IApplicationLogCore
	{
	}
}
