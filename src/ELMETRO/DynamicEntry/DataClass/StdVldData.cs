/*
 * Loads standard validation data once through the service library into three shared static tables:
 * key data, common codes and free data. It then answers lookups against them. The static
 * constructor runs the load on first use of the class, and IsConnected reruns it for as long as no
 * load has succeeded. Message formatting and the free-data switch both read the common-code table
 * through GetCommData, which filters it by type and code.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ELMETRO.DynamicEntry.Service.Library;

namespace ELMETRO.DynamicEntry.DataClass
{
    [ComVisible(false), Guid("19E1AD52-EA3E-4845-BB39-142FE30D81D4")]
    class StdVldData
    {
        /// <summary>
        /// Start as empty tables so lookups before a successful load find no columns and return no
        /// rows instead of failing.
        /// </summary>
        private static DataTable _tblKeyData;
        private static DataTable _tblCommData;
        private static DataTable _tblFreeData;
        private static bool _isConnected;
        /// <summary>
        /// Starts true and is set false only when the common codes hold a CUS_VLD_CHK_YN row with
        /// code N; nothing in this class sets it back to true.
        /// </summary>
        private static bool _useFreeData;
        /// <summary>
        /// True only after a load whose free-data table has all three expected columns and at least
        /// one row.
        /// </summary>
        private static bool _hasFreeData;
        private static string _strErrMsg;
        /// <summary>
        /// Fields are set before GetData runs because GetData reads _strErrMsg by ref and replaces
        /// the tables only on success.
        /// </summary>
        static StdVldData()
        {
            _tblKeyData     = new DataTable();
            _tblCommData    = new DataTable();
            _tblFreeData    = new DataTable();
            _isConnected    = false;
            _useFreeData    = true;
            _hasFreeData    = false;
            _strErrMsg      = string.Empty;

            GetData();
        }

        #region 속성
        public static DataTable TblKeyData
        {
            get { return _tblKeyData; }
        }

        public static DataTable TblCommData
        {
            get { return _tblCommData; }
        }

        public static DataTable TblFreeData
        {
            get { return _tblFreeData; }
        }

        /// <summary>
        /// A failed load is retried on every read of this property until the service reports
        /// success; after that the cached tables are kept.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                if (!_isConnected)
                {
                    GetData();
                }

                return _isConnected;
            }
        }

        public static bool UseFreeData
        {
            get { return _useFreeData; }
        }

		public static bool HasFreeData
        {
            get { return _hasFreeData; }
        }

        public static string ErrorMessage
        {
            get { return _strErrMsg; }
        }
        #endregion

        /// <summary>
        /// Expects the service to return the key, common-code and free-data tables at positions 0,
        /// 1 and 2. On failure the previous tables and flags stay as they were, and the service's
        /// message is left in _strErrMsg.
        /// </summary>
        private static void GetData()
        {
            DataSet dsData = new DataSet();
            DynamicServiceLibrary service = new DynamicServiceLibrary();
            _isConnected = service.GetStdVldData(ref dsData, ref _strErrMsg);

            if (_isConnected)
            {
                _tblKeyData = dsData.Tables[0];
                _tblCommData = dsData.Tables[1];
                _tblFreeData = dsData.Tables[2];

                // Matches type CUS_VLD_CHK_YN with code N; any such row turns free-data use off.
                if (GetCommData("CUS_VLD_CHK_YN", "N").Length > 0)
                { _useFreeData = false; }

                _hasFreeData = _tblFreeData.Columns.Contains("FOM_CZITM_CD") &&
                               _tblFreeData.Columns.Contains("YADM_TRMN_ID") &&
                               _tblFreeData.Columns.Contains("YADM_TRMN_NM") &&
                               _tblFreeData.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Returns the bare code when no MSG_CD row matches. Otherwise it prefixes the code to the
        /// formatted text: a row text of "{0} missing" with code E001 and argument Name gives "E001
        /// : Name missing".
        /// </summary>
        public static string SetMessage(string code, params string[] args)
        {
            string strMsg = code;

            DataRow[] drCode = GetCommData("MSG_CD", code);
            if (drCode.Length > 0)
            {
                strMsg = code + " : " + String.Format(drCode[0]["COMM_CD_NM"].ToString(), args);
            }
            return strMsg;
        }

        /// <summary>
        /// Same lookup as SetMessage, but yields an empty string when the code is unknown and
        /// leaves the code out of the text.
        /// </summary>
        public static string SetErrorMessage(string code, params string[] args)
        {
            string strMsg = string.Empty;

            DataRow[] drCode = GetCommData("MSG_CD", code);
            if (drCode.Length > 0)
            {
                strMsg = String.Format(drCode[0]["COMM_CD_NM"].ToString(), args);
            }

            return strMsg;
        }

        /// <summary>
        /// Returns an empty array when the table has no COMM_TY_CD column, which is the case before
        /// any successful load.
        /// </summary>
        public static DataRow[] GetCommData(string commTyCd)
        {
            if (!_tblCommData.Columns.Contains("COMM_TY_CD"))
            {
                return new DataRow[0];
            }
            return _tblCommData.Select(string.Format("COMM_TY_CD = '{0}'", EscapeFilterValue(commTyCd)));
        }

        /// <summary>
        /// Both columns must exist; otherwise no rows are returned rather than letting Select fail
        /// on an unknown column.
        /// </summary>
        public static DataRow[] GetCommData(string commTyCd, string commCd)
        {
            if (!_tblCommData.Columns.Contains("COMM_TY_CD") ||
                !_tblCommData.Columns.Contains("COMM_CD"))
            {
                return new DataRow[0];
            }

            return _tblCommData.Select(string.Format("COMM_TY_CD = '{0}' and COMM_CD = '{1}'", EscapeFilterValue(commTyCd), EscapeFilterValue(commCd)));
        }

        /// <summary>
        /// Doubles single quotes so the value stays one string literal in the Select filter, for
        /// example O'Neil becomes O''Neil. A null stays null and formats as empty, so the filter
        /// compares against ''.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
