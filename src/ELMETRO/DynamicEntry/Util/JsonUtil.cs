/*
 * Converts between the Request and Table models and Newtonsoft JSON. The Set*ToJson methods each
 * add one section ("metadata", "elements", "tables", "subdata") to a JObject the caller supplies.
 * The Get* and JsonToTable methods parse a JSON string into a value, a Data collection, a
 * DataTable or a Table. Reading accepts a single JSON object wherever a table array is expected by
 * wrapping it in brackets first.
 */
namespace ELMETRO.DynamicEntry.Util
{
    using ELMETRO.DynamicEntry.Model;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.Text;

    [Guid("d45c7aa6-ecb5-4d7b-9afd-67dee8ce2662")]
    internal static class JsonUtil
    {
        /// <summary>
        /// Columns come from the first array element alone, so the array must not be empty. A later
        /// element with a property the first one lacks is not given a column here.
        /// </summary>
        public static Table JsonToTable(string json, string key = "")
        {
            Table table = new Table(key);
            JArray array = JArray.Parse(json);
            foreach (JProperty property in ((JObject) array[0]).Properties())
            {
                table.Columns.Add(property.Name);
            }
            for (int i = 0; i < array.Count; i++)
            {
                // Rows are added one per array element, so row i lines up with element i when its
                // values are set by column name.
                table.Rows.AddRow();
                foreach (JProperty property in ((JObject) array[i]).Properties())
                {
                    table.Rows[i][property.Name].Value = property.Value.ToString();
                }
            }
            return table;
        }

        /// <summary>
        /// The elements section is written whenever there are elements or attachment rows. The
        /// attachment table is nested inside it under ApndDatas.Key rather than placed at the top
        /// level.
        /// </summary>
        public static void SetElementsToJson(Request request, JObject jObject)
        {
            if ((request.Elements.Count >= 1) || (request.ApndDatas.Rows.Count >= 1))
            {
                JObject elements = new JObject();
                foreach (Data data in request.Elements)
                {
                    elements.Add(data.Key, UtilMethods.IsNull(data.Value));
                }
                SetApndDataToJson(request, elements);
                jObject.Add("elements", elements);
            }
        }

        public static void SetTablesToJson(Request request, JObject jObject)
        {
            if (request.Tables.Count >= 1)
            {
                JObject tables = new JObject();
                foreach (Table table in request.Tables)
                {
                    tables.Add(table.Key, SetTableToJson(table));
                }
                jObject.Add("tables", tables);
            }
        }

        /// <summary>
        /// Unlike the other sections, metadata is always added, even as an empty object. Calling
        /// this twice on the same JObject would fail on the duplicate key.
        /// </summary>
        public static void SetMetadataToJson(Request request, JObject jObject)
        {
            JObject content = new JObject();
            foreach (Data data in request.Metadata)
            {
                content.Add(data.Key, UtilMethods.IsNull(data.Value));
            }
            jObject.Add("metadata", content);
        }

        private static void SetApndDataToJson(Request request, JObject jObject)
        {
            if (request.ApndDatas.Rows.Count >= 1)
            {
                jObject.Add(request.ApndDatas.Key, SetTableToJson(request.ApndDatas));
            }
        }

        /// <summary>
        /// One JObject is reused for every row: it is deep-cloned into the array and then emptied.
        /// Example: two rows with columns A and B give [{"A":..,"B":..},{"A":..,"B":..}], and the
        /// two entries are independent objects.
        /// </summary>
        private static JArray SetTableToJson(Table table)
        {
            JArray array = new JArray();
            JObject content = new JObject();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    content.Add(table.Rows[i][j].Key, UtilMethods.IsNull(table.Rows[i][j].Value));
                }
                array.Add(content.DeepClone());
                content.RemoveAll();
            }
            return array;
        }

        public static void SetSubdataToJson(Request request, JObject jObject)
        {
            if (request.Subdata.Count >= 1)
            {
                JObject subdata = new JObject();
                foreach (Data data in request.Subdata)
                {
                    subdata.Add(data.Key, UtilMethods.IsNull(data.Value));
                }
                jObject.Add("subdata", subdata);
            }
        }

        /// <summary>
        /// An unknown key returns a new DataTable with no columns or rows, so callers get counts of
        /// 0 instead of a null.
        /// </summary>
        public static DataTable GetKeyTable(string json, string key)
        {
            JObject jObject = JObject.Parse(json);
            DataTable table = new DataTable();
            if (jObject.ContainsKey(key))
            {
                string tableJson = jObject[key].ToString();
                if (!tableJson.StartsWith("["))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("[");
                    builder.Append(tableJson);
                    builder.Append("]");
                    tableJson = builder.ToString();
                }
                table = JArray.Parse(tableJson).ToObject(typeof(DataTable)) as DataTable;
            }
            return table;
        }

        /// <summary>
        /// Nested objects and arrays are stored as their JSON text, because each value goes through
        /// ToString.
        /// </summary>
        public static Data GetKeyDatas(string json)
        {
            Data data = new Data();
            foreach (JProperty property in JObject.Parse(json).Properties())
            {
                data.Add(property.Name, property.Value.ToString());
            }
            return data;
        }

        /// <summary>
        /// Returns an empty string when the key is absent. Text that is not a JSON object makes
        /// JObject.Parse throw.
        /// </summary>
        public static string GetKeyData(string json, string key)
        {
            JObject jObject = JObject.Parse(json);
            string value = string.Empty;
            if (jObject.ContainsKey(key))
            {
                value = jObject[key].ToString();
            }
            return value;
        }
    }
}
