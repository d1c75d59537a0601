namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// The kinds of a field at the start of a log line.
	/// </summary>
	public enum EMessageFieldType
	{
		/// <summary>the time</summary>
		bitTime = 0x01,
		/// <summary>the process id</summary>
		bitProcId = 0x02,
		/// <summary>the current managed thread id</summary>
		bitPointer = 0x04,
		/// <summary>the next of the values handed to the line</summary>
		bitString = 0x08,
		/// <summary>writes nothing</summary>
		bitNothing = 0x10
	}
}
