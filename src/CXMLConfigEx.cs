/*
 * Reads typed settings out of an XML configuration. One instance either loads a whole document
 * from a file, stream or string, or wraps a single node handed out by another instance. Every
 * typed read goes through GetStringPrv, which evaluates an XPath against the wrapped node,
 * requires exactly one match and can decrypt the text. The int, short, yes/no, list-index and enum
 * readers then parse that string, and the public wrappers turn the resulting EResult into a return
 * value, a default or a CXMLConfigException. Each public typed getter calls StartMethod first, so
 * that the one Log* helper it later calls can print and then clear the name held in m_sMethodName.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml ;
using System.Xml.XPath ;
using System.Security.Cryptography;

using Telviro.Common.Base.BasicTypes ;
using Telviro.Common.Base.CoreUtils ;


namespace Telviro.Common.Base.Utils
{
	#region public CXMLConfigEx

	
	/// <summary>
	/// Wraps one XmlNode, which is a whole document after LoadConfiguration, and answers XPath
	/// queries relative to it. Instances produced by node queries log through the same
	/// CDevelopTrace as their parent.
	/// </summary>
	public class CXMLConfigEx 
       {
                             
		#region private EResult enum

		/// <summary>
		/// Internal outcome of a private read; the public wrappers switch on it to decide whether
		/// to return, substitute a default or throw.
		/// </summary>
		private enum EResult
		{
			// Błąd ustawiony w przypadku powodzenia
			// operacji [Get*] - dany węzeł istnieje
			// i znaleziono poprawną wartość
			eSuccess = 1,
		
			// Błąd ustawiony w przypadku napotkania
			// pustej wartości pola. 
			// PAMIĘTAJ - oznacza to że wartość pola
			//			jest równa <string>.Empty
			//		   a nie "null"
			eEmptyField = 2,

			/// <summary>
			/// Checked by GetIndexFromListPrv, while GetStringPrv reports XML errors by throwing
			/// CXMLConfigException instead of returning this value.
			/// </summary>
			eException = 3,

			/// <summary>
			/// Returned by GetStringPrv when no navigator can be created or the XPath selects zero
			/// nodes or more than one, so an ambiguous path is treated the same as a missing one.
			/// </summary>
			eInvalidNode = 4,
			
			// Ustawiane przez funkcje *GetIndexFromList,
			// gdy znleziona wartość nie znajduje się na dozwolonej
			// liście wartości ewentualnych
			eNotOnList = 5
		};
									
		#endregion 
		
		#region constructors/destructor
		/// <summary>
		/// Leaves m_oNode null, so one of the LoadConfiguration overloads must run before any
		/// getter. The trace starts with logging off until p_bDTREnabled is set.
		/// </summary>
		public CXMLConfigEx() 
		{
			m_oDevTrace = new CDevelopTrace("Config", true, 0, 100);		
			m_oDevTrace.p_bLogOn = false;
			
		}
		
		/// <summary>
		/// Wraps an existing node and is used by the node queries. The given trace is stored and
		/// used for all logging, and decryption starts off whatever the creator's setting was,
		/// because m_bEnableDecryption is a per-instance field.
		/// </summary>
		public CXMLConfigEx(XmlNode i_oNode, CDevelopTrace i_oDevTrace)
		{
			CUfxAssert.IsNotNull(i_oNode) ;
			CUfxAssert.IsNotNull(i_oDevTrace) ;
			
			m_oDevTrace = i_oDevTrace;
			m_oNode	= i_oNode ;
		}
		
		#endregion
		
		#region Get functions
		
		/// <summary>
		/// Reads the Type and Version attributes of /Config/VersionInfo through absolute paths, so
		/// the result does not depend on which node this instance wraps. A missing attribute throws
		/// eMandatoryFieldMissing from GetString_Mandatory, so this method either returns true or
		/// throws.
		/// </summary>
		public bool GetBaseInfo(out string o_sConfigType, out string o_sConfigVersion)
		{	
			m_oDevTrace.Log(1, "GetVersionInfo\t\t(Begin)");
						
			o_sConfigType		= GetString_Mandatory("/Config/VersionInfo/@Type");
			o_sConfigVersion	= GetString_Mandatory("/Config/VersionInfo/@Version");
				
			m_oDevTrace.Log(1, "GetVersionInfo\t\t(Success) - ConfigType({0}), ConfigVersion({1})", 
							   o_sConfigType, o_sConfigVersion);
								
			return true;
		}
			
		/// <summary>
		/// Returns false only when the node is missing or ambiguous. Text that int.Parse rejects,
		/// including an empty value, arrives here as a CXMLConfigException from GetIntPrv and is
		/// rethrown after logging, so the empty-field branch below acts as a guard.
		/// </summary>
		public bool GetInt(string i_sXPath, out int o_nValue) {
			
			StartMethod("GetInt");
			EResult eResult;
			try{
				eResult = GetIntPrv(i_sXPath, out o_nValue);
			} catch (Exception oEx)
			{
				// LogException consumes the method name set by StartMethod, and the bare throw
				// then passes the exception on with its original stack.
				LogException(i_sXPath, oEx);			
				throw;
			}
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					return true;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					return false;
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					return false;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					return false;
			}		
		}
		
		/// <summary>
		/// Same flow as GetInt but with Int16.Parse, so a value outside -32768..32767, such as
		/// 40000, throws instead of returning false.
		/// </summary>
		public bool GetShort(string i_sXPath, out short o_nValue) {

			StartMethod("GetShort");
			EResult eResult;	
			try
			{
				eResult = GetShortPrv(i_sXPath, out o_nValue);

			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					return true;			
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					return false;			
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					return false;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					return false;
			}
		}
		
		
		/// <summary>
		/// Unlike the numeric readers, this treats an empty value as a valid result: the out string
		/// is empty and true is returned. False means the XPath matched zero nodes or several, and
		/// the out string is left empty.
		/// </summary>
		public bool GetString(string i_sXPath, out string o_sString) {
		
			StartMethod("GetString");
			EResult eResult;
			try
			{
				eResult = GetStringPrv(i_sXPath, out o_sString);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_sString);
					return true;			
				case EResult.eEmptyField:
					LogSuccessEmptyField(i_sXPath);
					return true;			
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					return false;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					return false;			
			}
		}
		
		/// <summary>
		/// Returns the markup of the wrapped node's children without the node's own tags. It
		/// asserts that a node is wrapped, which after the default constructor requires an earlier
		/// LoadConfiguration.
		/// </summary>
		public string GetInnerXML()
		{
			CUfxAssert.IsNotNull(m_oNode) ;
						
			string sXML = m_oNode.InnerXml ;
			
			m_oDevTrace.Log(1, "GetInnerXML - InnerXml({0})", sXML);
			
			return sXML ;
		}
		
		/// <summary>
		/// Accepts only the words listed in GetYesNoPrv, ignoring case. Any other text, including
		/// an empty value, throws eInvalidParamValue, so false is returned only for a missing or
		/// ambiguous node.
		/// </summary>
		public bool GetYesNo(string i_sXPath, out bool o_bValue) {
		
			StartMethod("GetYesNo");
			EResult eResult;
			try
			{
				eResult = GetYesNoPrv(i_sXPath, out o_bValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_bValue.ToString());
					return true;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					return false;			
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					return false;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					return false;			
			}		
		}
		#endregion

		#region Combined Get Functions
		
		
		#region String

		#region Mandatory
		/// <summary>
		/// Empty text passes this check and yields an empty string; only a missing or ambiguous
		/// node throws eMandatoryFieldMissing, and the message carries the full path from the root.
		/// </summary>
		public void GetString_Mandatory(string i_sXPath, out string o_sString) {

			StartMethod("GetString_Mandatory");

			EResult eResult;
			try
			{
				eResult = GetStringPrv(i_sXPath, out o_sString);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_sString);
					break;
				case EResult.eEmptyField:
					LogSuccessEmptyField(i_sXPath);
					break;		
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					// The root path prefix places the field absolutely in the message: a query for
					// @Host on the Db element under Config is reported as /Config/Db/@Host.
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public string GetString_Mandatory(string i_sXPath) {
	
			string sString;
			GetString_Mandatory(i_sXPath, out sString);
			
			return sString;
		}
		#endregion Mandatory
		
		#region Optional
		
		/// <summary>
		/// The default replaces only a missing or ambiguous node; a value that is present but empty
		/// comes back as an empty string, not as i_sDefault.
		/// </summary>
		public void GetString_Optional(string i_sXPath, out string o_sString, string i_sDefault) {

			StartMethod("GetString_Optional");
	
			EResult eResult;
			try
			{
				eResult = GetStringPrv(i_sXPath, out o_sString);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_sString);
					break;
				case EResult.eEmptyField:
					LogSuccessEmptyField(i_sXPath);
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_sDefault);
					o_sString = i_sDefault;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public string GetString_Optional(string i_sXPath, string i_sDefault) {
	
			string sString;
			GetString_Optional(i_sXPath, out sString, i_sDefault);
			
			return sString;
		}
		#endregion Optional

		#endregion

		#region Int
		#region Mandatory
		/// <summary>
		/// Malformed or empty text throws from GetIntPrv with eException, while a missing node
		/// throws eMandatoryFieldMissing here, so callers can tell the two cases apart by error
		/// code.
		/// </summary>
		public void GetInt_Mandatory(string i_sXPath, out int o_nValue) {

			StartMethod("GetInt_Mandatory");
			EResult eResult;
			
			try
			{
				eResult = GetIntPrv(i_sXPath, out o_nValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					break;			
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);				
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public int GetInt_Mandatory(string i_sXPath) {
	
			int nValue;
			GetInt_Mandatory(i_sXPath, out nValue);
			
			return nValue;
		}
		#endregion Mandatory
		
		#region Optional
		
		/// <summary>
		/// The default covers only a missing node. Text that is present but cannot be parsed as an
		/// int still throws: "12a" raises a CXMLConfigException instead of returning i_nDefault.
		/// </summary>
		public void GetInt_Optional(string i_sXPath, out int o_nValue, int i_nDefault) {

			StartMethod("GetInt_Optional ");
			
			EResult eResult;
			try
			{
				eResult = GetIntPrv(i_sXPath, out o_nValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					break;			
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					o_nValue = i_nDefault;					
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_nDefault.ToString());
					o_nValue = i_nDefault;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public int GetInt_Optional(string i_sXPath, int i_nDefault) {
	
			int nValue;
			GetInt_Optional(i_sXPath, out nValue, i_nDefault);
			
			return nValue;
		}
		#endregion Optional

		#endregion
		
		#region Short
		#region Mandatory
		/// <summary>
		/// Same contract as GetInt_Mandatory, with parsing done by Int16.Parse.
		/// </summary>
		public void GetShort_Mandatory(string i_sXPath, out short o_nValue) {

			StartMethod("GetShort_Mandatory");
			EResult eResult;
			
			try
			{
				eResult = GetShortPrv(i_sXPath, out o_nValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);				
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public short GetShort_Mandatory(string i_sXPath) {
	
			short nValue;
			GetShort_Mandatory(i_sXPath, out nValue);
			
			return nValue;
		}
		#endregion Mandatory
		
		#region Optional

		/// <summary>
		/// Same contract as GetInt_Optional: i_nDefault is used for a missing node, while
		/// out-of-range or malformed text still throws.
		/// </summary>
		public void GetShort_Optional(string i_sXPath, out short o_nValue, short i_nDefault) {

			StartMethod("GetShort_Optional");
			
			EResult eResult;
			try
			{
				eResult = GetShortPrv(i_sXPath, out o_nValue);	
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_nValue.ToString());
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					o_nValue = i_nDefault;					
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_nDefault.ToString());
					o_nValue = i_nDefault;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public short GetShort_Optional(string i_sXPath, short i_nDefault) {
	
			short nValue;
			GetShort_Optional(i_sXPath, out nValue, i_nDefault);
			
			return nValue;
		}
		#endregion Optional
		#endregion
		
		#region YesNo
		
		#region Mandatory
		/// <summary>
		/// A missing node throws eMandatoryFieldMissing, and text that is not one of the accepted
		/// words throws eInvalidParamValue from GetYesNoPrv.
		/// </summary>
		public void GetYesNo_Mandatory(string i_sXPath, out bool o_bValue) {

			StartMethod("GetYesNo_Mandatory");
			
			EResult eResult;
			try
			{
				eResult = GetYesNoPrv(i_sXPath, out o_bValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_bValue.ToString());
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);								
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public bool GetYesNo_Mandatory(string i_sXPath) {
	
			bool bValue;
			GetYesNo_Mandatory(i_sXPath, out bValue);
			
			return bValue;
		}
		#endregion Mandatory
		
		#region Optional
		/// <summary>
		/// i_bDefault applies only when the node is missing; a value that is present but not one of
		/// the accepted words still throws.
		/// </summary>
		public void GetYesNo_Optional(string i_sXPath, out bool o_bValue, bool i_bDefault) {

			StartMethod("GetYesNo_Optional");
			
			EResult eResult;
			try
			{
				eResult = GetYesNoPrv(i_sXPath, out o_bValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{
				case EResult.eSuccess:
					LogSuccess(i_sXPath, o_bValue.ToString());
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					o_bValue = i_bDefault;					
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_bDefault.ToString());
					o_bValue = i_bDefault;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public bool GetYesNo_Optional(string i_sXPath, bool i_bDefault) {
	
			bool bValue;
			GetYesNo_Optional(i_sXPath, out bValue, i_bDefault);
			
			return bValue;
		}
		#endregion Optional
		#endregion 

		#region Nodes

		/// <summary>
		/// Passing null as the name turns off filtering in the overload below.
		/// </summary>
		public ArrayList GetChildNodes(string i_sXPath) 
		{
			return GetChildNodes(i_sXPath, null);
		}

		/// <summary>
		/// Selects one node by XPath and wraps each of its direct children, keeping only children
		/// whose Name equals i_sNodeName when a name is given. XmlNode.ChildNodes also includes
		/// text and comment nodes, so an unfiltered call can return wrappers for those too. A
		/// missing node gives an empty list, never null.
		/// </summary>
		public ArrayList GetChildNodes(string i_sXPath, string i_sNodeName) 
		{
			try
			{
				CUfxAssert.StringNotEmpty(i_sXPath) ;
				
				XmlNode oNode = m_oNode.SelectSingleNode(i_sXPath) ;				
				if (oNode == null)
				{
						m_oDevTrace.Log(1, "GetChildNodes   \t(Success) - XPath({0}), Count({1})",
								LogGetPath(i_sXPath), 0);
					return new ArrayList(0) ;
				}

				XmlNodeList oNodeList = oNode.ChildNodes ;				
				ArrayList aResult = new ArrayList(oNodeList.Count) ;
				
				// A null or empty name means every child is kept.
				bool bFilterByName	= !CStringExt.IsNullOrEmpty(i_sNodeName);
												
				for (int ix=0; ix < oNodeList.Count; ix++) 
				{					
					if (! bFilterByName
						|| oNodeList[ix].Name == i_sNodeName ) 
					{
						// Each child gets its own wrapper that shares this instance's trace;
						// p_bEnableDecryption is not carried over and starts off.
						aResult.Add(new CXMLConfigEx(oNodeList[ix], m_oDevTrace));
					}
				}
				m_oDevTrace.Log(1, "GetChildNodes   \t(Success) - XPath({0}), Count({1})",
								LogGetPath(i_sXPath), aResult.Count);
								
				return aResult ;
			}
			catch (XmlException oExc)
			{
				m_oDevTrace.Log(1, "GetChildNodes   \t(Exception({0}) - XPath({1})",
								oExc.Message, LogGetPath(i_sXPath));
								
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eException, 
											  LogGetPath(i_sXPath),	oExc);
			}
		}
	
		/// <summary>
		/// Unlike GetChildNodes, a missing match returns null, so callers must check the result
		/// before use. When several nodes match, SelectSingleNode takes the first in document
		/// order.
		/// </summary>
		public CXMLConfigEx GetChildNode(string i_sXPath) 
		{
			try
			{
				XmlNode oNode = m_oNode.SelectSingleNode(i_sXPath) ;
				if (oNode == null)
				{
					m_oDevTrace.Log(1, "GetChildNode    \t(Not found) - XPath({0})",
								    	LogGetPath(i_sXPath), 0);
					return null ;
				}
				else
				{
					m_oDevTrace.Log(1, "GetChildNode    \t(Success) - XPath({0})",
											LogGetPath(i_sXPath), 0);
					return new CXMLConfigEx(oNode, m_oDevTrace) ;
				}
			}
			catch (XmlException oExc)
			{
				m_oDevTrace.Log(1, "GetChildNode    \t(Exception({0})) - XPath({1})",
								oExc.Message, LogGetPath(i_sXPath));
								
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eException, 
											  GetPathFromRoot() + i_sXPath, oExc);
			}
		}

		/// <summary>
		/// Returns a wrapper for every node the XPath selects, in document order, or an empty list
		/// when none match. GetChildNodes differs in that it expands the children of a single
		/// match.
		/// </summary>
		public ArrayList GetNodes(string i_sXPath) 
		{
			try
			{
				CUfxAssert.StringNotEmpty(i_sXPath) ;
				
				XmlNodeList	oNodeList = m_oNode.SelectNodes(i_sXPath);
				if (oNodeList == null || oNodeList.Count == 0)
				{
					m_oDevTrace.Log(1, "GetNodes       \t(Success) - XPath({0}), Count({1})",
								LogGetPath(i_sXPath), 0);
					return new ArrayList(0) ;
				}

				ArrayList aResult = new ArrayList(oNodeList.Count) ;
													
				foreach (XmlNode oNode in oNodeList) 
				{
					aResult.Add(new CXMLConfigEx(oNode, m_oDevTrace));
				}
				m_oDevTrace.Log(1, "GetNodes       \t(Success) - XPath({0}), Count({1})",
								LogGetPath(i_sXPath), aResult.Count);
								
				return aResult ;
			}
			catch (XmlException oExc)
			{
				m_oDevTrace.Log(1, "GetNodes       \t(Exception({0})) - XPath({1})",
								oExc.Message, LogGetPath(i_sXPath));
								
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eException, 
											  GetPathFromRoot() + i_sXPath, oExc);
			}
		}
	
		/// <summary>
		/// Name of the wrapped node; after LoadConfiguration this is the document node's name,
		/// #document.
		/// </summary>
		public string p_sName { get { return m_oNode.Name ; } }
		
		/// <summary>
		/// Fails through CUfxAssert when the wrapped node's name differs, which lets callers
		/// confirm that a node query returned the expected element.
		/// </summary>
		public void AssertNodeName(string i_sNodeName)
		{
			CUfxAssert.Assert(
				m_oNode.Name == i_sNodeName, 
				"Nieprawidłowy węzeł pliku konfiguracyjnego - Istniejący({0}), oczekiwano({1})", 
				m_oNode.Name, i_sNodeName);
		}
		#endregion Nodes

		#endregion Combined Get Functions
		
		/// <summary>
		/// Loads the whole file into an XmlDocument and makes it the wrapped node, replacing any
		/// earlier one. A missing file and any parse error are both reported as eXmlLoadError
		/// wrapping the original exception.
		/// </summary>
		public void LoadConfiguration(string i_sXMLFileName) 
		{
			CUfxAssert.StringNotEmpty(i_sXMLFileName);
		
			FileInfo xFileInfo = new FileInfo(i_sXMLFileName);
			
			// The trace log is renamed after the file before loading, so even a failed load is
			// logged under the new name.
			m_oDevTrace.ChangeLogName("Config - " + xFileInfo.Name);
			
			m_oDevTrace.Log(1, "LoadConfiguration\t(Begin)\t- File({0})"
							, i_sXMLFileName);
			try 
			{		
				if (! xFileInfo.Exists )
				{
					m_oDevTrace.Log(1, "LoadConfiguration\t(IOException) - File({0})"
							, i_sXMLFileName);
					throw new IOException("Nie można odnaleźć pliku");
				}
			
				XmlTextReader oXmlReader = null ;
				try 
				{				
					oXmlReader = new XmlTextReader(i_sXMLFileName) ;
					// Setting XmlResolver to null keeps the reader from fetching external entities
					// or DTDs while parsing.
					oXmlReader.XmlResolver = null ;
					LoadConfigurationPrv(oXmlReader) ;
				}
				finally 
				{
					// The null check covers a failure in the reader constructor, and closing in
					// finally releases the file even when parsing throws.
					if (oXmlReader != null)
					{
						oXmlReader.Close() ;
					}
				}
				m_oDevTrace.Log(1, "LoadConfiguration\t(Success) - File({0})"
							, xFileInfo.FullName);
			}
			catch (Exception oException) 
            {
 				m_oDevTrace.Log(1, "LoadConfiguration\t(Exception({0}))  - File({1})"
							, oException.Message, xFileInfo.FullName);

				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eXmlLoadError, oException);
			}
		}
		
		/// <summary>
		/// Loads from a reader that is already open; the name argument only sets the trace log
		/// name. A null reader throws before the trace is renamed.
		/// </summary>
		public void LoadConfiguration(StreamReader i_oStreamReader, string i_sDTRName)
		{
			CUfxAssert.StringNotEmpty(i_sDTRName);
			
			if (i_oStreamReader == null)
			{
				throw new CNullReferenceException("Config input stream is a null reference");					
			}

			m_oDevTrace.ChangeLogName("Config - " + i_sDTRName);
					
			m_oDevTrace.Log(1, "LoadConfiguration\t(Begin)\t- (Stream)");
			try 
			{			
				XmlTextReader oXmlReader = new XmlTextReader(i_oStreamReader);
				oXmlReader.XmlResolver = null;
				LoadConfigurationPrv(oXmlReader) ;
				
				m_oDevTrace.Log(1, "LoadConfiguration\t(Success) - (Stream)");
			}
			catch (Exception oEx) 
			{
 				m_oDevTrace.Log(1, "LoadConfiguration\t(Exception({0}))  - (Stream)", 
 									oEx.Message);

				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eXmlLoadError, oEx);
			}
		}
	
		/// <summary>
		/// Parses XML held in memory. Null and empty strings are rejected up front with different
		/// exceptions, before any logging starts.
		/// </summary>
		public void LoadConfiguration(string i_sXMLString, string i_sDTRName)
		{
			CUfxAssert.StringNotEmpty(i_sDTRName);
			
			if (i_sXMLString == null)
			{
				throw new CNullReferenceException("Config input string is a null reference");					
			}
			if (i_sXMLString.Length == 0)
			{
				throw new CInvalidArgumentException("Invalig XML input string");					
			}
			
			m_oDevTrace.ChangeLogName("Config - " + i_sDTRName);

			m_oDevTrace.Log(1, "LoadConfiguration\t(Begin)\t- (String)");
					
			try 
			{					
				// The using block disposes the StringReader once the document is built, because
				// LoadConfigurationPrv reads the whole input into memory.
				using (StringReader oReader = new StringReader(i_sXMLString))
				{
					XmlTextReader oXmlReader = new XmlTextReader(oReader);
					oXmlReader.XmlResolver = null;
					LoadConfigurationPrv(oXmlReader) ;
				}
				
				m_oDevTrace.Log(1, "LoadConfiguration\t(Success) - (String)");
			}
			catch (Exception oEx) 
			{
 				m_oDevTrace.Log(1, "LoadConfiguration\t(Exception({0}))  - (String)", 
 									oEx.Message);

				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eXmlLoadError, oEx);
			}
		}
	
		/// <summary>
		/// Looks up the field's text in i_sarrList, ignoring case, and returns true when a match
		/// sets o_nIndex; otherwise o_nIndex stays -1. This overload does not log, and errors from
		/// the read propagate as CXMLConfigException.
		/// </summary>
		public bool GetIndexFromList(string i_sXPath, string[] i_sarrList, out int o_nIndex)
		{
			GetIndexFromListPrv(i_sXPath, i_sarrList, out o_nIndex);
			
			return (o_nIndex != -1);			
		}
		
		/// <summary>
		/// A value that matches no list entry throws eMandatoryFieldMissing just as a missing node
		/// does. An empty value normally ends up as eNotOnList, unless the list holds an empty
		/// string.
		/// </summary>
		public void GetIndexFromList_Mandatory(string i_sXPath, string[] i_sarrList, out int o_nIndex)
		{
			StartMethod("GetIndex_Mandato");

			EResult eResult;
			try
			{			
				eResult = GetIndexFromListPrv(i_sXPath, i_sarrList, out o_nIndex);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{			
				case EResult.eSuccess:	
					LogSuccess(i_sXPath, o_nIndex.ToString());
					break;
				case EResult.eNotOnList:
					LogValueNotOnList(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);		
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);				
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public int GetIndexFromList_Mandatory(string i_sXPath, string[] i_sarrList)
		{
			int nIndex;
			GetIndexFromList_Mandatory(i_sXPath, i_sarrList, out nIndex);
			
			return nIndex;
		}
		
		/// <summary>
		/// Both asserts require 0 &lt;= i_nDefaultIndex &lt; list length before any read. With the
		/// list {"low","mid","high"} and default 1, the text HIGH gives 2, while the text max or a
		/// missing node gives 1.
		/// </summary>
		public void GetIndexFromList_Optional(string i_sXPath, string[] i_sarrList, 
												out int o_nIndex, int i_nDefaultIndex)
		{
			CUfxAssert.Assert(
				i_nDefaultIndex >= 0,
				"Domyślny index musi być większy lub równy 0 - otrzymano ({0})",
				i_nDefaultIndex);
			
			CUfxAssert.Assert(
				i_nDefaultIndex < i_sarrList.Length,
				"Domyślny index musi być mniejszy niż długość tablicy({0}) - otrzymano ({1})",
				i_sarrList.Length, i_nDefaultIndex);
	
			StartMethod("GetIndex_Optiona");

			EResult eResult;
			try
			{			
				eResult = GetIndexFromListPrv(i_sXPath, i_sarrList, out o_nIndex);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{			
				case EResult.eSuccess:	
					LogSuccess(i_sXPath, o_nIndex.ToString());
					break;
				case EResult.eNotOnList:
					LogValueNotOnList_Default(i_sXPath, i_nDefaultIndex.ToString());
					o_nIndex = i_nDefaultIndex;
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					o_nIndex = i_nDefaultIndex;
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_nDefaultIndex.ToString());
					o_nIndex = i_nDefaultIndex;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
				
		public int GetIndexFromList_Optional(string i_sXPath, string[] i_sarrList, int i_nDefaultIndex)
		{
			int nIndex;
			GetIndexFromList_Optional(i_sXPath, i_sarrList, out nIndex, i_nDefaultIndex);
			
			return nIndex;
		}		
			
		/// <summary>
		/// Returns false when no enum name matched, in which case GetEnumValuePrv leaves a boxed -1
		/// in o_oValue.
		/// </summary>
		public bool GetEnumValue(string i_sXPath, Type i_oEnumTypeInfo, out ValueType o_oValue)
		{
			GetEnumValuePrv(i_sXPath, i_oEnumTypeInfo, out o_oValue);
			
			return ((int) o_oValue != -1);			
		}
		
		/// <summary>
		/// Matches the field's text against the enum's names, ignoring case, and returns the boxed
		/// enum value. Text that names no member throws eMandatoryFieldMissing, as a missing node
		/// does.
		/// </summary>
		public void GetEnumValue_Mandatory(string i_sXPath, Type i_oEnumTypeInfo, out ValueType o_oValue)
		{
			StartMethod("GetIndex_Mandato");

			EResult eResult;
			try
			{			
				eResult = GetEnumValuePrv(i_sXPath, i_oEnumTypeInfo, out o_oValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{			
				case EResult.eSuccess:	
					LogSuccess(i_sXPath, o_oValue.ToString());
					break;
				case EResult.eNotOnList:
					LogValueNotOnList(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);		
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);				
				case EResult.eInvalidNode:
					LogNodeNotFound(i_sXPath);
					throw new CXMLConfigException(CXMLConfigException.EErrorCode.eMandatoryFieldMissing,
												  GetPathFromRoot() + i_sXPath);
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public ValueType GetEnumValue_Mandatory(string i_sXPath, Type i_oEnumTypeInfo)
		{
			ValueType eValue;
			GetEnumValue_Mandatory(i_sXPath, i_oEnumTypeInfo, out eValue);
			
			return eValue;
		}
		
		/// <summary>
		/// Uses i_oDefaultValue when the node is missing or its text names no member of the enum.
		/// The default is returned unchanged, so it should be of the same enum type as a matched
		/// value.
		/// </summary>
		public void GetEnumValue_Optional(string i_sXPath, Type i_oEnumTypeInfo, 
												out ValueType o_oValue, ValueType i_oDefaultValue)
		{
			StartMethod("GetIndex_Optiona");

			EResult eResult;
			try
			{			
				eResult = GetEnumValuePrv(i_sXPath, i_oEnumTypeInfo, out o_oValue);
			} catch (Exception oEx)
			{
				LogException(i_sXPath, oEx);			
				throw;
			}
			
			switch (eResult)
			{			
				case EResult.eSuccess:	
					LogSuccess(i_sXPath, o_oValue.ToString());
					break;
				case EResult.eNotOnList:
					LogValueNotOnList_Default(i_sXPath, i_oDefaultValue.ToString());
					o_oValue = i_oDefaultValue;
					break;
				case EResult.eEmptyField:
					LogEmptyField(i_sXPath);
					CUfxAssert.Impossible("Puste pole tego typu kończy się wyjątkiem");
					o_oValue = i_oDefaultValue;
					break;			
				case EResult.eInvalidNode:
					LogNodeNotFound_Default(i_sXPath, i_oDefaultValue.ToString());
					o_oValue = i_oDefaultValue;					
					break;
				default:
					CUfxAssert.Impossible(
						"Niemożliwy warunek switch(eResult) z wartością({0})", 
						eResult.ToString());
					break;			
			}
		}
		
		public ValueType GetEnumValue_Optional(string i_sXPath, Type i_oEnumTypeInfo, ValueType i_oDefaultValue)
		{
			ValueType eValue;
			GetEnumValue_Optional(i_sXPath, i_oEnumTypeInfo, out eValue, i_oDefaultValue);
			
			return eValue;
		}		
		
		/// <summary>
		/// Exposes the wrapped node, which is null until a load when the default constructor was
		/// used.
		/// </summary>
		public XmlNode p_oXMLNode
		{
			get {return m_oNode;}
		}
			
		/// <summary>
		/// Turns the trace on or off; every wrapper created by node queries logs through this same
		/// trace object.
		/// </summary>
		public bool p_bDTREnabled
		{
			get {return m_oDevTrace.p_bLogOn;}
			set {m_oDevTrace.p_bLogOn = value;}
		}

		/// <summary>
		/// When set, every value read through GetStringPrv, and so every typed getter on this
		/// instance, is decrypted before parsing and before the empty check. Node wrappers created
		/// afterwards start with it off.
		/// </summary>
		public bool p_bEnableDecryption
		{
			get {return m_bEnableDecryption;}
			set {m_bEnableDecryption = value;}
		}
		
		#region Private Functions
		/// <summary>
		/// Builds an absolute element path by joining the names of this node and its element
		/// ancestors, then adds a trailing slash so an XPath can be appended. Wrapping Port under
		/// Config/Server gives /Config/Server/Port/. A document node has no element on that axis,
		/// so the result is just /.
		/// </summary>
		private string GetPathFromRoot()
		{
			string sPath = "";
			
		    XmlNodeList nodeList = m_oNode.SelectNodes("ancestor-or-self::*");
		    if (nodeList != null) 
		    { 
			    foreach (XmlNode node in nodeList) 
			    {
			        sPath += "/" + node.Name ;
			    }
		    }
		    return sPath + "/" ;
		}		
				
		private EResult GetStringPrv(string i_sXPath, out string o_sString) 
		{	
			// Starting from empty keeps the out value defined on every return, including
			// eInvalidNode.
			o_sString = "";
			
			try
			{
				XPathNavigator oNavigator = m_oNode.CreateNavigator() ;
				if (oNavigator == null)
				{
					return EResult.eInvalidNode;
				}
				
				XPathNodeIterator oIterator = oNavigator.Select(i_sXPath) ;
				// Count evaluates the whole selection. Requiring exactly one match makes a path
				// that matches two elements report eInvalidNode instead of picking one of them.
				if (oIterator.Count != 1) 
				{
					return EResult.eInvalidNode ;
				}
			
				oIterator.MoveNext() ;
				// The navigator's Value is the node's text: the value of an attribute, or for an
				// element the joined text of all its descendants.
				o_sString = oIterator.Current.Value ;						

				// Decryption runs before the empty check, so it is the decrypted text that decides
				// between eEmptyField and eSuccess.
				if (m_bEnableDecryption)
				{		
    			    o_sString = DecryptString(o_sString) ;
				}
				
				if (o_sString.Length == 0) 
				{
					return EResult.eEmptyField ;
				}
				
				return EResult.eSuccess ;
			}
			catch (XmlException oExc) 
			{				
				// The root-based path is added so the failing field can be located in the message.
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eException, 
											  GetPathFromRoot() + i_sXPath, oExc);
			}
		}
		
		/// <summary>
		/// Returns -1 with eInvalidNode when the node is missing. Otherwise it parses with
		/// int.Parse in the current culture, so " 42" gives 42, while empty text, "4.2" or a value
		/// above 2147483647 throws and is wrapped as eException.
		/// </summary>
		private EResult GetIntPrv(string i_sXPath, out int o_nValue)
		{
			o_nValue = -1;
					
			try 
			{
				string sValue ;
				EResult eResult = GetStringPrv(i_sXPath, out sValue);

				// An empty value is not returned at this point but passed on to int.Parse, which
				// throws on it.
				if ((eResult != EResult.eSuccess) && (eResult != EResult.eEmptyField))
				{
					return eResult;
				}
				
				o_nValue = int.Parse(sValue);
				
				return EResult.eSuccess ;
			}
			catch (Exception oException) 
			{
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eException, 
												GetPathFromRoot() + i_sXPath, oException);
			}
		}

		/// <summary>
		/// Uses this instance's CConfigCryptoDES. Failures inside it become eCryptoException and a
		/// null result becomes eCryptoDataError, so callers never receive null.
		/// </summary>
		private string DecryptString(string i_sEncryptedString)
		{
			CUfxAssert.IsNotNull(i_sEncryptedString);

			string sDecryptedResult;
			
			try
			{
				sDecryptedResult = m_oCryptoDES.DecryptStringToString(i_sEncryptedString);
			} catch (Exception oException)
			{
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eCryptoException,
											  oException);
			}
			if (sDecryptedResult == null)
			{
				throw new CXMLConfigException(CXMLConfigException.EErrorCode.eCryptoDataError);
			}
			
			return sDecryptedResult;
		}
		
		private EResult GetShortPrv(string i_sXPath, out short o_nValue) 
		{	
			// Same -1 start value and flow as GetIntPrv, limited to the Int16 range.
			o_nValue = -1;
					
			try 
			{
				string sValue;
				EResult eResult = GetStringPrv(i_sXPath, out sValue);
				
				if ((eResult != EResult.eSuccess) && (eResult != EResult.eEmptyField))
				{
					return eResult;
				}
				
				o_nValue = Int16.Parse(sValue);
				
				return EResult.eSuccess ;
			}
			catch (Exception oException) 
            {
				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eException, GetPathFromRoot() + i_sXPath, oException);
			}
		}

		private EResult GetYesNoPrv(string i_sXPath, out bool o_bValue) 
		{	
			o_bValue = false;
			
			try 
			{
				string sValue;
				EResult eResult = GetStringPrv(i_sXPath, out sValue);
				if ((eResult != EResult.eSuccess) && (eResult != EResult.eEmptyField))
				{
					return eResult;
				}
				
				// Lower-casing makes the match ignore case, so YES and Yes are accepted like yes.
				sValue = sValue.ToLower() ;
				switch (sValue)
				{
					case "tak":
					case "yes":
					case "t":
					case "y":
					case "true":
						o_bValue = true ;
						break;
					case "nie":
					case "no":
					case "n":
					case "false":
						o_bValue = false;
						break;
					default:
						throw new CXMLConfigException(
							CXMLConfigException.EErrorCode.eInvalidParamValue, GetPathFromRoot() + i_sXPath);
				}
				
				return EResult.eSuccess ;
			}
			catch (CXMLConfigException) 
			{
				throw;
			}
			catch (Exception oException) 
			{
				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eException, GetPathFromRoot() + i_sXPath, oException);
			}
		}

		/// <summary>
		/// Compares the lower-cased field text with each lower-cased list entry and returns the
		/// first index that matches: with {"Red","Green"}, the text GREEN gives index 1 and
		/// eSuccess. An empty field is not returned as eEmptyField but searched like any other
		/// value.
		/// </summary>
		private EResult GetIndexFromListPrv(string i_sXPath, string[] i_sarrList, out int o_nIndex)
		{	
			CUfxAssert.IsNotNull(i_sarrList);
					
			o_nIndex = -1;
			
			try 
			{
				string sValue ;
				EResult eResult = GetStringPrv(i_sXPath, out sValue);
				
				// Only a missing node stops the search here; eEmptyField falls through to the
				// comparison.
				if ( (eResult == EResult.eInvalidNode) 
				  || (eResult == EResult.eException) )
				{
					return eResult;
				}
				
				sValue = sValue.ToLower() ;
				
				eResult = EResult.eNotOnList ;
				for (int iIndex=0; iIndex < i_sarrList.Length; iIndex++)
				{
					// Every entry is asserted non-null before comparison, but only up to the first
					// match, because the loop stops there.
					CUfxAssert.IsNotNull(i_sarrList[iIndex]);
					
					string sListValue = i_sarrList[iIndex].ToLower() ;	
					if (sListValue == sValue)
					{
						o_nIndex = iIndex;
						eResult = EResult.eSuccess ;
						break;
					}
				}			
				return eResult ;
			}
			catch (Exception oException) 
            {
				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eException, GetPathFromRoot() + i_sXPath, oException);
			}
		}

		/// <summary>
		/// Looks up the text among the enum's names through GetIndexFromListPrv and maps the index
		/// into Enum.GetValues, which lists values in the same order as Enum.GetNames. For an enum
		/// {Low, High}, the text high gives index 1 and the boxed value High.
		/// </summary>
		private EResult GetEnumValuePrv(string i_sXPath, Type i_oEnumTypeInfo, 
										out ValueType o_oValue)
		{	
			CUfxAssert.IsNotNull(i_oEnumTypeInfo);
					
			o_oValue = -1;
			
			try 
			{
				string[] arrEnumNames = Enum.GetNames(i_oEnumTypeInfo);
				Array arrEnumValues = Enum.GetValues(i_oEnumTypeInfo);
				
				int nIndex;				
				EResult eResult = GetIndexFromListPrv(i_sXPath, arrEnumNames, out nIndex);
				// nIndex stays -1 on any result other than success, so o_oValue keeps the boxed -1
				// it started with.
				if (nIndex >= 0)
				{
					o_oValue = (ValueType) arrEnumValues.GetValue(nIndex);
				}										

				return eResult ;
			}
			catch (Exception oException) 
            {
				throw new CXMLConfigException(
					CXMLConfigException.EErrorCode.eException, GetPathFromRoot() + i_sXPath, oException);
			}
		}
		
		private string LogGetPath(string i_sXPath)
		{
			return GetPathFromRoot() + i_sXPath;
		}
		
		/// <summary>
		/// Each Log* helper asserts that StartMethod ran, prints the shortened method name with the
		/// root-based path, then clears m_sMethodName, so a second helper call without a new
		/// StartMethod fails its assert.
		/// </summary>
		private void LogException(string i_sXPath, Exception i_oException)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			CUfxAssert.IsNotNull(i_oException);
			
			m_oDevTrace.Log(1, "{0}\t(Exception) - XPath({1}), Exception({2}))",
							   m_sMethodName, LogGetPath(i_sXPath), i_oException.Message);
							   
			m_sMethodName = null;							   
		}
		
		/// <summary>
		/// The value must not be empty; callers meet this because empty strings take the
		/// LogSuccessEmptyField path or throw during parsing.
		/// </summary>
		private void LogSuccess(string i_sXPath, string i_sValue)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			CUfxAssert.StringNotEmpty(i_sValue);

			m_oDevTrace.Log(1, "{0}\t(Success) - Value({2}),\tXPath({1}))",
							   m_sMethodName, LogGetPath(i_sXPath), i_sValue);
							   
			m_sMethodName = null;
		}
		
		private void LogSuccessEmptyField(string i_sXPath)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);

			m_oDevTrace.Log(1, 
							"{0}\t(Success - Empty Field) - XPath({1})",
							m_sMethodName, LogGetPath(i_sXPath));

			m_sMethodName = null;
		}
		
		private void LogEmptyField(string i_sXPath)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);

			m_oDevTrace.Log(1, 
							"{0}\t(Empty Field) - XPath({1})",
							m_sMethodName, LogGetPath(i_sXPath));

							   
			m_sMethodName = null;
		}
	
		private void LogNodeNotFound(string i_sXPath)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			
			m_oDevTrace.Log(1, "{0}\t(Not Found) - XPath({1})",
							   m_sMethodName, LogGetPath(i_sXPath));
							   
			m_sMethodName = null;
		}

		private void LogNodeNotFound_Default(string i_sXPath, string i_sDefault)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			
			m_oDevTrace.Log(1, "{0}\t(Not Found) - Default({2}),\tXPath({1})",
							   m_sMethodName, LogGetPath(i_sXPath), i_sDefault);
							   
			m_sMethodName = null;
		}
	
		private void LogValueNotOnList_Default(string i_sXPath, string i_sDefault)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			CUfxAssert.StringNotEmpty(i_sDefault);
			
			m_oDevTrace.Log(1, "{0}\t(Not on List) - Default({2}),\tXPath({1})",
							   m_sMethodName, LogGetPath(i_sXPath), i_sDefault);
							   
			m_sMethodName = null;
		}
	
		private void LogValueNotOnList(string i_sXPath)
		{
			CUfxAssert.StringNotEmpty(m_sMethodName);
			CUfxAssert.StringNotEmpty(i_sXPath);
			
			m_oDevTrace.Log(1, "{0}\t(Not on list) - XPath({1})",
							   m_sMethodName, LogGetPath(i_sXPath));
							   
			m_sMethodName = null;
		}

		/// <summary>
		/// Stores the name for the next Log* helper, cut to its first 17 characters:
		/// GetString_Mandatory becomes GetString_Mandato, while GetShort stays as it is.
		/// </summary>
		private void StartMethod(string i_sMethodName)
		{
			CUfxAssert.StringNotEmpty(i_sMethodName);
			
			if (i_sMethodName.Length > 17)
			{
				m_sMethodName = i_sMethodName.Substring(0, 17);
			}
			else
			{
				m_sMethodName = i_sMethodName;
			}
		}
		
		/// <summary>
		/// Reads the entire input into a new XmlDocument and only then replaces m_oNode, so a parse
		/// failure leaves the previously loaded node in place.
		/// </summary>
		private void LoadConfigurationPrv(XmlReader i_oXMLReader)
		{
			XmlDocument	oXMLDocument = new XmlDocument();
			oXMLDocument.Load(i_oXMLReader) ;
			
			m_oNode	= oXMLDocument ;
		}	
		#endregion Private
	
		#region Variables
	
		/// <summary>
		/// The node that every XPath query starts from; null after the default constructor until a
		/// load.
		/// </summary>
		private XmlNode			m_oNode ;
		/// <summary>
		/// Logger shared with every wrapper created by node queries.
		/// </summary>
		readonly	CDevelopTrace	m_oDevTrace ;

		/// <summary>
		/// Method name set by StartMethod, then consumed and cleared by the next Log* helper.
		/// </summary>
		private string			m_sMethodName;												
		private bool			m_bEnableDecryption	= false;

		/// <summary>
		/// Decryptor used by DecryptString when p_bEnableDecryption is set; each instance creates
		/// its own.
		/// </summary>
		readonly CConfigCryptoDES m_oCryptoDES		= new CConfigCryptoDES();
		
		#endregion 
	}
	#endregion
}
