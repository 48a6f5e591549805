/*
 * Carries the outcome of a service call: Response holds the success flag, error code and message,
 * and ListResponse adds a payload read as JSON array text. Setting ErrorCode may replace the
 * message with one from StdVldData when it is connected. ErrorMessage accepts a value only while
 * none is stored, so the first message kept wins. ListResponse turns the payload into a Table when
 * Data is set, and its Get methods parse it again into a DataTable on every call.
 */
using ELMETRO.DynamicEntry.DataClass;
using ELMETRO.DynamicEntry.Model;
using ELMETRO.DynamicEntry.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace ELMETRO.DynamicEntry.ResponseModel
{
    [ComVisible(true)]
    [GuidAttribute("BCB3F6EC-61CE-413B-A703-0949F54D7B3F")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Response
    {
        private bool _result;
        private string _errorCode;
        private string _errorMessage;

        public bool Result { get { return _result; } set { _result = value; } }
        public string ErrorCode
        {
            get { return _errorCode; }
            // The current _errorMessage is passed as the only array element, so a message set
            // before the code can feed into the new text. An empty or null result keeps the
            // existing message.
            set
            {
                _errorCode = value;
                if (StdVldData.IsConnected)
                {
                    string resultMessage = StdVldData.SetErrorMessage(_errorCode, new[] { _errorMessage });
                    if (!string.IsNullOrEmpty(resultMessage))
                        _errorMessage = resultMessage;
                }
            }
        }
        /// <summary>
        /// Ignored once a non-empty message is stored, including one filled in by the ErrorCode
        /// setter.
        /// </summary>
        public string ErrorMessage { get { return _errorMessage; } set { if (string.IsNullOrEmpty(_errorMessage)) { _errorMessage = value; } } }
    }

    [ComVisible(true)]
    [GuidAttribute("B200A2A1-7E9C-4990-BBB6-B9E3154BADBC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ListResponse : Response
    {
        private object _data;
        private Table _datas;
        public object Data
        {
            get { return _data; }
            // Null, an empty string or "[]" give an empty Table instead of being parsed; any other
            // value is converted through its ToString text.
            set
            {
                _data = value;
                if (_data != null && !_data.ToString().Equals("[]") && !_data.ToString().Equals(string.Empty))
                    _datas = JsonUtil.JsonToTable(_data.ToString(), "");
                else
                    _datas = new Table();
            }
        }
        /// <summary>
        /// Excluded from JSON serialization, so only Data is written out.
        /// </summary>
        [JsonIgnore]
        public Table Datas { get { return _datas; } }

        /// <summary>
        /// Parses the payload again on each call; an out-of-range row or column gives "" instead of
        /// an exception.
        /// </summary>
        public string GetDataResultByColIndex(int rowIndex, int colIndex)
        {
            string result = string.Empty;
            if (_data == null || _data.ToString().Equals("[]") || _data.ToString().Equals(string.Empty))
                return string.Empty;

            DataTable dataTable = JArray.Parse(_data.ToString()).ToObject(typeof(DataTable)) as DataTable;
            
            try
            {
                result = dataTable.Rows[rowIndex][colIndex].ToString(); 
            }
            catch (Exception )
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// Works like the index version, and an unknown column name also gives "".
        /// </summary>
        public string GetDataResultByColName(int rowIndex, string colName)
        {
            string result = string.Empty;
            if (_data == null || _data.ToString().Equals("[]") || _data.ToString().Equals(string.Empty))
                return string.Empty;

            DataTable dataTable = JArray.Parse(_data.ToString()).ToObject(typeof(DataTable)) as DataTable;

            try
            {
                result = dataTable.Rows[rowIndex][colName].ToString();
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }
        
        /// <summary>
        /// Returns 0 for null, an empty string or "[]", as the Data setter gives an empty Table for
        /// them.
        /// </summary>
        public int GetDataColCnt()
        {
            if (_data == null || _data.ToString().Equals("[]") || _data.ToString().Equals(string.Empty))
                return 0;

            DataTable dataTable = JArray.Parse(_data.ToString()).ToObject(typeof(DataTable)) as DataTable;

            return dataTable.Columns.Count;
        }
        /// <summary>
        /// Counts array elements as DataTable rows after parsing, and returns 0 for the same empty
        /// cases as GetDataColCnt.
        /// </summary>
        public int GetDataRowCnt()
        {
            if (_data == null || _data.ToString().Equals("[]") || _data.ToString().Equals(string.Empty))
                return 0;

            DataTable dataTable = JArray.Parse(_data.ToString()).ToObject(typeof(DataTable)) as DataTable;

            return dataTable.Rows.Count;
        }
    }
}
