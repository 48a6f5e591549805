// Plays the host program: fills a DynamicRequest from the arguments, sends it to the dynamic server
// and prints the reply. Arguments: function name, YKIHO, then KEY=VALUE pairs (M.KEY goes to Metadata).
using System;
using ELMETRO.DynamicEntry.Model;
using ELMETRO.DynamicEntry.ResponseModel;

class Program
{
    static void Main(string[] args)
    {
        // A missing function name or YKIHO becomes an empty string rather than failing, so the
        // request is still sent and the server's reply shows the error.
        string fnctNm = args.Length > 0 ? args[0] : "";
        string ykiho = args.Length > 1 ? args[1] : "";
        DynamicRequest request = new DynamicRequest();
        request.Metadata["YKIHO"].Value = ykiho;
        for (int i = 2; i < args.Length; i++)
        {
            // The count of 2 splits only at the first '=', so "NOTE=a=b" gives key NOTE and value
            // "a=b". An argument with no '=' gives its whole text as the key and an empty value.
            string[] pair = args[i].Split(new[] { '=' }, 2);
            string value = pair.Length > 1 ? pair[1] : "";
            // "M.DOC_NO=5" has its prefix cut off and sets Metadata key DOC_NO to "5". Every other
            // pair goes to Elements under its full key.
            if (pair[0].StartsWith("M."))
                request.Metadata[pair[0].Substring(2)].Value = value;
            else
                request.Elements[pair[0]].Value = value;
        }
        // AddColumn on an unknown table name creates the table first. The single AddRow below
        // makes row 0, which the two SetRowDataByColName calls then fill.
        request.Tables.AddColumn("DIAG", "DIAG_CD");
        request.Tables.AddColumn("DIAG", "DIAG_NM");
        request.Tables.AddRow("DIAG");
        request.Tables.SetRowDataByColName("DIAG", 0, "DIAG_CD", "J00");
        request.Tables.SetRowDataByColName("DIAG", 0, "DIAG_NM", "Common cold");
        // AddRow already presets the TYPE column, so only the form type and the file name are
        // filled here.
        request.ApndDatas.AddRow();
        request.ApndDatas.SetRowDataWithColName(0, "FORM_TYPE", "TXT");
        request.ApndDatas.SetRowDataWithColName(0, "APND_FILE_NM", "note.txt");

        // The YKIHO is passed here as an argument as well as being set in Metadata above.
        // requestSimpleData at the end relies on the Metadata copy alone.
        DynamicResponse response = request.requestData(ykiho, fnctNm);
        Console.WriteLine("Result: " + response.Result);
        Console.WriteLine("ErrorCode: " + response.ErrorCode);
        Console.WriteLine("ErrorMessage: " + response.ErrorMessage);
        Console.WriteLine(response.ToJson());
        // The guard covers a reply whose ListDatas is null, so the row loop never runs on it.
        if (response.ListDatas != null)
        {
            // Each row prints as its column keys and cells in column order, such as "ListData row
            // 0: DOC_NO=1 FNCT_NM=SAVE".
            for (int row = 0; row < response.ListDatas.GetRowCnt(); row++)
            {
                string line = "ListData row " + row + ":";
                for (int col = 0; col < response.ListDatas.GetColCnt(); col++)
                    line += " " + response.ListDatas.GetColKeyWithIndex(col) + "=" + response.ListDatas.GetRowDataWithColIndex(row, col);
                Console.WriteLine(line);
            }
        }
        Console.WriteLine("DataToDynamicRequest:");
        // The reply's Data is turned back into a request object here, and that object is printed
        // as the JSON a new request would send.
        Console.WriteLine(response.DataToDynamicRequest().ToJson());

        // A second send of the same request object, with the YKIHO taken from its Metadata instead
        // of from an argument.
        Console.WriteLine("requestSimpleData Result: " + request.requestSimpleData(fnctNm).Result);
    }
}
