/*
 * Holds a response whose Data setter takes the raw payload's string form, parses it as a flat JSON
 * object, and caches the result as a Data collection behind the JSON-ignored Datas property.
 * GetDataResult does not use that cache: it parses the raw string again on each call to read one
 * key.
 */
namespace ELMETRO.DynamicEntry.ResponseModel
{
    using ELMETRO.DynamicEntry.Model;
    using ELMETRO.DynamicEntry.Util;
    using Newtonsoft.Json;
    using System;
    using System.Runtime.InteropServices;

    [Guid("b985efaa-9761-470e-bd17-b7d441e6a180"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class DataResponse : Response
    {
        private object _data;
        private Data _datas;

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
                // A null payload, or one whose text is empty, leaves Datas as an empty Data rather
                // than null. Before the first assignment, though, Datas is still null.
                if ((this._data != null) && !this._data.ToString().Equals(string.Empty))
                {
                    this._datas = JsonUtil.GetKeyDatas(this._data.ToString());
                }
                else
                {
                    this._datas = new Data();
                }
            }
        }

        public string GetDataResult(string key)
        {
            if ((this._data == null) || this._data.ToString().Equals(string.Empty))
            {
                return string.Empty;
            }
            return JsonUtil.GetKeyData(this._data.ToString(), key);
        }
    }
}
