/*
 * Turns a System.Threading.Timer into a wait handle that becomes signalled when a delay elapses.
 * The constructor creates either an auto-reset or a manual-reset event and hands it to the timer
 * as callback state. StartTimer arms the timer, and the callback sets the event on a thread-pool
 * thread. StopTimer disarms the timer and resets the event. The lock and the m_bStarted flag
 * together keep a callback that races with StopTimer from leaving the event signalled. Callers
 * wait on p_oEvent.
 */
using System;
using System.Threading;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
  public class CEventTimer : CDisposableCore
  {
    #region Változók
    /// <summary>
    /// Only one of the two events is created, chosen by the constructor argument. Reset, Set and
    /// p_oEvent test the manual one for null to decide which to use.
    /// </summary>
    private readonly AutoResetEvent m_oAEvent;
    private readonly ManualResetEvent m_oMEvent;
    private readonly Timer m_oTimer;
    private Boolean m_bStarted = false;
    private readonly Object m_oLockObject = new Object();
    #endregion
    
    public CEventTimer(
      Boolean i_bAutoReset)
    {
      TimerCallback l_oCallback = new TimerCallback(TimerEvent);

      Object l_oTimerState = null;
      if(i_bAutoReset)
      {
        m_oAEvent = new AutoResetEvent(false);
        l_oTimerState = m_oAEvent;
      }
      else
      {
        m_oMEvent = new ManualResetEvent(false);
        l_oTimerState = m_oMEvent;
      } //if
      // A due time and period of -1 create the timer disarmed.
      m_oTimer = new Timer(l_oCallback, l_oTimerState, -1, -1);
    } //CEventTimer
    
    public void StartTimer(TimeSpan i_tmTime)
    {
      // The TimeSpan is truncated to whole milliseconds, so 1.5 s becomes 1500, and the timer
      // fires once.
      StartTimer((Int64)i_tmTime.TotalMilliseconds, -1);
    } //StartTimer
    
    public void StartTimer(Int32 i_nTime)
    {
      StartTimer(i_nTime, -1);
    } //StartTimer
    
    public void StartTimer(
      Int64 i_nTime, 
      Int64 i_nPeriod)
    {
      if(m_bStarted)
      {
        // Restarting stops first, which also resets the event, so a signal left from the previous
        // run cannot satisfy a wait on the new one.
        StopTimer();
      } //if
      m_bStarted = true;
      // A period of -1 fires once; a positive period sets the event again each period.
      m_oTimer.Change(i_nTime, i_nPeriod);
    } //StartTimer
    
    public void StopTimer()
    {
      if(!m_bStarted)
      {
        return;
      } //if
      
      m_oTimer.Change(-1, -1);
      m_bStarted = false;
      lock (m_oLockObject)
      {
        // m_bStarted is already false at this point. A callback that held the lock earlier has its
        // signal cleared here, and one arriving later returns without setting.
        Reset();
      }
    } //StopTimer

    public void Reset()
    {
      if(m_oMEvent != null)
      {
        m_oMEvent.Reset();
      }
      else
      {
        CUfxAssert.IsNotNull (m_oAEvent, "m_oAEvent == null");
        m_oAEvent.Reset();
      } //if
    } //Reset
    
    public void Set()
    {
      if(m_oMEvent != null)
      {
        m_oMEvent.Set();
      }
      else
      {
        CUfxAssert.IsNotNull (m_oAEvent, "m_oAEvent == null");
        m_oAEvent.Set();
      } //if
    } //Set
    
    #region Properties
    public WaitHandle p_oEvent
    {
      get
      {
        if(m_oMEvent != null)
        {
          return m_oMEvent;
        }
        else
        {
          CUfxAssert.IsNotNull (m_oAEvent, "m_oAEvent == null");
          return m_oAEvent;
        } //if
      } //get
    } //p_oEvent
    #endregion
    
    protected override void Dispose(
      Boolean i_bDisposing)
    {
      if(i_bDisposing)
      {
        // Only the explicit-dispose path releases the timer; the finalizer path does nothing here.
        if(this.m_oTimer != null)
        {
          this.m_oTimer.Dispose();
        } //if
      } //if
    } //Dispose
    
    #region Privát metódusok
    private void TimerEvent(Object i_oState)
    {
      lock (m_oLockObject)
      {
        if (!m_bStarted)
        {
          return;
        }
        
        // The state is the event chosen in the constructor, so exactly one of the two casts
        // succeeds.
        AutoResetEvent l_oAEvent = i_oState as AutoResetEvent;
        if(l_oAEvent != null)
        {
          l_oAEvent.Set();
          return;
        }
        
        ManualResetEvent l_oMEvent = i_oState as ManualResetEvent;
        if(l_oMEvent != null)
        {
          l_oMEvent.Set();
          return;
        }

        CUfxAssert.Impossible("i_oState as ManualResetEvent == null");
      }
    } //TimerEvent
    #endregion
  } //class CEventTimer
}
