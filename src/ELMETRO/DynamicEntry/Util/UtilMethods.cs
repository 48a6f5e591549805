/*
 * Helpers for argument checking and data shaping. ArgumentValidation looks up a regex for a
 * parameter in a static table and tests the value with its line breaks removed. On failure,
 * SetResponseFalse builds a failed response of the requested DynamicResponse type through
 * reflection and appends an "error.dynamic.argument" entry to the error list. CopyToDataTable and
 * IsNull are small conversions used by the response and JSON code.
 */
namespace ELMETRO.DynamicEntry.Util
{
    using ELMETRO.DynamicEntry.ResponseModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;

    [Guid("e8ebe389-404f-4cb7-b6d7-1039e70e7790")]
    internal class UtilMethods
    {
        /// <summary>
        /// Each entry maps a parameter to an array: element 0 is appended to the parameter name for
        /// messages, and the element at the requested index is the regex.
        /// </summary>
        private static readonly Dictionary<string, string[]> _dicParameter = new Dictionary<string, string[]>();

        internal static bool ArgumentValidation(string parameter, string value, ref string parameterName, int index = 1)
        {
            // When the parameter is unknown, the pattern is empty, and an empty regex matches
            // every string, so the value passes.
            string pattern = _dicParameter.ContainsKey(parameter) ? _dicParameter[parameter][index] : string.Empty;
            parameterName = string.Format("{0}{1}", parameter, _dicParameter.ContainsKey(parameter) ? _dicParameter[parameter][0] : string.Empty);
            return IsMatch(pattern, value);
        }

        internal static bool ArgumentValidation(string parameter, string value, Type type, ref DynamicResponse response, ref List<string> lstErrMsg)
        {
            string parameterName = string.Empty;
            bool isValid = ArgumentValidation(parameter, value, ref parameterName, 1);
            if (!isValid)
            {
                SetResponseFalse(parameterName, type, ref response, ref lstErrMsg);
            }
            return isValid;
        }

        public static DataTable CopyToDataTable(DataRow[] dataRows)
        {
            DataTable table = new DataTable();
            if (dataRows.Length != 0)
            {
                // The clone copies only the schema of the first row's table. An empty array gives
                // a DataTable with no columns.
                table = dataRows[0].Table.Clone();
            }
            for (int i = 0; i < dataRows.Length; i++)
            {
                table.Rows.Add(dataRows[i].ItemArray);
            }
            return table;
        }

        public static bool IsMatch(string pattern, string value)
        {
            bool result = false;
            try
            {
                // Line breaks are removed before matching, so "12\r\n34" is tested as "1234". An
                // invalid pattern or a null value throws, and the catch reports that as no match.
                result = new Regex(pattern).IsMatch(new Regex(@"(\r\n|\r|\n)").Replace(value, string.Empty));
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public static string IsNull(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Null and empty both come back as an empty string, so JSON output holds "" rather
            // than null.
            return string.Empty;
        }

        internal static void SetResponseFalse(string parameterName, Type type, ref DynamicResponse response, ref List<string> lstErrMsg)
        {
            // The instance is created without running any constructor or field initializer, and
            // only Result, ErrorMessage and ErrorCode are then set by property name.
            response = FormatterServices.GetSafeUninitializedObject(type) as DynamicResponse;
            type.GetProperty("Result").SetValue(response, false, null);
            type.GetProperty("ErrorMessage").SetValue(response, parameterName, null);
            type.GetProperty("ErrorCode").SetValue(response, "error.dynamic.argument", null);
            // The log line reads "error.dynamic.argument : " followed by the parameter name, with
            // the suffix from the lookup table attached.
            lstErrMsg.Add(string.Format("{0} : {1}", "error.dynamic.argument", type.GetProperty("ErrorMessage").GetValue(response, null)));
        }
    }
}
