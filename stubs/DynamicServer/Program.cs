// Stand-in for the dynamic server, which can't be had here: a small WCF host of IDynamicService that
// keeps the documents it is sent in memory, hands out the standard validation data of StdVldData.xml
// beside it, and appends error logs to ErrorLog.txt. It is not the real server.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
public class DynamicServer : IDynamicService
{
    private readonly Dictionary<string, List<JObject>> documents = new Dictionary<string, List<JObject>>();
    private int lastDocNo;

    public static void Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : "http://localhost:3333/dymgr";
        Open(url);
        Console.WriteLine("Dynamic server stand-in listening at " + url);
        Thread.Sleep(Timeout.Infinite);
    }

    public static ServiceHost Open(string url)
    {
        WSHttpBinding binding = new WSHttpBinding(SecurityMode.None);
        binding.MaxBufferPoolSize = int.MaxValue;
        binding.MaxReceivedMessageSize = int.MaxValue;
        binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
        ServiceHost host = new ServiceHost(new DynamicServer(), new Uri(url));
        host.AddServiceEndpoint(typeof(IDynamicService), binding, "");
        host.Open();
        return host;
    }

    public string requestData(string ykiho, string json)
    {
        JObject request = JObject.Parse(json);
        JObject metadata = request["metadata"] as JObject ?? new JObject();
        JObject elements = request["elements"] as JObject ?? new JObject();
        string fnctNm = (string)elements["FNCT_NM"];
        if (string.IsNullOrEmpty(fnctNm))
        {
            return new JObject { { "Result", false }, { "ErrorMessage", "FNCT_NM" }, { "ErrorCode", "error.dynamic.argument" } }.ToString();
        }

        List<JObject> kept;
        ykiho = ykiho ?? "";
        if (!documents.TryGetValue(ykiho, out kept))
        {
            kept = new List<JObject>();
            documents[ykiho] = kept;
        }
        string docNo = (string)metadata["DOC_NO"];
        if (string.IsNullOrEmpty(docNo))
        {
            docNo = (++lastDocNo).ToString();
            metadata["DOC_NO"] = docNo;
        }
        else
        {
            kept.RemoveAll(doc => (string)doc["metadata"]["DOC_NO"] == docNo);
        }
        JObject document = new JObject { { "metadata", metadata }, { "elements", elements } };
        if (request["tables"] != null)
        {
            document.Add("tables", request["tables"]);
        }
        kept.Add(document);

        JArray list = new JArray(kept.Select(doc => new JObject
        {
            { "DOC_NO", doc["metadata"]["DOC_NO"] },
            { "FNCT_NM", doc["elements"]["FNCT_NM"] },
            { "SUPL_DATA_FOM_CD", doc["metadata"]["SUPL_DATA_FOM_CD"] ?? "" }
        }));
        return new JObject { { "Result", true }, { "Data", document }, { "ListData", list } }.ToString();
    }

    public string requestSimpleData(string json)
    {
        JToken ykiho = JObject.Parse(json).SelectToken("metadata.YKIHO");
        return requestData(ykiho == null ? "" : ykiho.ToString(), json);
    }

    public bool GetStdVldData(ref DataSet dsData, ref string strErrMsg)
    {
        try
        {
            DataSet data = new DataSet();
            data.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StdVldData.xml"), XmlReadMode.ReadSchema);
            dsData = data;
            return true;
        }
        catch (Exception exception)
        {
            strErrMsg = exception.Message;
            return false;
        }
    }

    public void SaveErrorLog(List<string> lstErrMsg)
    {
        foreach (string line in lstErrMsg)
        {
            File.AppendAllText("ErrorLog.txt", line + Environment.NewLine);
            Console.WriteLine(line);
        }
    }
}
