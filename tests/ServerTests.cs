using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using ELMETRO.DynamicEntry.Model;
using ELMETRO.DynamicEntry.ResponseModel;
using ELMETRO.DynamicEntry.Service.Library;
using Newtonsoft.Json.Linq;
using Xunit;

// Opens the dynamic server's stand-in on a free local port and lays the settings file, under the
// name the library reads, in the current folder before the first library call.
public class ServerFixture : IDisposable
{
    /// <summary>
    /// The port is picked once, when the fixture is built, and the same Url is used both for the
    /// host and for the settings file.
    /// </summary>
    public readonly string Url = "http://localhost:" + FreePort() + "/dymgr";
    private readonly ServiceHost host;

    public ServerFixture()
    {
        // File.WriteAllText does not create folders, so C:\Temp\ELMETRO must already exist before
        // the tests run.
        host = DynamicServer.Open(Url);
        File.WriteAllText("C:\\Temp\\ELMETRO\\ElmetroIea.config",
            "<configuration><appSettings><add key=\"DynamicServer.Url\" value=\"" + Url + "\" /></appSettings></configuration>");
    }

    public static int FreePort()
    {
        // Port 0 asks the system for any free loopback port. The port is read back and the
        // listener stopped so that it is free again for the caller.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // The host is closed once, after the last test of the collection.
        host.Close();
    }
}

/// <summary>
/// xUnit builds one ServerFixture for all classes in the "server" collection and does not run tests
/// of one collection in parallel.
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }

[Collection("server")]
public class ServerTests
{
    private readonly ServerFixture server;

    /// <summary>
    /// xUnit passes in the shared fixture. The constructor has no work of its own, since the
    /// fixture has already opened the host.
    /// </summary>
    public ServerTests(ServerFixture server)
    {
        this.server = server;
    }

    private static DynamicRequest NewRequest(string ykiho, string form)
    {
        DynamicRequest request = new DynamicRequest();
        request.Metadata["EXTRA"].Value = "x";
        request.Metadata["SUPL_DATA_FOM_CD"].Value = form;
        request.Metadata["RCV_NO"].Value = "7";
        request.Metadata["FOM_VER"].Value = "1.0";
        request.Metadata["YKIHO"].Value = ykiho;
        request.Elements["NAME"].Value = "Kim";
        request.Tables.AddColumn("DIAG", "DIAG_CD");
        request.Tables.AddRow("DIAG");
        request.Tables.SetRowDataByColName("DIAG", 0, "DIAG_CD", "J00");
        request.ApndDatas.AddRow();
        request.ApndDatas.SetRowDataWithColName(0, "APND_FILE_NM", "a.txt");
        request.ApndDatas.SetRowDataWithColName(0, "ROW_STAT", "C");
        return request;
    }

    [Fact]
    public void RequestData_SendsTheDocumentAndReadsItBackWithDocNoAndList()
    {
        DynamicRequest request = NewRequest("10000001", "SAMPLE01");

        DynamicResponse response = request.requestData("10000001", "SAVE");

        Assert.True(response.Result);
        JObject data = JObject.Parse(response.Data.ToString());
        Assert.Equal("7", (string)data["metadata"]["RCV_NO"]);
        Assert.Equal("SAVE", (string)data["elements"]["FNCT_NM"]);
        Assert.Equal("J00", (string)data["tables"]["DIAG"][0]["DIAG_CD"]);
        string docNo = (string)data["metadata"]["DOC_NO"];
        Assert.False(string.IsNullOrEmpty(docNo));
        // These three Subdata values are expected on the request object after the call, though
        // none was set on it.
        Assert.Equal("ELMETRO.DynamicEntry.dll", request.Subdata.GetValueByKey("LIB_FILE_NM"));
        Assert.False(string.IsNullOrEmpty(request.Subdata.GetValueByKey("LIB_FILE_VER")));
        Assert.Equal("2026.12.1", request.Subdata.GetValueByKey("MNT_FMT_VER"));
        // YKIHO 10000001 is used by no other test, so row 0 of the list is the document just
        // saved.
        Assert.Equal(docNo, response.ListDatas.GetRowDataWithColName(0, "DOC_NO"));
        Assert.Equal("SAMPLE01", response.GetDataResultByColName(0, "SUPL_DATA_FOM_CD"));
    }

    [Fact]
    public void RequestSimpleData_TakesYkihoFromMetadata()
    {
        DynamicResponse response = NewRequest("10000002", "SAMPLE01").requestSimpleData("LOAD");

        Assert.True(response.Result);
        Assert.Equal("10000002", (string)JObject.Parse(response.Data.ToString())["metadata"]["YKIHO"]);
        Assert.Equal("LOAD", response.GetDataResultByColName(0, "FNCT_NM"));
    }

    [Fact]
    public void EmptyFunctionName_AnswersArgumentErrorWithItsMessageText()
    {
        DynamicResponse response = new DynamicRequest().requestData("10000003", "");

        Assert.False(response.Result);
        Assert.Equal("error.dynamic.argument", response.ErrorCode);
        // The full sentence, rather than the bare "FNCT_NM", is expected from the library's side.
        Assert.Equal("The argument FNCT_NM is missing or invalid.", response.ErrorMessage);
    }

    [Fact]
    public void ClosedPort_AnswersEndpointErrorWithoutThrowing()
    {
        // Nothing listens on a freshly freed port, so every call below fails to connect.
        DynamicServiceLibrary service = new DynamicServiceLibrary();
        service.Url = "http://localhost:" + ServerFixture.FreePort() + "/dymgr";
        DataSet dsData = new DataSet();
        string strErrMsg = "";

        // Each call is expected to return an error response rather than throw.
        DynamicResponse response = service.requestData("1", "SAVE", "{}");
        DynamicResponse simple = service.requestSimpleData("SAVE", "{}");

        Assert.False(response.Result);
        Assert.Equal("error.agent.endpoint", response.ErrorCode);
        Assert.StartsWith("The dynamic server can't be reached: ", response.ErrorMessage);
        Assert.Equal("error.agent.endpoint", simple.ErrorCode);
        // GetStdVldData is expected to report the failure by returning false and filling
        // strErrMsg.
        Assert.False(service.GetStdVldData(ref dsData, ref strErrMsg));
        Assert.NotEqual("", strErrMsg);
    }

    [Fact]
    public void DataToDynamicRequest_RebuildsTheRequestFromTheReply()
    {
        // Both documents use YKIHO 10000004, differ only in their form code, and receive separate
        // DOC_NO values.
        DynamicRequest request = NewRequest("10000004", "SAMPLE01");
        request.Tables.AddColumn("EMPTY", "CD");
        DynamicRequest keyed = request.requestData("10000004", "SAVE").DataToDynamicRequest();
        DynamicRequest other = NewRequest("10000004", "OTHER").requestData("10000004", "SAVE").DataToDynamicRequest();

        // With form SAMPLE01, the rebuilt metadata drops EXTRA and follows a different order from
        // the one sent.
        Assert.Equal(new[] { "YKIHO", "FOM_VER", "RCV_NO", "SUPL_DATA_FOM_CD", "DOC_NO" },
            JObject.Parse(keyed.ToJson())["metadata"].Select(p => ((JProperty)p).Name));
        Assert.Equal(new[] { "EXTRA", "SUPL_DATA_FOM_CD", "RCV_NO", "FOM_VER", "YKIHO", "DOC_NO" },
            JObject.Parse(other.ToJson())["metadata"].Select(p => ((JProperty)p).Name));
        Assert.Equal("Kim", keyed.Elements.GetValueByKey("NAME"));
        // The attachment rows come back in ApndDatas and not as an APND_DATA_NO element. The table
        // EMPTY, which has a column but no rows, is kept.
        Assert.False(keyed.Elements.ContainsKey("APND_DATA_NO"));
        Assert.Equal("J00", keyed.Tables.GetRowDataByTblNameColName("DIAG", 0, "DIAG_CD"));
        Assert.True(keyed.Tables.ContainsKey("EMPTY"));
        Assert.Equal("a.txt", keyed.ApndDatas.GetRowDataWithColName(0, "APND_FILE_NM"));
        // The ROW_STAT sent as "C" is expected back as "N".
        Assert.Equal("N", keyed.ApndDatas.GetRowDataWithColName(0, "ROW_STAT"));
    }

    [Fact]
    public void SaveErrorLog_ReachesTheServer()
    {
        // The Guid makes the line unique, so the check below finds the line from this run and not
        // one from an earlier run in the appended file.
        string line = "error.test : " + Guid.NewGuid();

        new DynamicServiceLibrary().SaveErrorLog(new List<string> { line });

        Assert.Contains(line, File.ReadAllLines("ErrorLog.txt"));
    }

    [Fact]
    public void Url_ComesFromTheSettingsFile()
    {
        // A new library object takes its Url from the settings file that the fixture wrote.
        Assert.Equal(server.Url, new DynamicServiceLibrary().Url);
    }
}
