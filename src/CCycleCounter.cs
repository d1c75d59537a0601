/*
 * A counter that steps through the inclusive range min to max and wraps back to min after max.
 * When it wraps, it advances the counter tied to it, if any. Tied counters therefore carry over
 * like the digits of an odometer: each full cycle of one counter moves the next one a single step.
 * Set places the value in the range, and Next steps it.
 */
using System;

using Telviro.Common.Base.CoreUtils;

namespace Telviro.Common.Base.Utils
{
  public class CCycleCounter
  {
    #region Változók
    private readonly UInt64 m_ulMin;
    private readonly UInt64 m_ulMax;
    private UInt64 m_ulValue;
    /// <summary>
    /// Counter advanced once each time this one wraps; null means no carry.
    /// </summary>
    private CCycleCounter m_oTiedCounter = null;
    #endregion
    

    public CCycleCounter(
      UInt64 i_ulMin, 
      UInt64 i_ulMax, 
      UInt64 i_ulInitValue)
      : this(i_ulMin, i_ulMax)
    {
      // Values below min are raised to min; for example min 5, max 9, init 2 gives 5. A value
      // above max fails the assertion in Set first.
      Set(i_ulInitValue);
    } //CCycleCounter
    
    public CCycleCounter(
      UInt64 i_ulMin, 
      UInt64 i_ulMax)
    {
      CUfxAssert.Assert ((i_ulMax >= i_ulMin), "i_ulMax({0}) < i_ulMin({1})", i_ulMax, i_ulMin);
      m_ulMax = i_ulMax;
      m_ulMin = i_ulMin;
    } //CCycleCounter
    
    public CCycleCounter(
      CCycleCounter i_oObj)
    {
      CUfxAssert.IsNotNull (i_oObj);
      m_ulMin = i_oObj.m_ulMin;
      m_ulMax = i_oObj.m_ulMax;
      m_ulValue = i_oObj.m_ulValue;
      // The reference is copied, so the copy and the original advance the same tied counter when
      // either wraps.
      m_oTiedCounter = i_oObj.m_oTiedCounter;
    } //CCycleCounter

    #region Methods
    
    public UInt64 Set()
    {
      m_ulValue = m_ulMin;
      return p_ulGet;
    }

    public UInt64 Set(UInt64 i_ulInitValue)
    {
      CUfxAssert.Assert ((i_ulInitValue <= m_ulMax), "i_ulInitValue({0}) <= m_ulMax({1})", i_ulInitValue, m_ulMax);
      if (i_ulInitValue < m_ulMin)
      {
        m_ulValue = m_ulMin;
      }
      else if (i_ulInitValue > m_ulMax)
      {
        m_ulValue = m_ulMax;
      }
      else
      {
        m_ulValue = i_ulInitValue;
      }
      return p_ulGet;
    }

    public UInt64 Next()
    {
      // At max the value wraps to min; with min 0 and max 2 the sequence is 0, 1, 2, 0. A wrap
      // then steps the tied counter, which may wrap in turn and carry further down the chain.
      if(m_ulValue == m_ulMax)
      {
        m_ulValue = m_ulMin;
        if (m_oTiedCounter != null)
        {
          m_oTiedCounter.Next();
        }
      }
      else
      {
        ++m_ulValue;
      }
      
      return p_ulGet;
    }//Next
    
    public UInt64 Next(out Boolean o_bTurnedOver)
    {
      if(m_ulValue == m_ulMax)
      {
        m_ulValue = m_ulMin;
        // True only on the step that wrapped from max back to min.
        o_bTurnedOver = true;
        if (m_oTiedCounter != null)
        {
          m_oTiedCounter.Next();
        }
      }
      else
      {
        ++m_ulValue;
        o_bTurnedOver = false;
      }
      
      return p_ulGet;
    }//Next
    
    #endregion
    
    #region Properties
    public UInt64 p_ulGet
    {
      get{ return m_ulValue;}
    } //p_ulGet
    #endregion
  
    #region Publikus metódusok
    public void Tie(CCycleCounter i_oCounter)
    {
      // Replaces any earlier tie; passing null removes the carry.
      m_oTiedCounter = i_oCounter;
    }//Tie
    #endregion
  } //class CCycleCounter
}
