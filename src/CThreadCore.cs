using System;
using System.Threading;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
	/// <summary>
	/// Base class for any thread class that has a parametreless worker method.
	/// </summary>
	public abstract class CThreadCore
	{
		/// <summary>
		/// Implements the work to be done by the thread
		/// </summary>
		protected abstract void Worker();

		/// <summary>
		/// Initializes the thread without a name and without an extern finished event.
		/// </summary>
		protected CThreadCore() : this(null, null)
		{
		}

		/// <summary>
		/// Passes an extern reset event as an additional argument to
		/// increase the reusability of the class. Very useful for tests.
		/// </summary>
		/// <param name="i_oExternFinishedEvent">An extern event to set when the work is done</param>
		protected CThreadCore(AutoResetEvent i_oExternFinishedEvent) : this(null, i_oExternFinishedEvent)
		{
		}

		/// <summary>
		/// Initializes the thread with the given name.
		/// </summary>
		/// <param name="i_sThreadName">The thread's name</param>
		protected CThreadCore(string i_sThreadName) : this(i_sThreadName, null)
		{
		}

		/// <summary>
		/// Initializes the required fields as well as the thread.
		/// The thread is not started initially.
		/// </summary>
		/// <param name="i_sThreadName">The thread's name</param>
		/// <param name="i_oExternFinishedEvent">An extern event to set when the work is done</param>
		protected CThreadCore(string i_sThreadName, AutoResetEvent i_oExternFinishedEvent)
		{
			// The thread is created here but started only by RunWorkerThread. A Thread can be
			// started once, so each instance runs Worker at most once.
			m_oThread = new Thread(new ThreadStart(WorkerPrv));
			if (i_sThreadName != null)
			{
				m_oThread.Name = i_sThreadName;
			}
			m_oExternFinishedEvent = i_oExternFinishedEvent;
		}

		/// <summary>
		/// Sets the extern finished event if it was unspecified in the constructor.
		/// This method can set it only once.
		/// </summary>
		/// <param name="i_oExternFinishedEvent">An extern event to set when the work is done</param>
		public void SetExternFinishedEvent(AutoResetEvent i_oExternFinishedEvent)
		{
			// After the assertion a null argument is ignored, and any event already stored stays
			// unchanged.
			CUfxAssert.IsFirstAssignment_NotNull(m_oExternFinishedEvent, i_oExternFinishedEvent);

			if (i_oExternFinishedEvent == null)
			{
				return;
			}
			m_oExternFinishedEvent = i_oExternFinishedEvent;
		}

		#region rule - automatically generated public properties

		public Thread p_oThread
		{
			get { return m_oThread; }
		}

		/// <summary>
		/// Returns ManualResetEvent object that should be used when calling
		/// thread synchronization methods and waiting for the thread finishing.
		/// </summary>
		public WaitHandle p_oFinished
		{
			get
			{
				lock (m_oLockObject)
				{
					return m_oFinished;
				}
			}
		}

		/// <summary>
		/// Returns ManualResetEvent object that should be used when calling
		/// thread synchronization methods and waiting for the thread initializing.
		/// </summary>
		public WaitHandle p_oStarted
		{
			get
			{
				lock (m_oLockObject)
				{
					return m_oStarted;
				}
			}
		}

		#endregion

		/// <summary>
		/// Starts the thread and waits up to 30 seconds until it has started
		/// or finished its work.
		/// </summary>
		public void RunWorkerThread()
		{
			m_oThread.Start();

			//wait until the initialization part will be executed or the worker function
			//will be finished. It is a main reason why it was decided to introduce this class
			WaitHandle[] oHandlesArray = new WaitHandle[2];
			oHandlesArray[0] = p_oStarted;
			oHandlesArray[1] = p_oFinished;
			// Waiting on both handles covers a worker that finishes before this wait begins:
			// Started is reset by then, but Finished stays set. The WaitAny result is ignored, so
			// after 30000 ms the call returns whether or not the thread has started.
			WaitHandle.WaitAny(oHandlesArray, 30 * 1000, false);
		}

		/// <summary>
		/// Allows the client to see if the thread is currently executing the worker function.
		/// </summary>
		/// <returns>
		/// <code>true</code> The thread is working.
		/// <br><code>false</code> The thread is not working.
		/// </returns>
		public bool IsWorking()
		{
			// A zero timeout only polls. This is true from just before Worker runs until the
			// finally block resets Started, and false before the start and after the finish.
			return m_oStarted.WaitOne(0, false);
		}

		/// <summary>
		/// Changes the name of the log of unhandled exceptions.
		/// </summary>
		/// <param name="i_sLogName">New name of the log file</param>
		public static void ChangeUEXLogName(string i_sLogName)
		{
			try
			{
				// The log is static, so the new name applies to the threads of all instances and
				// derived classes. A failure is logged, not thrown.
				sm_oLog.ChangeLogName(i_sLogName);
			}
			catch (Exception oEx)
			{
				CExceptionSink.LogException(oEx);
			}
		}

		/// <summary>
		/// Returns the managed ID of the current thread.
		/// </summary>
		public static int GetThreadId()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		#region private methods
		/// <summary>
		/// Does all what has to be done between starting the thread and by a signal from a caller.
		/// Catches all exceptions that are not handled elsewhere and calls the worker function.
		/// </summary>
		private void WorkerPrv()
		{
			try
			{
				//indication that the initialization process has started, note finished is still not reset
				m_oStarted.Set();

				//in turn, activate the worker function
				Worker();
			}
			catch (ThreadAbortException)
			{
				// Aborts are not logged. The runtime rethrows the abort after this block, and the
				// finally below still signals Finished.
				return;
			}
			catch (CSignalBase oSigEx)
			{
				// No exception leaves the thread. Each kind is logged with its own label, and the
				// thread ends normally. m_oThread.Name is null for an unnamed thread.
				sm_oLog.LogSignal(m_oThread.Name, oSigEx);
			}
			catch (CExceptionBase oAppEx)
			{
				sm_oLog.LogAppExc(m_oThread.Name, oAppEx);
			}
			catch (Exception oEx)
			{
				sm_oLog.LogOther(m_oThread.Name, oEx);
			}
			finally
			{
				lock (m_oLockObject)
				{
					// Started is reset before Finished is set, so a thread woken by Finished sees
					// IsWorking as false.
					m_oStarted.Reset();
					m_oFinished.Set();
					//Optional external event that has been set when the job is done
					if (m_oExternFinishedEvent != null)
					{
						// The extern event is an AutoResetEvent: it releases one waiter and then
						// resets itself, unlike Finished, which stays set.
						m_oExternFinishedEvent.Set();
					}
				}
			}
		}
		#endregion

		#region private fields
		private readonly Thread m_oThread;

		/// <summary>
		/// Signals the thread has finished its work.
		/// </summary>
		private readonly ManualResetEvent m_oFinished = new ManualResetEvent(false);

		/// <summary>
		/// Signals the thread has started its work.
		/// </summary>
		private readonly ManualResetEvent m_oStarted = new ManualResetEvent(false);

		/// <summary>
		/// Sets the semaphore set/reset rule - prevent them from setting in multiple threads.
		/// </summary>
		private readonly object m_oLockObject = new object();

		/// <summary>
		/// Unhandled exceptions of all kinds are written into one log file using this instance.
		/// It is static because we want them to be globally accessible by all instances of
		/// the class and derived classes.
		/// </summary>
		private static readonly CUnhandledExceptionLog sm_oLog = new CUnhandledExceptionLog(null, "", true);

		/// <summary>
		/// External event an instance of this class can be sent upon thread's finishing.
		/// Useful for testing application frameworks in order that they do not use the main
		/// application semephore being controlled by this instance; Can be NULL.
		/// </summary>
		private AutoResetEvent m_oExternFinishedEvent;
		#endregion

		#region private inner classes
		/// <summary>
		/// Tracks unhandled exceptions of this class.
		/// </summary>
		private class CUnhandledExceptionLog : CTraceCore
		{
			/// <summary>
			/// Specifies the contents of a message.
			/// </summary>
			private static readonly CMessageField[] def_oMessageFieldsArray =
				{
					new CMessageField(EMessageFieldType.bitTime),
					new CMessageField(EMessageFieldType.bitProcId),
					new CMessageField(EMessageFieldType.bitPointer, "Thr({0,8})"),
					new CMessageField(EMessageFieldType.bitString, "ThrName({0})"),
					new CMessageField(EMessageFieldType.bitString, "Type({0})"),
					new CMessageField(EMessageFieldType.bitString),
					new CMessageField(EMessageFieldType.bitNothing),
					new CMessageField(EMessageFieldType.bitString, "\n\n{0}\n"),
				};

			/// <summary>
			/// Initializes the parent class.
			/// </summary>
			/// <param name="i_sDirectory">see the parent class</param>
			/// <param name="i_sLogName">see the parent class</param>
			/// <param name="i_bAppendLog">see the parent class</param>
			public CUnhandledExceptionLog(string i_sDirectory, string i_sLogName, bool i_bAppendLog) :
				base(i_sDirectory, "UEX", i_sLogName, null, null, 0, def_oMessageFieldsArray, i_bAppendLog, 1)
			{
			}

			/// <summary>
			/// This is the only way to log .NET exceptions.
			/// </summary>
			public void LogOther(string i_sThreadName, Exception i_oException)
			{
				try
				{
					// .NET exceptions get a fourth field, the separator line, after the thread
					// name, kind and type name.
					object[] oFields =
					{
						i_sThreadName, ".NET", i_oException.GetType().Name,
						"#######################################################################"
					};
					Trace(oFields, i_oException.ToString());
				}
				catch (Exception oEx)
				{
					CExceptionSink.LogException(oEx);
				}
			}

			public void LogSignal(string i_sThreadName, CSignalBase i_oSignalException)
			{
				try
				{
					object[] oFields = { i_sThreadName, "Signal", i_oSignalException.GetType().Name };
					Trace(oFields, i_oSignalException.ToString());
				}
				catch (Exception oEx)
				{
					CExceptionSink.LogException(oEx);
				}
			}

			public void LogAppExc(string i_sThreadName, CExceptionBase i_oAppException)
			{
				try
				{
					object[] oFields = { i_sThreadName, "AppExc", i_oAppException.GetType().Name };
					Trace(oFields, i_oAppException.ToString());
				}
				catch (Exception oEx)
				{
					CExceptionSink.LogException(oEx);
				}
			}
		}
		#endregion
	}
}
