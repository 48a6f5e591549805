/*
 * Tests that read JSON replies with Json.NET into the response types and query them through their
 * getters. These are the Data object and ListData rows of DynamicResponse, the row list of
 * ListResponse, the keys of DataResponse, the metadata, elements and tables under DATA of
 * DatasResponse, and the JSON written by DynamicListResponse. Each type is also fed empty strings
 * or empty arrays, and out-of-range lookups are checked to answer "" or 0.
 */
using ELMETRO.DynamicEntry.ResponseModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Replies are read as DynamicServiceLibrary reads them; ErrorCode is left out, since its setter
// loads StdVldData from the server (see ServerTests).
public class ResponseTests
{
    /// <summary>
    /// Two rows in which DOC_NO comes first and FNCT_NM second, so column index 0 is DOC_NO and
    /// index 1 is FNCT_NM in the tests below.
    /// </summary>
    private const string ListJson = "[{\"DOC_NO\":\"1\",\"FNCT_NM\":\"SAVE\"},{\"DOC_NO\":\"2\",\"FNCT_NM\":\"LOAD\"}]";

    [Fact]
    public void DynamicResponse_ReadsDataAndListData()
    {
        DynamicResponse response = JsonConvert.DeserializeObject<DynamicResponse>(
            "{\"Result\":true,\"Data\":{\"DOC_NO\":\"5\",\"NAME\":\"Kim\"},\"ListData\":" + ListJson + "}");

        Assert.True(response.Result);
        Assert.Equal("Kim", response.GetDataResult("NAME"));
        Assert.Equal("", response.GetDataResult("NONE"));
        Assert.Equal("5", response.Datas.GetValueByKey("DOC_NO"));
        Assert.Equal("LOAD", response.ListDatas.GetRowDataWithColName(1, "FNCT_NM"));
        // Row 1, column 0 of the ListData rows is DOC_NO "2". Row 2 does not exist and answers "".
        Assert.Equal("2", response.GetDataResultByColIndex(1, 0));
        Assert.Equal("SAVE", response.GetDataResultByColName(0, "FNCT_NM"));
        Assert.Equal("", response.GetDataResultByColIndex(2, 0));
        Assert.Equal("", response.GetDataResultByColName(0, "NONE"));
        Assert.Equal(2, response.GetDataColCnt());
        Assert.Equal(2, response.GetDataRowCnt());
        Assert.Equal("Kim", (string)JObject.Parse(response.ToJson())["Data"]["NAME"]);
    }

    [Fact]
    public void DynamicResponse_EmptyDataAndListDataGiveEmptyResults()
    {
        // Data is given as an empty string and ListData as the string "[]" rather than an array.
        // Both must still read as empty collections.
        DynamicResponse response = JsonConvert.DeserializeObject<DynamicResponse>("{\"Result\":false,\"Data\":\"\",\"ListData\":\"[]\"}");

        Assert.Equal(0, response.Datas.Count);
        Assert.Equal("", response.GetDataResult("NAME"));
        Assert.Equal(0, response.ListDatas.GetRowCnt());
        Assert.Equal("", response.GetDataResultByColIndex(0, 0));
        Assert.Equal(0, response.GetDataColCnt());
        Assert.Equal(0, response.GetDataRowCnt());
        // Rebuilding a request from an empty reply gives no metadata at all.
        Assert.Equal(0, response.DataToDynamicRequest().Metadata.Count);

        // A reply that has only an empty ListData, with no Result or Data at all, must still
        // answer 0 rows and empty lookups.
        DynamicResponse blank = JsonConvert.DeserializeObject<DynamicResponse>("{\"ListData\":\"\"}");
        Assert.Equal(0, blank.GetDataRowCnt());
        Assert.Equal("", blank.GetDataResultByColName(0, "DOC_NO"));
    }

    [Fact]
    public void ListResponse_ReadsRowsAndAnswersEmptyOutOfRangeAndForEmptyList()
    {
        // For ListResponse the rows sit under Data itself, not under ListData.
        ListResponse response = JsonConvert.DeserializeObject<ListResponse>("{\"Result\":true,\"Data\":" + ListJson + "}");

        Assert.Equal("SAVE", response.Datas.GetRowDataWithColIndex(0, 1));
        Assert.Equal("2", response.GetDataResultByColName(1, "DOC_NO"));
        Assert.Equal("LOAD", response.GetDataResultByColIndex(1, 1));
        // Column index 9 lies past the two columns and answers "".
        Assert.Equal("", response.GetDataResultByColIndex(0, 9));
        Assert.Equal(2, response.GetDataColCnt());
        Assert.Equal(2, response.GetDataRowCnt());

        ListResponse empty = JsonConvert.DeserializeObject<ListResponse>("{\"Data\":[]}");
        Assert.Equal(0, empty.Datas.GetRowCnt());
        Assert.Equal(0, empty.GetDataRowCnt());
        Assert.Equal("", empty.GetDataResultByColName(0, "DOC_NO"));
    }

    [Fact]
    public void DataResponse_ReadsKeys()
    {
        // The key lookup goes through both GetDataResult and Datas. A Data value given as "" must
        // give an empty key set.
        DataResponse response = JsonConvert.DeserializeObject<DataResponse>("{\"Data\":{\"A\":\"1\"}}");

        Assert.Equal("1", response.GetDataResult("A"));
        Assert.Equal("1", response.Datas.GetValueByKey("A"));
        Assert.Equal(0, JsonConvert.DeserializeObject<DataResponse>("{\"Data\":\"\"}").Datas.Count);
    }

    [Fact]
    public void DatasResponse_ReadsMetadataElementsAndTables()
    {
        // DatasResponse reads its parts under the upper-case key DATA. Table T is an array of
        // rows, and table S is a single object.
        DatasResponse response = JsonConvert.DeserializeObject<DatasResponse>(
            "{\"DATA\":{\"metadata\":{\"YKIHO\":\"1\"},\"elements\":{\"NAME\":\"Kim\"}," +
            "\"tables\":{\"T\":[{\"A\":\"a0\",\"B\":\"b0\"},{\"A\":\"a1\",\"B\":\"b1\"}],\"S\":{\"C\":\"c0\"}}}}");

        Assert.Equal("1", response.GetMetadataResult("YKIHO"));
        Assert.Equal("Kim", response.GetElementsResult("NAME"));
        Assert.Equal("b1", response.GetTableResultByColName("T", 1, "B"));
        Assert.Equal("a1", response.GetTableResultByColIndex("T", 1, 0));
        Assert.Equal("", response.GetTableResultByColName("T", 2, "B"));
        // The single object of table S is read as its row 0.
        Assert.Equal("c0", response.GetTableResultByColName("S", 0, "C"));
        Assert.Equal(2, response.GetTableColCnt("T"));
        Assert.Equal(2, response.GetTableRowCnt("T"));
        // An unknown table counts 0 rows rather than throwing.
        Assert.Equal(0, response.GetTableRowCnt("NONE"));

        DatasResponse empty = JsonConvert.DeserializeObject<DatasResponse>("{\"DATA\":\"\"}");
        Assert.Equal("", empty.GetMetadataResult("YKIHO"));
        Assert.Equal(0, empty.GetTableColCnt("T"));
    }

    [Fact]
    public void DynamicListResponse_ToJsonWritesDataButNotDatas()
    {
        // The same row list as in ListResponse is read into DynamicListResponse.
        DynamicListResponse response = JsonConvert.DeserializeObject<DynamicListResponse>("{\"Result\":true,\"Data\":" + ListJson + "}");

        JObject json = JObject.Parse(response.ToJson());

        Assert.True((bool)json["Result"]);
        Assert.Equal("LOAD", (string)json["Data"][1]["FNCT_NM"]);
        // ToJson writes the Data rows back out but no Datas property.
        Assert.Null(json["Datas"]);
    }
}
