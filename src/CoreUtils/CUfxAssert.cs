namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// Checks of the program's assumptions. A failed check throws.
	/// </summary>
	public static class CUfxAssert
	{
		public static void IsNotNull(object i_oObject)
		{
			IsNotNull(i_oObject, "Object is a null reference");
		}

		public static void IsNotNull(object i_oObject, string i_sMessage)
		{
			if (i_oObject == null)
			{
				throw new CNullReferenceException(i_sMessage);
			}
		}

		/// <summary>
		/// Checks that a field is assigned once: it must still be null and the new value not.
		/// </summary>
		public static void IsFirstAssignment_NotNull(object i_oCurrent, object i_oNewValue)
		{
			IsNotNull(i_oNewValue, "The assigned value is a null reference");
			if (i_oCurrent != null)
			{
				throw new CInvalidArgumentException("The field is already assigned");
			}
		}

		public static void StringNotEmpty(string i_sString)
		{
			if (string.IsNullOrEmpty(i_sString))
			{
				throw new CInvalidArgumentException("The string is null or empty");
			}
		}

		public static void Assert(bool i_bCondition, string i_sFormat, params object[] i_oarrArgs)
		{
			if (!i_bCondition)
			{
				throw new CExceptionBase("Assertion failed: " + string.Format(i_sFormat, i_oarrArgs));
			}
		}

		/// <summary>
		/// Marks a place that the program must never reach.
		/// </summary>
		public static void Impossible(string i_sFormat, params object[] i_oarrArgs)
		{
			throw new CExceptionBase("Impossible: " + string.Format(i_sFormat, i_oarrArgs));
		}

		/// <summary>
		/// Called by a finalizer: the object was not disposed.
		/// </summary>
		public static void Finalizer(object i_oObject)
		{
			throw new CExceptionBase(string.Format("Object of type {0} was finalized without Dispose", i_oObject.GetType().FullName));
		}
	}
}
