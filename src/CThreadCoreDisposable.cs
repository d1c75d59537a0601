using System;
using System.Threading;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
	/// <summary>
	/// Implements the standard IDisposable interface for the {@link CThreadCore} class.
	/// The reason for creating a separate class is to keep the {@link CThreadCore} class
	/// maximally independent and small in size.
	/// </summary>
	public abstract class CThreadCoreDisposable : CThreadCore, IDisposable
	{
		#region constructors
		/// <summary>
		/// Clipping of the parent class constructors.
		/// </summary>
		protected CThreadCoreDisposable()
		{
		}

		/// <summary>
		/// Clipping of the parent class constructors.
		/// </summary>
		/// <param name="i_oExternFinishedEvent">An extern event to set when the work is done</param>
		protected CThreadCoreDisposable(AutoResetEvent i_oExternFinishedEvent) : base(i_oExternFinishedEvent)
		{
		}

		/// <summary>
		/// Clipping of the parent class constructors.
		/// </summary>
		/// <param name="i_sThreadName">The thread's name</param>
		protected CThreadCoreDisposable(string i_sThreadName) : base(i_sThreadName)
		{
		}

		/// <summary>
		/// Clipping of the parent class constructors.
		/// </summary>
		/// <param name="i_sThreadName">The thread's name</param>
		/// <param name="i_oExternFinishedEvent">An extern event to set when the work is done</param>
		protected CThreadCoreDisposable(string i_sThreadName, AutoResetEvent i_oExternFinishedEvent) : base(i_sThreadName, i_oExternFinishedEvent)
		{
		}
		#endregion

		#region IDisposable implementation

		~CThreadCoreDisposable()
		{
			try
			{
				// false tells Dispose(bool) that it runs on the finalizer thread, where other
				// managed objects may already be finalized.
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
			try
			{
				DisposePrv(true);
				// DisposePrv logs exceptions from Dispose(bool) itself, so this line is still
				// reached after a failing Dispose(bool).
				GC.SuppressFinalize(this);
			}
			catch (Exception oEx)
			{
				CExceptionSink.LogException(oEx);
			}
		}

		private void DisposePrv(bool i_bDisposing)
		{
			//test here if it is already disposed since we are not calling
			//a parent's Dispose/Finalize
			lock (m_oLockObject)
			{
				// Repeated Dispose calls, or the finalizer after Dispose, run Dispose(bool) only
				// once.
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
				// This is set even when Dispose(bool) threw, so a failed disposal is not retried.
				m_bDisposed = true;
			}
		}

		protected abstract void Dispose(bool i_bDisposing);
		#endregion

		/// <summary>
		/// Flag indicating the object has already been disposed.
		/// </summary>
		private bool m_bDisposed;

		/// <summary>
		/// A lock for the m_bDisposed variable.
		/// </summary>
		private readonly object m_oLockObject = new object();
	}
}
