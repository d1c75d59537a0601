using System;

namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// Base class of the signals: exceptions that carry an event, not an error.
	/// </summary>
	public abstract class CSignalBase : Exception
	{
		protected CSignalBase()
		{
		}
	}
}
