/*
 * Contract for application logging at six levels: fatal error, error, warning, low, medium and
 * high. Each level has a plain-message overload and an overload that takes params arguments. The
 * contract also exposes the underlying log core and flushing.
 */
using Telviro.Interfaces.Common.Base.Utils;

namespace Telviro.Common.Base.Utils
{
  public interface IApplicationLog
  {
    void LogFatalError(
      string i_sMessage);
    void LogFatalError(
      string i_sMessage, 
      params object[] i_oParams);

    void LogError(
      string i_sMessage);
    void LogError(
      string i_sMessage, 
      params object[] i_oParams);

    void LogWarning(
      string i_sMessage);
    void LogWarning(
      string i_sMessage, 
      params object[] i_oParams);
  
    void LogLow(
      string i_sMessage);
    void LogLow(
      string i_sMessage, 
      params object[] i_oParams);

    void LogMedium(
      string i_sMessage);
    void LogMedium(
      string i_sMessage, 
      params object[] i_oParams);

    void LogHigh(
      string i_sMessage);
    void LogHigh(
      string i_sMessage, 
      params object[] i_oParams);

    IApplicationLogCore p_oLogCore { get; }
    
    void Flush();
    
    /// <summary>
    /// Overload of Flush with a flag the parameterless form lacks; the shown code does not define
    /// its effect.
    /// </summary>
    void Flush(
      bool i_bWriteImmediately);
  }
}
