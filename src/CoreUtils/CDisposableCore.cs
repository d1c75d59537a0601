using System;

namespace Telviro.Common.Base.CoreUtils
{
	/// <summary>
	/// Implements the standard IDisposable pattern: the subclass frees its resources in Dispose(bool).
	/// </summary>
	public abstract class CDisposableCore : IDisposable
	{
		~CDisposableCore()
		{
			try
			{
				DisposePrv(false);
				CUfxAssert.Finalizer(this);
			}
			catch (Exception oEx)
			{
				CExceptionSink.LogException(oEx);
			}
		}

		public void Dispose()
		{
			DisposePrv(true);
			GC.SuppressFinalize(this);
		}

		protected abstract void Dispose(bool i_bDisposing);

		/// <summary>
		/// Runs Dispose(bool) once; its exceptions are logged.
		/// </summary>
		private void DisposePrv(bool i_bDisposing)
		{
			lock (m_oLockObject)
			{
				if (m_bDisposed)
				{
					return;
				}
				try
				{
					Dispose(i_bDisposing);
				}
				catch (Exception oEx)
				{
					CExceptionSink.LogException(oEx);
				}
				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Flag indicating the object has already been disposed.
		/// </summary>
		private bool m_bDisposed;

		private readonly object m_oLockObject = new object();
	}
}
