/*
 * Builds and checks reference values. These are strings made from a syntax template in which a
 * hat, optional width digits and a letter stand for a calendar year, financial year, case type or
 * counter. SetReferenceValue keeps a value already set on the domain object if no row in its table
 * holds it, and otherwise generates one. The generating overloads pick a syntax and counter name,
 * expand every directive through escapeAllRefValSyntaxDirectives, and reject results that are
 * empty or longer than 20 characters. Each counter directive met during expansion makes one
 * stored-procedure call through GetAndIncrementCounterValue. Every member is static, and the
 * private constructor stops instances being made.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;

using Microsoft.VisualBasic;

using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.DbConnection;
using GALRENO.DataAccess;

using GALRENO.CentralServices.SC;

namespace GALRENO.CentralServices
{
    /// <summary>
    /// Summary description for ReferenceValueGenerator.
    /// </summary>
    public class ReferenceValueGenerator
    {
        #region Constants

        /// <summary>
        /// Used when no counter-name row supplies a syntax. It gives two year digits, a slash, a
        /// five-digit zero-padded counter, a slash and the whole case type, e.g. case type ABC and
        /// counter 37 give YY/00037/ABC, where YY are the year's last two digits.
        /// </summary>
        private const string DEFAULT_REFVAL_SYNTAX = "^2Y/^5C/^T";
        private const string HAT_CHAR = "^";
        /// <summary>
        /// Lists the letters that can follow a hat, with optional width digits, to form a
        /// directive; a hat followed by any other letter is left in the output unchanged.
        /// </summary>
        private const string REFVAL_SYNTAX_DIRECTIVES = "CYTZ";
        private const string REFVAL_SYNTAX_DIRECTIVE_CALENDARYEAR = "Y";
        private const string REFVAL_SYNTAX_DIRECTIVE_CASETYPE = "T";
        private const string REFVAL_SYNTAX_DIRECTIVE_COUNTER = "C";
        private const string REFVAL_SYNTAX_DIRECTIVE_FINANCIALYEAR = "Z";
        #endregion Constants

        #region Construction

        /// <summary>
        /// Private constructor used to prevent created of an instance.
        /// </summary>
        private ReferenceValueGenerator()
        {
        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Using the specified domain object and using the default REFVAL scheme defined for the case type (implicit
        /// from the domain object) and subsystem code (from the member map) of the parent table of the 
        /// specified domain object, determines a new REFVAL value.
        /// </summary>
        public static string SetReferenceValue
            (PersistenceSession session, MemberToColumnMap memberMapPKey, object domObj)
        {
            if (session == null)
            {
                throw new System.ArgumentNullException("session");
            }

            if (memberMapPKey == null)
            {
                throw new System.ArgumentNullException("memberMapPKey");
            }

            if (domObj == null)
            {
                throw new System.ArgumentNullException("domObj");
            }

            // The key must be the reference-value kind, because it supplies the module code and
            // case-type member used for generation; any other key kind is rejected before the
            // object is read.
            UniformReferenceValuePrimaryKey pkeyDef = 
                memberMapPKey.PrimaryKey.PrimaryKeyProperties as UniformReferenceValuePrimaryKey;
            if (pkeyDef == null)
            {
                throw new UniformException
                    ("The supplied key definition cannot be cast to an instance of UniformReferenceValuePrimaryKey.");
            }

            string strReferenceValue = (string)ReflectionUtils.GetNamedMemberValue
                    (domObj, memberMapPKey.MemberName, memberMapPKey.MemberType);

            // Null and empty both count as not set, and either leads to a freshly generated value.
            if (!StringUtils.StringIsNullOrEmpty(strReferenceValue))
            {
                // set it
                if (isRefvalUnique(session, domObj.GetType(), memberMapPKey.TableName,
                                memberMapPKey.ColumnName, strReferenceValue))
                {
                    LogService.ProcessScopedLog.Debug
                        ("Reference Value set to user-submitted value: \"" + strReferenceValue + "\"."
                            );
                }
                else
                {
                    // A supplied duplicate is an error rather than a cue to generate a
                    // replacement.
                    throw new UniformException("The Reference Value provided is not unique.");
                }
            }
            else
            {
                // create new one             
                strReferenceValue = MakeNewUniformReferenceValue(session, pkeyDef, domObj);
            }

            // The value is only returned; this method does not write it back to the domain object.
            return strReferenceValue;
        }

        /// <summary>
        /// Using the specified UniformReferenceValuePrimaryKey definition and the default REFVAL scheme defined 
        /// for the case type and subsystem code (derivable from the UniformReferenceValuePrimaryKey definition), 
        /// determines a new REFVAL value.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="refValPrimaryKeyDef"></param>
        /// <param name="domObj"></param>
        /// <returns></returns>
        public static string MakeNewUniformReferenceValue
            (PersistenceSession session, UniformReferenceValuePrimaryKey refValPrimaryKeyDef, object domObj)
        {
            if (session == null)
            {
                throw new System.ArgumentNullException("session");
            }

            if (refValPrimaryKeyDef == null)
            {
                throw new System.ArgumentNullException("refValPrimaryKeyDef");
            }

            if (domObj == null)
            {
                throw new System.ArgumentNullException("domObj");
            }

            // The case type chooses the counter-name row and feeds the T directive. An empty
            // string passes the null check below and makes T expand to nothing.
            string strRecClass = (string)ReflectionUtils.GetNamedMemberValue
                    (domObj, refValPrimaryKeyDef.CaseTypeMemberName, refValPrimaryKeyDef.CaseTypeMemberType);

            if (strRecClass == null)
            {
                throw new UniformException("Cannot generate a new UNI-form REFVAL as the Case Type member "
                        + "on the target object contains a null value.");
            }

            // Null here means no row exists either for this case type or for case type ANY.
            SC.CounterName counterName = getCounterNameForModuleAndCaseType
                                    (session, refValPrimaryKeyDef.ModuleCode, strRecClass);

            string strRefSyntax = null;
            string strCounterName = null;
            // The syntax and the counter name fall back separately, so a row with only one of them
            // set still supplies that one.
            if (counterName == null || counterName.RefValSyntax == null)
            {
                strRefSyntax = DEFAULT_REFVAL_SYNTAX;
            }
            else
            {
                strRefSyntax = counterName.RefValSyntax;
            }

            if (counterName == null || counterName.CntrName == null)
            {
                // The default counter name is the module code, then REC, then a year directive;
                // the Y is expanded when the counter is fetched, so module XX uses XXREC followed
                // by the year's last two digits and gets a different name each calendar year.
                strCounterName = refValPrimaryKeyDef.ModuleCode + "REC^Y";
            }
            else
            {
                strCounterName = counterName.CntrName;
            }

            // Passing true lets a counter name that itself contains directives, such as the
            // default above, be expanded before the counter is read.
            string newRef = ReferenceValueGenerator.escapeAllRefValSyntaxDirectives
                                (session, strRefSyntax, strRecClass, strCounterName, true);

            // Results must be 1 to 20 characters long. For example, the default template with a
            // 13-character case type gives 2+1+5+1+13 = 22 characters and is rejected.
            if (StringUtils.StringIsNullOrEmpty(newRef))
            {
                throw new UniformException("The new reference value was invalid as it was null or empty. "
                        + "Please review the Refval Syntax set within UNI-form (Module: "
                        + refValPrimaryKeyDef.ModuleCode + " , Record class: " + strRecClass +")");
            }
            else if (newRef.Length > 20)
            {
                throw new UniformException("The new reference value was invalid as it was longer than 20 characters. "
                    + "Please review the Refval Syntax set within UNI-form (Module: "
                    + refValPrimaryKeyDef.ModuleCode + " , Record class: " + strRecClass + ")");
            }

            LogService.ProcessScopedLog.Debug("New Reference Value created: \"" + newRef + "\".");

            return newRef;
        }

        /// <summary>
        /// Generates with no case type: the empty string makes any T directive expand to nothing,
        /// because its width falls back to a length of zero.
        /// </summary>
        public static string MakeNewUniformReferenceValue
                            (PersistenceSession session, SC.CounterName counterName, object domObj)
        {
            return MakeNewUniformReferenceValue(session, counterName, "", domObj);
        }

        /// <summary>
        /// Using the specified counter name definition (reference value syntax and counter) and case type, 
        /// determines a new UNI-form Reference Value.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="counterName"></param>
        /// <param name="caseType"></param>
        /// <param name="domObj"></param>
        /// <returns></returns>
        public static string MakeNewUniformReferenceValue
                             (PersistenceSession session, SC.CounterName counterName, string caseType, object domObj)
        {
            if (session == null)
            {
                throw new System.ArgumentNullException("session");
            }

            if (counterName == null)
            {
                throw new System.ArgumentNullException("refValPrimaryKeyDef");
            }

            if (domObj == null)
            {
                throw new System.ArgumentNullException("domObj");
            }

            // Unlike the key-definition overload, no defaults are applied here; the row's syntax
            // and counter name are used exactly as given.
            string newRef = ReferenceValueGenerator.escapeAllRefValSyntaxDirectives
                                    (session, counterName.RefValSyntax, 
                                                    caseType, counterName.CntrName, true);

            if (StringUtils.StringIsNullOrEmpty(newRef))
            {
                throw new UniformException("The new reference value was invalid as it was null or empty. "
                    + "Please review the Refval Syntax set in configuration");
            }
            else if (newRef.Length > 20)
            {
                throw new UniformException("The new reference value was invalid as it was longer than 20 characters. "
                    + "Please review the Refval Syntax set set in configuration");
            }

            LogService.ProcessScopedLog.Debug("New Reference Value created: \"" + newRef + "\".");
            return newRef;

        }


        /// <summary>
        /// A wrapper around REFVAL-capabale stored procedure "ufweb_utils_package.getcncounterval".  Determines the next value in the 
        /// specified counter sequence and returns it.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="strCounterName"></param>
        /// <returns></returns>
        public static string GetAndIncrementCounterValue(PersistenceSession session, string strCounterName)
        {
            // The counter name goes in as an ANSI string parameter declared with size 16, so this
            // is the expanded name, not the template.
            OleDbParameter param1 = new System.Data.OleDb.OleDbParameter();
            param1.ParameterName = "param1";
            param1.Value = strCounterName;
            param1.Size = 16;
            param1.DbType = System.Data.DbType.AnsiString;    
            param1.Direction = System.Data.ParameterDirection.Input;
        
            // Bound to the call's last placeholder; its value is not read here, because the
            // counter is taken from the result set instead.
            OleDbParameter param3 = new System.Data.OleDb.OleDbParameter();
            param3.ParameterName = "param3";
            param3.Size = 10;
            param3.DbType = System.Data.DbType.AnsiString;     
            param3.Direction = System.Data.ParameterDirection.Output;
        
        
            // The first placeholder takes param1, the resultset clause returns the procedure's
            // p_cursor as the rows read below, and the last placeholder takes param3.
            string strSql = "{call ufweb_utils_package.getcncounterval(?, {resultset 0, p_cursor}, ?)}";
            // The call is given a connection string for the session's database ID rather than the
            // session's transaction.
            string strConnectionString = DatabaseAliasHelper.GetConnectionString
                        (session.DatabaseID);

            int iReferenceValue = 0;
            IDataReader reader = null;

            try
            {			
                reader = OleDbHelper.ExecuteReader(strConnectionString, CommandType.Text, strSql, param1, param3);

                // Only the first row is used, and the counter is its second column (index 1),
                // converted to int through its text, e.g. a value of 42 gives 42. Text that is not
                // a whole number makes Convert throw.
                if (reader.Read()) 
                {
                    object[] vals = new object[reader.FieldCount];
                    reader.GetValues(vals);
	
                    object objReferenceValue = vals[1];
                    iReferenceValue = Convert.ToInt32(objReferenceValue.ToString());
                } 
                else 
                {
                    throw new UniformException("No value returned by REFVAL stored procedure.");
                }
            }
            finally
            {
                // The reader is closed even when the missing-row check or the conversion throws.
                if (reader != null)
                {
                    reader.Close();
                }
            }

            LogService.ProcessScopedLog.Debug("REFVAL counter \"" + strCounterName + "\" value is " 
                + iReferenceValue + ".");

            // Returned in decimal without padding; fitting the value to a directive's width
            // happens in escapeRefValSyntaxDirective.
            return iReferenceValue.ToString();
        }

        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// The scan reads the original template while each expansion replaces text in a working
        /// copy, so earlier replacements never shift the positions still to be scanned. A template
        /// with no hat is returned as it is.
        /// </summary>
        private static string escapeAllRefValSyntaxDirectives
                (PersistenceSession session, string strRefSyntaxString, string strCaseType, string strCounterName, bool bAllowCounterReplace)
        {

            string strCurrent = null;
            string strPrev = null;
            string strNumberVal = null;
            string strReturnvalue = strRefSyntaxString;

            // Characters before the first hat are never examined and stay as literal text.
            int iHatIndex = strRefSyntaxString.IndexOf(HAT_CHAR);

            if (iHatIndex >= 0)
            {
                for (int i = iHatIndex; i < strRefSyntaxString.Length; i++)
                {
                    strCurrent = strRefSyntaxString.Substring(i, 1);

                    // IsNumeric on one character is true for a digit, which is appended to the
                    // width. The hat marker stays set, so ^12C still counts as a directive with
                    // width 12.
                    if (Information.IsNumeric(strCurrent)) {
                        strNumberVal += strCurrent;
                    } else {

                        if (strCurrent == HAT_CHAR) {
                            // Setting previous to the hat character signifies we found the
                            // start of a directive.
                            strPrev = HAT_CHAR;
                            strNumberVal = null;
                        } else {

                            // A directive letter only counts straight after a hat or its digits,
                            // so a C elsewhere in the template stays literal.
                            if (isDirectiveChar(strCurrent) && strPrev == HAT_CHAR) {
                                ReferenceValueGenerator.escapeRefValSyntaxDirective
                                    (session, ref strReturnvalue, strCurrent, strNumberVal, strCaseType, strCounterName, bAllowCounterReplace);
                                strPrev = null;
                            }

                            // Any other character clears the width and the hat, so width digits
                            // must sit directly between the hat and the letter.
                            strNumberVal = null;
                            strPrev = null;
                        }
                    }
                }
            }
            return strReturnvalue;
        }


        /// <summary>
        /// True when the single character is C, Y, T or Z; the match is case-sensitive, so a
        /// lowercase c is not a directive.
        /// </summary>
        private static bool isDirectiveChar(string s)
        {
            if (REFVAL_SYNTAX_DIRECTIVES.IndexOf(s) >= 0)
            {
                return true;
            } 
            return false;
        }


        /// <summary>
        /// Replaces one directive in strRefval. The width is normalised first; then the text made
        /// of the hat, the digits exactly as written and the letter is replaced, so ^05C is found
        /// even though its width is 5. Replace swaps every identical occurrence at once.
        /// </summary>
        private static void escapeRefValSyntaxDirective
                    (PersistenceSession session, ref string strRefval, string strDirectiveChar, string strNumberVal,
                                string strCaseType, string strCounterName, bool bAllowCounterReplace)
        {

            int valCount = 0;

            // No digits, or a single 0, mean the directive's default width.
            if (StringUtils.StringIsNullOrEmpty(strNumberVal) || strNumberVal == "0")
            {
                valCount = 0;
            }
            else
            {
                valCount = Convert.ToInt32(strNumberVal);
            }

            if (strDirectiveChar == ReferenceValueGenerator.REFVAL_SYNTAX_DIRECTIVE_CALENDARYEAR || strDirectiveChar == ReferenceValueGenerator.REFVAL_SYNTAX_DIRECTIVE_FINANCIALYEAR)
            {
                // Year widths are capped at 4 and default to 2; widths 1 to 3 are kept, so ^1Y
                // gives only the year's last digit.
                if (valCount >= 4)
                {
                    valCount = 4;
                }
                else if (valCount == 0)
                {
                    valCount = 2;
                }
            }
            else if (strDirectiveChar == ReferenceValueGenerator.REFVAL_SYNTAX_DIRECTIVE_CASETYPE)
            {
                // The case-type width defaults to the case type's length and is capped at it, e.g.
                // with case type ABC, ^2T gives AB and ^9T gives ABC.
                if (valCount == 0 || valCount > strCaseType.Length)
                {
                    valCount = strCaseType.Length;
                }
            }
            else if (strDirectiveChar == ReferenceValueGenerator.REFVAL_SYNTAX_DIRECTIVE_COUNTER)
            {
                // The counter width is capped at 9, the length of the padding string below, and
                // defaults to 5.
                if (valCount >= 9)
                {
                    valCount = 9;
                }
                else if (valCount == 0)
                {
                    valCount = 5;
                }
            }

            string strOldRefval;
            string strNewRefval;
            int iYear = 0;

            switch (strDirectiveChar)
                {
	                case REFVAL_SYNTAX_DIRECTIVE_CALENDARYEAR:
                        iYear = System.DateTime.Today.Year;
                        strOldRefval = HAT_CHAR + strNumberVal + strDirectiveChar;
                        // Keeps the rightmost valCount digits of the year.
                        strNewRefval = iYear.ToString().Substring(iYear.ToString().Length - valCount, valCount);
                        break;
		            case REFVAL_SYNTAX_DIRECTIVE_FINANCIALYEAR:
                        iYear = System.DateTime.Today.Year;
                        // Minus 1 for months January-March for the Financial Year.
                        if (System.DateTime.Today.Month < 4)
                        {
                            iYear = iYear - 1;
                        }

                        strOldRefval = HAT_CHAR + strNumberVal + strDirectiveChar;
                        strNewRefval = iYear.ToString().Substring(iYear.ToString().Length - valCount, valCount);
                        break;

                    case REFVAL_SYNTAX_DIRECTIVE_CASETYPE:
                        strOldRefval = HAT_CHAR + strNumberVal + strDirectiveChar;
                        // valCount never exceeds the case type's length here, so Substring stays
                        // in range.
                        strNewRefval = strCaseType.Substring(0, valCount);
                        break;
                    case REFVAL_SYNTAX_DIRECTIVE_COUNTER:

                        // A counter name with hats is expanded with the same case type, an empty
                        // counter name and the flag off, so that nested pass never expands a name
                        // again.
                        if (strCounterName.IndexOf(HAT_CHAR) >= 0)
                        {
                            if (bAllowCounterReplace)
                            {
                                strCounterName = escapeAllRefValSyntaxDirectives(session, strCounterName, strCaseType, string.Empty, false);
                            }
                        }

                        string strCounterVal = ReferenceValueGenerator.GetAndIncrementCounterValue(session, strCounterName);

                        strOldRefval = HAT_CHAR + strNumberVal + strDirectiveChar;

                        // Longer values keep only their rightmost digits, e.g. 123456 at width 5
                        // becomes 23456; shorter values get leading zeros, e.g. 37 becomes 00037.
                        if (strCounterVal.Length > valCount)
                        {
                            strNewRefval = strCounterVal.Substring(strCounterVal.Length - valCount, valCount);
                        }
                        else
                        {
                            strNewRefval = "000000000".Substring(0, valCount - strCounterVal.Length) + strCounterVal;
                        }

                        break;
                    default:
                        strOldRefval = HAT_CHAR + strDirectiveChar;
                        strNewRefval = string.Empty;
                        break;
	           }

            strRefval = strRefval.Replace(strOldRefval, strNewRefval);
        }


        /// <summary>
        /// Reports whether no row already holds the value in the given column. The value has its
        /// apostrophes escaped and is then quoted, while the table and column names are inserted as
        /// given. Matching rows are loaded as the domain type only so they can be counted.
        /// </summary>
        private static bool isRefvalUnique(PersistenceSession session, Type typeDomObj,
                        string strTableName, string strRefvalColumn, string strValue)
        {
            bool bRetval = true;

            strValue = SqlFormatter.EscapeApostrophes(strValue);

            string strSql = "SELECT " + strRefvalColumn + " FROM " + strTableName + " WHERE " +
                                        strRefvalColumn + "=" + SqlFormatter.WrapStringWithApostrophes(strValue);

            SelectStatement ss = new SelectStatement(strSql);
            
            System.Collections.ArrayList arlResults = session.RetrieveObjectList(ss, typeDomObj);

            if (arlResults.Count > 0)
            {
                bRetval = false;
            }

            return bRetval;

        }

        /// <summary>
        /// Looks for the subsystem's row for this case type first, then its row for case type ANY,
        /// and returns null when both lookups find nothing.
        /// </summary>
        private static SC.CounterName getCounterNameForModuleAndCaseType(PersistenceSession session, string strSubSys, string strCaseType)
        {
            SC.CounterName counterName = getCounterNameFromDb(session, strSubSys, strCaseType);
            if (counterName == null)
            {
                counterName = getCounterNameFromDb(session, strSubSys, "ANY");
            }
            return counterName;
        }


        /// <summary>
        /// Called from getCounterNameForModuleAndCaseType
        /// </summary>
        private static SC.CounterName getCounterNameFromDb(PersistenceSession session, string strSubSys, string strCaseType)
        {
            string strSql = null;
            string strSafeSubSys = (strSubSys == null) ? null : SqlFormatter.EscapeApostrophes(strSubSys);
            string strSafeCaseType = (strCaseType == null) ? null : SqlFormatter.EscapeApostrophes(strCaseType);
            // A null value concatenates as an empty string, which gives a condition such as
            // SUBSYS=''.
            strSql = "SELECT * FROM SCCNTRNAME WHERE SUBSYS='" + strSafeSubSys + "' AND RECCLASS='" + strSafeCaseType + "'";
            // The caller treats a null result as meaning no matching row.
            return (SC.CounterName)session.RetrieveObject(strSql, typeof(SC.CounterName));
        }

        #endregion Private Methods
    }
}
