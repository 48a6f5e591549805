/*
 * Carries a service reply with two payloads. Data is a JSON object holding metadata, elements and
 * tables; ListData is a JSON array of rows. Each setter parses its payload right away into a
 * cached model (Datas and jObject, or ListDatas). DataToDynamicRequest rebuilds a DynamicRequest
 * from jObject, using StdVldData key rows, when connected, to decide which metadata items to copy.
 * The list getters ignore the cached ListDatas and parse ListData again into a DataTable on every
 * call.
 */
namespace ELMETRO.DynamicEntry.ResponseModel
{
    using ELMETRO.DynamicEntry.DataClass;
    using ELMETRO.DynamicEntry.Model;
    using ELMETRO.DynamicEntry.Util;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.Text;

    [Guid("5d9d63dc-d6b1-435e-aaa2-0c8138397dbb"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class DynamicResponse : Response
    {
        private object _data;
        private Data _datas;
        /// <summary>
        /// jObject is null until Data is set to a non-empty value, and it goes back to null when
        /// Data is cleared. DataToDynamicRequest relies on that null to mean there is no payload.
        /// </summary>
        protected JObject jObject;
        private object _listData;
        private Table _listDatas;

        [JsonIgnore]
        public Data Datas
        {
            get
            {
                return this._datas;
            }
        }

        public object Data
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
                    this._datas = JsonUtil.GetKeyDatas(this._data.ToString());
                    // The same text is parsed twice: once into the flat Data collection and once
                    // into the JObject tree that DataToDynamicRequest walks.
                    this.jObject = JObject.Parse(this._data.ToString());
                }
                else
                {
                    this._datas = new Data();
                    this.jObject = null;
                }
            }
        }

        [JsonIgnore]
        public Table ListDatas
        {
            get
            {
                return this._listDatas;
            }
        }

        public object ListData
        {
            get
            {
                return this._listData;
            }
            set
            {
                this._listData = value;
                // An empty string or the literal "[]" counts as no rows. This matters because
                // JsonToTable reads its columns from the first array element, and an empty array
                // has none.
                if (((this._listData != null) && !this._listData.ToString().Equals("[]")) && !this._listData.ToString().Equals(string.Empty))
                {
                    this._listDatas = JsonUtil.JsonToTable(this._listData.ToString(), "");
                }
                else
                {
                    this._listDatas = new Table();
                }
            }
        }

        /// <summary>
        /// Fills the request in a fixed order: metadata, then elements other than APND_DATA_NO,
        /// then each table, then attachment rows taken from APND_DATA_NO. A missing section just
        /// leaves that part of the request empty.
        /// </summary>
        public DynamicRequest DataToDynamicRequest()
        {
            DynamicRequest request = new DynamicRequest();
            JObject metadata = null;
            JObject elements = null;
            if (this.jObject == null)
            {
                // With no Data payload, the caller gets a new, unfilled request instead of an
                // exception.
                return request;
            }
            if (this.jObject.ContainsKey("metadata"))
            {
                metadata = this.jObject["metadata"] as JObject;
                string suplDataFomCd = string.Empty;
                string fomVer = string.Empty;
                DataTable keyTable = new DataTable();
                if (metadata.ContainsKey("SUPL_DATA_FOM_CD"))
                {
                    suplDataFomCd = metadata["SUPL_DATA_FOM_CD"].ToString();
                }
                if (metadata.ContainsKey("FOM_VER"))
                {
                    fomVer = metadata["FOM_VER"].ToString();
                }
                if (StdVldData.IsConnected)
                {
                    // Single quotes are doubled so that a quote inside a code cannot break the
                    // DataTable filter expression. The matching key rows come back sorted by
                    // SORT_ORD.
                    keyTable = UtilMethods.CopyToDataTable(StdVldData.TblKeyData.Select(string.Format("SUPL_DATA_FOM_CD = '{0}' and FOM_VER = '{1}' and TBL_FOM_CZITM_CD = '{2}'", suplDataFomCd.Replace("'", "''"), fomVer.Replace("'", "''"), "METADATA"), "SORT_ORD"));
                }
                // Without key rows, either because the service is not connected or because no form
                // matches, every metadata property is copied in JSON order.
                if (keyTable.Rows.Count < 1)
                {
                    foreach (JProperty property in metadata.Properties())
                    {
                        request.Metadata[property.Name].Value = property.Value.ToString();
                    }
                }
                else
                {
                    // With key rows, only metadata items named in FOM_CZITM_CD are copied, in
                    // SORT_ORD order. DOC_NO is then added even when no key row lists it.
                    foreach (DataRow row in keyTable.Rows)
                    {
                        string name = row["FOM_CZITM_CD"].ToString();
                        if (metadata.ContainsKey(name))
                        {
                            request.Metadata[name].Value = metadata[name].ToString();
                        }
                    }
                    if (metadata.ContainsKey("DOC_NO"))
                    {
                        request.Metadata["DOC_NO"].Value = metadata["DOC_NO"].ToString();
                    }
                }
            }
            if (this.jObject.ContainsKey("elements"))
            {
                elements = this.jObject["elements"] as JObject;
                foreach (JProperty property in elements.Properties())
                {
                    // APND_DATA_NO holds a nested list, not a scalar. It is skipped here and
                    // turned into ApndDatas rows after the tables are done.
                    if (!property.Name.Equals("APND_DATA_NO"))
                    {
                        request.Elements[property.Name].Value = property.Value.ToString();
                    }
                }
            }
            if (this.jObject.ContainsKey("tables"))
            {
                JObject tables = this.jObject["tables"] as JObject;
                foreach (JProperty property in tables.Properties())
                {
                    string tableJson = property.Value.ToString();
                    // A table value that is a single object is wrapped in brackets, so {"A":"1"}
                    // becomes [{"A":"1"}] and reads as a one-row table.
                    if (!tableJson.StartsWith("["))
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append("[");
                        builder.Append(tableJson);
                        builder.Append("]");
                        tableJson = builder.ToString();
                    }
                    // An empty array still registers a table under its name, but with no columns
                    // or rows, because JsonToTable cannot read columns from an empty array.
                    Table table = tableJson.Equals("[]") ? new Table(property.Name) : JsonUtil.JsonToTable(tableJson, property.Name);
                    request.Tables.AddTable(property.Name, table);
                }
            }
            // Example: APND_DATA_NO = {"TYPE":"X"} is wrapped to [{"TYPE":"X"}] and yields one row
            // with TYPE "X", empty strings for the other ten fields, and a final "N".
            if ((elements != null) && elements.ContainsKey("APND_DATA_NO"))
            {
                string apndJson = elements["APND_DATA_NO"].ToString();
                if (!apndJson.StartsWith("["))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("[");
                    builder.Append(apndJson);
                    builder.Append("]");
                    apndJson = builder.ToString();
                }
                foreach (JToken token in JArray.Parse(apndJson).Children())
                {
                    JObject apndData = token as JObject;
                    // The twelve values are positional, so their order has to match the ApndDatas
                    // column layout. Any key missing from the JSON becomes an empty string, and
                    // the last value is always "N".
                    request.ApndDatas.Rows.Add(new string[] { apndData.ContainsKey("TYPE") ? apndData["TYPE"].ToString() : "", apndData.ContainsKey("FORM_TYPE") ? apndData["FORM_TYPE"].ToString() : "", apndData.ContainsKey("APND_DATA_NO") ? apndData["APND_DATA_NO"].ToString() : "", apndData.ContainsKey("FILE_NO") ? apndData["FILE_NO"].ToString() : "", apndData.ContainsKey("APND_FILE_NM") ? apndData["APND_FILE_NM"].ToString() : "", apndData.ContainsKey("APND_FILE_SZ") ? apndData["APND_FILE_SZ"].ToString() : "", apndData.ContainsKey("LOCAL_FILE_PTH") ? apndData["LOCAL_FILE_PTH"].ToString() : "", apndData.ContainsKey("INSUP_TP_CD") ? apndData["INSUP_TP_CD"].ToString() : "", apndData.ContainsKey("FOM_REF_BIZ_TP_CD") ? apndData["FOM_REF_BIZ_TP_CD"].ToString() : "", apndData.ContainsKey("APND_FILE_TBL_CZITM_CD") ? apndData["APND_FILE_TBL_CZITM_CD"].ToString() : "", apndData.ContainsKey("APND_FILE_FOM_CZITM_CD") ? apndData["APND_FILE_FOM_CZITM_CD"].ToString() : "", "N" });
                }
            }
            return request;
        }

        public string GetDataResult(string key)
        {
            if ((this._data == null) || this._data.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            return JsonUtil.GetKeyData(this._data.ToString(), key);
        }

        public string GetDataResultByColIndex(int rowIndex, int colIndex)
        {
            string result = string.Empty;
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            // The list is parsed again on every call rather than read from ListDatas. An
            // out-of-range index is caught and returns an empty string.
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            try
            {
                result = table.Rows[rowIndex][colIndex].ToString();
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }

        public string GetDataResultByColName(int rowIndex, string colName)
        {
            string result = string.Empty;
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            try
            {
                result = table.Rows[rowIndex][colName].ToString();
            }
            catch (Exception)
            {
                result = string.Empty;
            }
            return result;
        }

        public int GetDataColCnt()
        {
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return 0;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            // Both count methods also build a full DataTable each time, just to read one count.
            return table.Columns.Count;
        }

        public int GetDataRowCnt()
        {
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return 0;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            return table.Rows.Count;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
