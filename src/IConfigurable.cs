/*
 * Contract for types that configure themselves from a CXMLConfigEx object.
 */
namespace Telviro.Common.Base.Utils
{
  public interface IConfigurable
  {
    void Configure(CXMLConfigEx i_oConfig);
  }
}
