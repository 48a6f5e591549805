/*
 * Holds the sections of an entry request and turns them into a DataSet or, through DynamicRequest,
 * a JSON text sent to DynamicServiceLibrary. Request owns five collections (Metadata, Elements,
 * Tables, ApndDatas and Subdata) that callers fill before a send and empty with Clear.
 * SetValueData flattens each value into one ValueData row and each attachment into one FileData
 * row. For attachment rows marked "C" it first reads the file name and size again from disk.
 * DynamicRequest writes the function name into Elements, adds library file name and versions to
 * Subdata in requestData, then serializes metadata, elements, tables and subdata in that order
 * before calling the service.
 */
using ELMETRO.DynamicEntry.DataClass;
using ELMETRO.DynamicEntry.ResponseModel;
using ELMETRO.DynamicEntry.Service.Library;
using ELMETRO.DynamicEntry.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ELMETRO.DynamicEntry.Model
{
    /// <summary>
    /// Base class for DynamicRequest, which adds the JSON send methods on top of these sections and
    /// the DataSet conversion.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("E07A9589-386D-457E-ACA3-87EB2A0221E5")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Request
    {
        protected string Ykiho
        {
            get
            {
                string result = string.Empty;
                // Checks ContainsKey first because the Data string indexer adds a missing key as
                // an empty entry, so reading it directly would insert YKIHO into Metadata.
                if (Metadata.ContainsKey("YKIHO"))
                    result = Metadata["YKIHO"].Value;

                return result;
            }
        }

        public Data Metadata { get; set; } = new Data();
        public Data Elements { get; set; } = new Data();
        public Tables Tables { get; set; } = new Tables();
        public ApndDatas ApndDatas { get; set; } = new ApndDatas();
        public Data Subdata { get; set; } = new Data();

        /// <summary>
        /// Virtual so derived requests can clear more state. Data.Clear also blanks each
        /// collection's own Key and Value, while ApndDatas.Clear keeps its fixed columns and drops
        /// only rows.
        /// </summary>
        public virtual void Clear()
        {
            Metadata.Clear();
            Elements.Clear();
            Tables.Clear();
            ApndDatas.Clear();
            Subdata.Clear();
        }
        
        /// <summary>
        /// Returns a DataSet with ValueData (section, item key, value, row index, row count and end
        /// flag per value) and FileData (one row per attachment). Values outside tables get "-1"
        /// for both row index and row count, and every value row gets "N" as END_GB.
        /// </summary>
        protected DataSet SetValueData()
        {
            DataSet reqData = new DataSet();
            DataTable valueData = new DataTable("ValueData");
            valueData.Columns.Add("TBL_FOM_CZITM_CD");
            valueData.Columns.Add("FOM_CZITM_CD");
            valueData.Columns.Add("VALUE");
            valueData.Columns.Add("ROWINDEX");
            valueData.Columns.Add("ROWCNT");
            valueData.Columns.Add("END_GB");

            DataTable fileData = new DataTable("FileData");
            fileData.Columns.Add("FORM_TYPE");
            fileData.Columns.Add("APND_FILE_NM");
            fileData.Columns.Add("APND_FILE_SZ");
            fileData.Columns.Add("LOCAL_FILE_PTH");
            fileData.Columns.Add("APND_DATA_NO");
            fileData.Columns.Add("FILE_NO");
            fileData.Columns.Add("ROW_STAT");

            foreach (Data metadata in Metadata)
            {
                // DOC_NO is the only metadata key left out of ValueData.
                if (!metadata.Key.Equals("DOC_NO"))
                    valueData.Rows.Add("METADATA", metadata.Key, metadata.Value, "-1", "-1", "N");
            }

            foreach (Data element in Elements)
            {
                valueData.Rows.Add("ELEMENTS", element.Key, element.Value, "-1", "-1", "N");
            }

            // Each table cell becomes its own row. Example: a table keyed T with 2 rows and 3
            // columns yields 6 rows, with ROWINDEX "0" or "1" and ROWCNT 2 on each.
            foreach (Table table in Tables)
            {
                for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                {
                    for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                    {
                        valueData.Rows.Add(table.Key, table.Rows[rowIndex][columnIndex].Key, table.Rows[rowIndex][columnIndex].Value, rowIndex.ToString(), table.Rows.Count, "N");
                    }
                }
            }

            if (ApndDatas.Rows.Count > 0)
            {
                for (int rowIndex = 0; rowIndex < ApndDatas.Rows.Count; rowIndex++)
                {
                    // Only rows marked "C" have name and size read again from LOCAL_FILE_PTH;
                    // other rows go into FileData with the values they already hold.
                    if (ApndDatas.Rows[rowIndex]["ROW_STAT"].Value.Equals("C"))
                    {
                        // A missing file and any exception from FileInfo both leave an empty name
                        // and size "0", so FileData still gets a row for each attachment. These
                        // writes change ApndDatas itself, not only the DataSet.
                        try
                        {
                            FileInfo file = new FileInfo(ApndDatas.Rows[rowIndex]["LOCAL_FILE_PTH"].Value);
                            if (file.Exists)
                            {
                                ApndDatas.Rows[rowIndex]["APND_FILE_NM"].Value = file.Name;
                                ApndDatas.Rows[rowIndex]["APND_FILE_SZ"].Value = file.Length.ToString();
                            }
                            else
                            {
                                ApndDatas.Rows[rowIndex]["APND_FILE_NM"].Value = string.Empty;
                                ApndDatas.Rows[rowIndex]["APND_FILE_SZ"].Value = "0";
                            }
                        }
                        catch (Exception)
                        {
                            ApndDatas.Rows[rowIndex]["APND_FILE_NM"].Value = string.Empty;
                            ApndDatas.Rows[rowIndex]["APND_FILE_SZ"].Value = "0";
                        }
                    }

                    fileData.Rows.Add(ApndDatas.Rows[rowIndex]["FORM_TYPE"].Value,
                                      ApndDatas.Rows[rowIndex]["APND_FILE_NM"].Value,
                                      ApndDatas.Rows[rowIndex]["APND_FILE_SZ"].Value,
                                      ApndDatas.Rows[rowIndex]["LOCAL_FILE_PTH"].Value,
                                      ApndDatas.Rows[rowIndex]["APND_DATA_NO"].Value,
                                      ApndDatas.Rows[rowIndex]["FILE_NO"].Value,
                                      ApndDatas.Rows[rowIndex]["ROW_STAT"].Value);
                }
            }

            reqData.Tables.Add(valueData);
            reqData.Tables.Add(fileData);
            return reqData;
        }
    }

    [ComVisible(true)]
    [GuidAttribute("CE36848F-CEE5-441B-84D9-3B73F9AE8CDD")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DynamicRequest : Request
    {
        private enum EssentialType
        {
            Essential = 0,
            NonEssential,
            Needless
        }
        public DynamicRequest()
        { }

        /// <summary>
        /// Sends the whole request through DynamicServiceLibrary.requestData and returns its
        /// response. Setting FNCT_NM goes through the Data indexer, which creates the entry when it
        /// is absent.
        /// </summary>
        public DynamicResponse requestData(string ykiho, string fnctNm)
        {
            DynamicServiceLibrary service = new DynamicServiceLibrary();
            JObject dynamicRequestParameters = new JObject();
            string jsonString = string.Empty;
            Elements["FNCT_NM"].Value = fnctNm;	//기능명 셋팅


            string location = Assembly.GetExecutingAssembly().Location;
            // Keeps the text after the last directory separator as the file name, so a location
            // ending in a separator and "Lib.dll" gives "Lib.dll".
            int startIndex = location.LastIndexOf(Path.DirectorySeparatorChar);
            string fileName = location.Substring(startIndex + Path.DirectorySeparatorChar.ToString().Length);
            string fileVersion = FileVersionInfo.GetVersionInfo(location).FileVersion.ToString();
            string mntFmtVersion = "";
            try
            {
                // Reads the format version from the shared common-code table, using only the first
                // matching row. No match, or any exception from the lookup, leaves it empty.
                DataRow[] rows = StdVldData.TblCommData.Select("COMM_TY_CD = 'FILE_VERSION' and COMM_CD = 'STD_VLD_ELMETRO'");

                if (rows.Length > 0)
                {
                    mntFmtVersion = rows[0]["COMM_CD_NM"].ToString();
                }
            }
            catch
            {
                mntFmtVersion = "";
            }
            //Subdata 세팅( Dynamic Client 라이브러리파일명, 버전 , 표준화포맷버전 세팅  
            Subdata.Add("LIB_FILE_NM", fileName);
            Subdata.Add("LIB_FILE_VER", fileVersion);
            Subdata.Add("MNT_FMT_VER", mntFmtVersion);

            // Each JsonUtil call writes one section of this request into the same JObject, which
            // is then turned into the string the service receives.
            JsonUtil.SetMetadataToJson(this, dynamicRequestParameters);
            JsonUtil.SetElementsToJson(this, dynamicRequestParameters);
            JsonUtil.SetTablesToJson(this, dynamicRequestParameters);
            JsonUtil.SetSubdataToJson(this, dynamicRequestParameters);
            jsonString = dynamicRequestParameters.ToString();
            
            return service.requestData(ykiho, fnctNm, jsonString);
        }

        /// <summary>
        /// Serializes the same way as requestData but does not fill Subdata, so Subdata carries
        /// whatever earlier calls or the caller left in it. No ykiho is passed to the service.
        /// </summary>
        public DynamicResponse requestSimpleData(string fnctNm)
        {
            DynamicServiceLibrary service = new DynamicServiceLibrary();
            JObject dynamicRequestParameters = new JObject();
            string jsonString = string.Empty;
            Elements["FNCT_NM"].Value = fnctNm;    //기능명 셋팅

            JsonUtil.SetMetadataToJson(this, dynamicRequestParameters);
            JsonUtil.SetElementsToJson(this, dynamicRequestParameters);
            JsonUtil.SetTablesToJson(this, dynamicRequestParameters);
            JsonUtil.SetSubdataToJson(this, dynamicRequestParameters);
            jsonString = dynamicRequestParameters.ToString();

            return service.requestSimpleData(fnctNm, jsonString);
        }

        /// <summary>
        /// Builds JSON from metadata, elements and tables only, without Subdata and without sending
        /// anything.
        /// </summary>
        public string ToJson()
        {
            JObject param = new JObject();
            JsonUtil.SetMetadataToJson(this, param);
            JsonUtil.SetElementsToJson(this, param);
            JsonUtil.SetTablesToJson(this, param);
            return param.ToString();
        }
    }
}
