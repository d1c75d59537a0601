using Telviro.Common.Base.CoreUtils;
using Telviro.Interfaces.Common.Base.Utils;
namespace Telviro.Common.Base.Utils {
	/// <summary>
	/// Base for types that log through an IApplicationLogCore. It is set once: by the first
	/// constructor or, after the parameterless one, by Ctor_SetApplicationLogCore.
	/// </summary>
	public class CClassWithLogBase {
		#region Constructors
		public CClassWithLogBase(IApplicationLogCore i_oApplicationLogCore) {
			CUfxAssert.IsNotNull(i_oApplicationLogCore);
			m_oApplicationLogCore = i_oApplicationLogCore;
		}


		public CClassWithLogBase() {
		}
		#endregion


		#region Public operations
		/// <summary>
		///   Metoda powinna być używana w ciele konstruktora, jeżeli nie był używany konstruktor, przyjmujący parametr <c>IApplicationCore</c>
		/// </summary>
		/// <param name="i_oApplicationLogCore"></param>
		public void Ctor_SetApplicationLogCore(IApplicationLogCore i_oApplicationLogCore) {
			// Must run inside the constructor of a derived class, before p_oApplicationLogCore is
			// first read.
			CUfxAssert.IsFirstAssignment_NotNull(m_oApplicationLogCore, i_oApplicationLogCore);
			m_oApplicationLogCore = i_oApplicationLogCore;
		}
		#endregion


		#region Public properties
		/// <summary>
		///   Właściwość umożliwia dostęp do <c>IApplicationLog</c> dla klasy dziedziczącej
		/// </summary>
		public IApplicationLogCore p_oApplicationLogCore
		{
			get
			{
				// Reading before the log core is assigned trips this assert instead of returning
				// null.
				CUfxAssert.IsNotNull(m_oApplicationLogCore);
				return m_oApplicationLogCore;
			}
		}
		#endregion


		#region Private fields
		private IApplicationLogCore m_oApplicationLogCore;
		#endregion
	}
}
