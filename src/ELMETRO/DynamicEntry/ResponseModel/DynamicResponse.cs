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

        public DynamicRequest DataToDynamicRequest()
        {
            DynamicRequest request = new DynamicRequest();
            JObject obj2 = null;
            JObject obj3 = null;
            if (this.jObject == null)
            {
                return request;
            }
            if (this.jObject.ContainsKey("metadata"))
            {
                obj2 = this.jObject["metadata"] as JObject;
                string str = string.Empty;
                string str2 = string.Empty;
                DataTable table = new DataTable();
                if (obj2.ContainsKey("SUPL_DATA_FOM_CD"))
                {
                    str = obj2["SUPL_DATA_FOM_CD"].ToString();
                }
                if (obj2.ContainsKey("FOM_VER"))
                {
                    str2 = obj2["FOM_VER"].ToString();
                }
                if (StdVldData.IsConnected)
                {
                    table = UtilMethods.CopyToDataTable(StdVldData.TblKeyData.Select(string.Format("SUPL_DATA_FOM_CD = '{0}' and FOM_VER = '{1}' and TBL_FOM_CZITM_CD = '{2}'", str.Replace("'", "''"), str2.Replace("'", "''"), "METADATA"), "SORT_ORD"));
                }
                if (table.Rows.Count < 1)
                {
                    foreach (JProperty property in obj2.Properties())
                    {
                        request.Metadata[property.Name].Value = property.Value.ToString();
                    }
                }
                else
                {
                    foreach (DataRow row in table.Rows)
                    {
                        string name = row["FOM_CZITM_CD"].ToString();
                        if (obj2.ContainsKey(name))
                        {
                            request.Metadata[name].Value = obj2[name].ToString();
                        }
                    }
                    if (obj2.ContainsKey("DOC_NO"))
                    {
                        request.Metadata["DOC_NO"].Value = obj2["DOC_NO"].ToString();
                    }
                }
            }
            if (this.jObject.ContainsKey("elements"))
            {
                obj3 = this.jObject["elements"] as JObject;
                foreach (JProperty property2 in obj3.Properties())
                {
                    if (!property2.Name.Equals("APND_DATA_NO"))
                    {
                        request.Elements[property2.Name].Value = property2.Value.ToString();
                    }
                }
            }
            if (this.jObject.ContainsKey("tables"))
            {
                JObject obj4 = this.jObject["tables"] as JObject;
                foreach (JProperty property3 in obj4.Properties())
                {
                    string str4 = property3.Value.ToString();
                    if (!str4.StartsWith("["))
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append("[");
                        builder.Append(str4);
                        builder.Append("]");
                        str4 = builder.ToString();
                    }
                    Table table2 = str4.Equals("[]") ? new Table(property3.Name) : JsonUtil.JsonToTable(str4, property3.Name);
                    request.Tables.AddTable(property3.Name, table2);
                }
            }
            if ((obj3 != null) && obj3.ContainsKey("APND_DATA_NO"))
            {
                string str5 = obj3["APND_DATA_NO"].ToString();
                if (!str5.StartsWith("["))
                {
                    StringBuilder builder2 = new StringBuilder();
                    builder2.Append("[");
                    builder2.Append(str5);
                    builder2.Append("]");
                    str5 = builder2.ToString();
                }
                foreach (JToken token in JArray.Parse(str5).Children())
                {
                    JObject obj5 = token as JObject;
                    request.ApndDatas.Rows.Add(new string[] { obj5.ContainsKey("TYPE") ? obj5["TYPE"].ToString() : "", obj5.ContainsKey("FORM_TYPE") ? obj5["FORM_TYPE"].ToString() : "", obj5.ContainsKey("APND_DATA_NO") ? obj5["APND_DATA_NO"].ToString() : "", obj5.ContainsKey("FILE_NO") ? obj5["FILE_NO"].ToString() : "", obj5.ContainsKey("APND_FILE_NM") ? obj5["APND_FILE_NM"].ToString() : "", obj5.ContainsKey("APND_FILE_SZ") ? obj5["APND_FILE_SZ"].ToString() : "", obj5.ContainsKey("LOCAL_FILE_PTH") ? obj5["LOCAL_FILE_PTH"].ToString() : "", obj5.ContainsKey("INSUP_TP_CD") ? obj5["INSUP_TP_CD"].ToString() : "", obj5.ContainsKey("FOM_REF_BIZ_TP_CD") ? obj5["FOM_REF_BIZ_TP_CD"].ToString() : "", obj5.ContainsKey("APND_FILE_TBL_CZITM_CD") ? obj5["APND_FILE_TBL_CZITM_CD"].ToString() : "", obj5.ContainsKey("APND_FILE_FOM_CZITM_CD") ? obj5["APND_FILE_FOM_CZITM_CD"].ToString() : "", "N" });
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
            string str = string.Empty;
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            try
            {
                str = table.Rows[rowIndex][colIndex].ToString();
            }
            catch (Exception)
            {
                str = string.Empty;
            }
            return str;
        }

        public string GetDataResultByColName(int rowIndex, string colName)
        {
            string str = string.Empty;
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
            try
            {
                str = table.Rows[rowIndex][colName].ToString();
            }
            catch (Exception)
            {
                str = string.Empty;
            }
            return str;
        }

        public int GetDataColCnt()
        {
            if ((this._listData == null) || this._listData.ToString().Equals("[]") || this._listData.ToString().Equals(string.Empty))
            {
                return 0;
            }
            DataTable table = JArray.Parse(this._listData.ToString()).ToObject(typeof(DataTable)) as DataTable;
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
