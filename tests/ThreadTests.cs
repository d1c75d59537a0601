/*
 * Tests of CThreadCoreDisposable, the UEX log of CThreadCore and CClassWithLogBase. CWorker
 * records IsWorking from inside its thread body and blocks on m_oGo until the test releases it. It
 * then throws m_oToThrow if set, and counts its Dispose(bool) calls. The tests check the started,
 * finished and extern events, one dispose per object, how escaped exceptions of three kinds are
 * written, and that the log core is assigned once.
 */
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Telviro.Interfaces.Common.Base.Utils;
using Xunit;

namespace Telviro.Common.Base.Utils.Tests
{
	public class ThreadTests
	{
		private class CWorker : CThreadCoreDisposable
		{
			public readonly ManualResetEvent m_oGo = new ManualResetEvent(false);
			public Exception m_oToThrow;
			public bool m_bWorkingInside;
			public int m_nDisposeCount;

			public CWorker(string i_sName, AutoResetEvent i_oExtern) : base(i_sName, i_oExtern)
			{
			}

			public CWorker() : base()
			{
			}

			/// <summary>
			/// Recording IsWorking here, before waiting on m_oGo, shows whether the flag is already
			/// set while the thread body runs.
			/// </summary>
			protected override void Worker()
			{
				m_bWorkingInside = IsWorking();
				m_oGo.WaitOne();
				if (m_oToThrow != null)
				{
					throw m_oToThrow;
				}
			}

			/// <summary>
			/// Counting the calls shows whether repeated disposal reaches this override only once.
			/// </summary>
			protected override void Dispose(bool i_bDisposing)
			{
				m_nDisposeCount++;
			}
		}

		private class CLogCore : IApplicationLogCore
		{
		}

		[Fact]
		public void Worker_RunsAndSignalsStartAndFinish()
		{
			AutoResetEvent oExtern = new AutoResetEvent(false);
			using CWorker oWorker = new CWorker("worker", oExtern);
			Assert.False(oWorker.IsWorking());
			oWorker.RunWorkerThread();
			// IsWorking is true right after RunWorkerThread returns, and p_oStarted is already
			// set, while the worker is still blocked on m_oGo.
			Assert.True(oWorker.IsWorking());
			Assert.True(oWorker.p_oStarted.WaitOne(0));
			Assert.False(oWorker.p_oFinished.WaitOne(0));
			Assert.Equal("worker", oWorker.p_oThread.Name);

			oWorker.m_oGo.Set();
			// The extern event from the constructor is set when the worker ends; by then
			// p_oFinished is set and IsWorking is false.
			Assert.True(oExtern.WaitOne(5000));
			Assert.True(oWorker.p_oFinished.WaitOne(0));
			Assert.False(oWorker.IsWorking());
			Assert.True(oWorker.m_bWorkingInside);
			oWorker.Dispose();
			// The count is 1 after this Dispose; the using statement disposes again when the test
			// ends.
			Assert.Equal(1, oWorker.m_nDisposeCount);
		}

		[Fact]
		public void SetExternFinishedEvent_IsSetOnce()
		{
			CWorker oWorker = new CWorker();
			AutoResetEvent oExtern = new AutoResetEvent(false);
			oWorker.SetExternFinishedEvent(oExtern);
			// A second extern event is refused; m_oGo is set before the run, so the worker ends at
			// once and sets the first one.
			Assert.Throws<CInvalidArgumentException>(() => oWorker.SetExternFinishedEvent(new AutoResetEvent(false)));
			oWorker.m_oGo.Set();
			oWorker.RunWorkerThread();
			Assert.True(oExtern.WaitOne(5000));
			oWorker.Dispose();
		}

		[Fact]
		public void EscapedExceptions_AreWrittenToTheUEXLog()
		{
			string sLogName = "UEX-" + Guid.NewGuid().ToString("N");
			// A unique log name keeps this run's file apart; it is read below as <name>.UEX from
			// the current directory and deleted at the end.
			CThreadCore.ChangeUEXLogName(sLogName);
			// One exception of each kind: a .NET one, one derived from CExceptionBase, and an
			// event signal, logged with the types .NET, AppExc and Signal.
			Exception[] oarrExceptions =
				{
					new InvalidOperationException("dotnet failure"),
					new CInvalidArgumentException("app failure"),
					new CEventsHandler.CEventSignal(7, 1, 2),
				};
			try
			{
				for (int nI = 0; nI < oarrExceptions.Length; nI++)
				{
					using CWorker oWorker = new CWorker("thr" + nI, null);
					oWorker.m_oToThrow = oarrExceptions[nI];
					oWorker.m_oGo.Set();
					oWorker.RunWorkerThread();
					Assert.True(oWorker.p_oFinished.WaitOne(5000));
				}
				string[] sarrLog = File.ReadAllLines(sLogName + ".UEX");
				string sLog = string.Join("\n", sarrLog);
				Assert.Contains("ThrName(thr0) Type(.NET) InvalidOperationException ", sLog);
				Assert.Contains("####", sLog);
				Assert.Contains("dotnet failure", sLog);
				Assert.Contains("ThrName(thr1) Type(AppExc) CInvalidArgumentException ", sLog);
				Assert.Contains("ThrName(thr2) Type(Signal) CEventSignal ", sLog);
				Assert.Contains("EventsTabId(7), Group(1), Event(2)", sLog);
				// The first line starts with the time, the process id, and the thread id padded
				// inside Thr(...) before the thread name.
				Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} " + Environment.ProcessId + @" Thr\( +\d+\) ThrName\(thr0\)", sarrLog[0]);
			}
			finally
			{
				File.Delete(sLogName + ".UEX");
			}
		}

		[Fact]
		public void ClassWithLogBase_KeepsTheLogCoreAssignedOnce()
		{
			CLogCore oLog = new CLogCore();
			// The constructor with a log core stores it and rejects null. The parameterless one
			// leaves it unset, so reading it throws until Ctor_SetApplicationLogCore sets it,
			// which works only once.
			Assert.Same(oLog, new CClassWithLogBase(oLog).p_oApplicationLogCore);
			Assert.Throws<CNullReferenceException>(() => new CClassWithLogBase(null));

			CClassWithLogBase oLater = new CClassWithLogBase();
			Assert.Throws<CNullReferenceException>(() => oLater.p_oApplicationLogCore);
			oLater.Ctor_SetApplicationLogCore(oLog);
			Assert.Same(oLog, oLater.p_oApplicationLogCore);
			Assert.Throws<CInvalidArgumentException>(() => oLater.Ctor_SetApplicationLogCore(new CLogCore()));
		}
	}
}
