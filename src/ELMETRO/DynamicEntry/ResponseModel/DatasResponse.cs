/*
 * Wraps a JSON payload assigned through DATA, parsed once into jObject, and answers queries
 * against its top-level "metadata", "elements" and "tables" sections. Each query serializes the
 * section back to text and hands it to JsonUtil, so the section is parsed again on every call. A
 * missing section, key, row or column gives an empty string or a count of 0 instead of an
 * exception. The one failure that does escape is the DATA setter itself, when the payload's text
 * is not a JSON object.
 */
namespace ELMETRO.DynamicEntry.ResponseModel
{
    using ELMETRO.DynamicEntry.Util;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Data;
    using System.Runtime.InteropServices;

    [Guid("6d7993a0-217d-45cc-aa5c-8c9e06fab1d5"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class DatasResponse : Response
    {
        private object _data;
        /// <summary>
        /// The empty object lets every getter run before DATA is ever set, so those calls just
        /// return empty or zero.
        /// </summary>
        protected JObject jObject = new JObject();

        public string GetElementsResult(string key)
        {
            string result = string.Empty;
            if (this.jObject.ContainsKey("elements"))
            {
                result = JsonUtil.GetKeyData(this.jObject["elements"].ToString(), key);
            }
            return result;
        }

        public string GetJsonResult()
        {
            return this.jObject.ToString();
        }

        public string GetMetadataResult(string key)
        {
            string result = string.Empty;
            if (this.jObject.ContainsKey("metadata"))
            {
                result = JsonUtil.GetKeyData(this.jObject["metadata"].ToString(), key);
            }
            return result;
        }

        public string GetTableResultByColIndex(string key, int rowIndex, int colIndex)
        {
            string result = string.Empty;
            if (this.jObject.ContainsKey("tables"))
            {
                // GetKeyTable wraps a single object in an array and returns a column-less
                // DataTable for an unknown key, so the indexer below throws and the catch turns
                // that into an empty string.
                DataTable table = JsonUtil.GetKeyTable(this.jObject["tables"].ToString(), key);
                try
                {
                    result = table.Rows[rowIndex][colIndex].ToString();
                }
                catch (Exception)
                {
                    result = string.Empty;
                }
            }
            return result;
        }

        public string GetTableResultByColName(string key, int rowIndex, string colName)
        {
            string result = string.Empty;
            if (this.jObject.ContainsKey("tables"))
            {
                DataTable table = JsonUtil.GetKeyTable(this.jObject["tables"].ToString(), key);
                try
                {
                    // If the column name is not in the table or the row index is out of range, the
                    // indexer throws and the catch returns an empty string.
                    result = table.Rows[rowIndex][colName].ToString();
                }
                catch (Exception)
                {
                    result = string.Empty;
                }
            }
            return result;
        }

        public int GetTableColCnt(string key)
        {
            int count = 0;
            if (this.jObject.ContainsKey("tables"))
            {
                // An unknown table key gives an empty DataTable, so the count is 0. The result is
                // the same as when the "tables" section is missing.
                count = JsonUtil.GetKeyTable(this.jObject["tables"].ToString(), key).Columns.Count;
            }
            return count;
        }

        public int GetTableRowCnt(string key)
        {
            int count = 0;
            if (this.jObject.ContainsKey("tables"))
            {
                count = JsonUtil.GetKeyTable(this.jObject["tables"].ToString(), key).Rows.Count;
            }
            return count;
        }

        public object DATA
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
                if ((this._data != null) && !this._data.ToString().Equals(string.Empty))
                {
                    // JObject.Parse throws if the text is a JSON array or not JSON at all. That
                    // exception leaves the setter with _data already replaced but jObject
                    // unchanged.
                    this.jObject = JObject.Parse(this._data.ToString());
                }
                else
                {
                    this.jObject = new JObject();
                }
            }
        }
    }
}
