/*
 * Unit tests of the request model that need no server. The first checks the JSON layout of
 * DynamicRequest. The next ones check how Data, Table, ApndDatas and Tables behave on missing
 * keys, out-of-range indexes, duplicates, Copy and Clear, and how their enumerators walk. The last
 * two go through a Request subclass to check how SetValueData flattens a request into the
 * ValueData and FileData tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ELMETRO.DynamicEntry.Model;
using Newtonsoft.Json.Linq;
using Xunit;

public class RequestTests
{
    /// <summary>
    /// Build gives the tests a way to call SetValueData from outside a Request subclass.
    /// </summary>
    private class ValueDataRequest : Request
    {
        public DataSet Build() { return SetValueData(); }
    }

    [Fact]
    public void ToJson_WritesMetadataElementsTablesAndAttachmentRowsInOrder()
    {
        // The parts are filled in the order tables, elements, metadata, yet the assertions expect
        // metadata, elements, tables. The property order therefore comes from ToJson and not from
        // the order of filling.
        DynamicRequest request = new DynamicRequest();
        request.Tables.AddColumn("DIAG", "DIAG_CD");
        request.Tables.AddRow("DIAG");
        request.Tables.SetRowDataByColName("DIAG", 0, "DIAG_CD", "J00");
        request.Elements["NAME"].Value = "Kim";
        request.Metadata["YKIHO"].Value = "12345678";
        request.ApndDatas.AddRow();
        request.ApndDatas.SetRowDataWithColName(0, "APND_FILE_NM", "a.txt");

        JObject json = JObject.Parse(request.ToJson());

        Assert.Equal(new[] { "metadata", "elements", "tables" }, json.Properties().Select(p => p.Name));
        Assert.Equal("12345678", (string)json["metadata"]["YKIHO"]);
        Assert.Equal("Kim", (string)json["elements"]["NAME"]);
        // Attachment rows are written as an array inside elements under the ApndDatas key
        // APND_DATA_NO, not as a fourth top-level part. Each row carries the TYPE value that
        // AddRow preset.
        Assert.Equal("a.txt", (string)json["elements"]["APND_DATA_NO"][0]["APND_FILE_NM"]);
        Assert.Equal("apnd_data", (string)json["elements"]["APND_DATA_NO"][0]["TYPE"]);
        Assert.Equal("J00", (string)json["tables"]["DIAG"][0]["DIAG_CD"]);
    }

    [Fact]
    public void Data_StringIndexerAddsMissingKeyButGetValueByKeyDoesNot_CopyAndClear()
    {
        // GetValueByKey answers "" for a missing key without adding it, so Count stays 0. The
        // string indexer adds the key with an empty value, so Count becomes 1.
        Data data = new Data();
        Assert.Equal("", data.GetValueByKey("A"));
        Assert.Equal(0, data.Count);
        Assert.Equal("", data["A"].Value);
        Assert.Equal(1, data.Count);
        // A second Add with the same key replaces the value in place. B stays at index 1 with "3",
        // and index 2 does not exist, so GetValueByIndex gives "" for it.
        data.Add("B", "2");
        data.Add("B", "3");
        Assert.Equal("3", data.GetValueByIndex(1));
        Assert.Equal("", data.GetValueByIndex(2));

        Data copy = new Data();
        copy.Copy(data);
        Assert.Equal("B", copy.GetKeyByIndex(1));
        Assert.Equal("3", copy.GetValueByKey("B"));

        // After Clear, the int indexer throws IndexOutOfRangeException, whereas GetValueByIndex
        // answers "" for a bad index.
        copy.Clear();
        Assert.Equal(0, copy.Count);
        Assert.Throws<IndexOutOfRangeException>(() => copy[0]);
    }

    [Fact]
    public void Table_ColumnsAddWidensRows_RowsAddPads_DelRowAtPastEndIsIgnored()
    {
        Table table = new Table("T");
        // Row 0 gets only "1", so B is padded with "". Row 1 gets three values for two columns,
        // and "extra" does not land in C when C is added later, since C reads "" in that row.
        table.Columns.AddColumns("A", "B");
        table.Rows.Add("1");
        table.Rows.Add("x", "y", "extra");
        table.Columns.Add("C");
        // A repeated column key is ignored, so the count below is 3 (A, B, C), not 4.
        table.Columns.Add("A");

        Assert.Equal(3, table.GetColCnt());
        Assert.Equal("", table.GetRowDataWithColName(0, "B"));
        Assert.Equal("", table.GetRowDataWithColName(1, "C"));
        Assert.Equal("y", table.GetRowDataWithColIndex(1, 1));
        // A row index past the last row answers "" instead of throwing.
        Assert.Equal("", table.GetRowDataWithColIndex(5, 0));

        // DelRowAt(2) on a table with rows 0 and 1 does nothing. DelRowAt(0) then moves the "x"
        // row up to index 0.
        table.DelRowAt(2);
        Assert.Equal(2, table.GetRowCnt());
        table.DelRowAt(0);
        Assert.Equal("x", table.GetRowDataWithColName(0, "A"));

        Table copy = new Table("T2");
        copy.Copy(table);
        Assert.Equal("y", copy.GetRowDataWithColName(0, "B"));
    }

    [Fact]
    public void ApndDatas_KeepsFixedColumnsAndKeyAndPresetsType()
    {
        // ApndDatas has 12 fixed columns, and Columns.Add("EXTRA") adds nothing to them.
        ApndDatas apndDatas = new ApndDatas();
        apndDatas.Columns.Add("EXTRA");
        apndDatas.AddRow();

        Assert.Equal(12, apndDatas.GetColCnt());
        Assert.False(apndDatas.ContainsColumnKey("EXTRA"));
        Assert.Equal("apnd_data", apndDatas.GetRowDataWithColName(0, "TYPE"));
        Assert.Equal("", apndDatas.GetRowDataWithColName(0, "FORM_TYPE"));

        ApndDatas copy = new ApndDatas();
        copy.Copy(apndDatas);
        Assert.Equal("apnd_data", copy.GetRowDataWithColName(0, "TYPE"));

        // Clear drops the rows but keeps the key APND_DATA_NO and all 12 columns.
        apndDatas.Clear();
        Assert.Equal(0, apndDatas.GetRowCnt());
        Assert.Equal("APND_DATA_NO", apndDatas.Key);
        Assert.Equal(12, apndDatas.GetColCnt());
    }

    [Fact]
    public void Tables_GettersAnswerEmptyForUnknownTables_AddTableTwiceThrows_CopyAndClear()
    {
        // AddColumn creates table T on first use. AddRow on the unknown table NONE creates
        // nothing, so Count is 1 below, and every lookup by index 1 or by the name NONE answers ""
        // or false.
        Tables tables = new Tables();
        tables.AddColumn("T", "A");
        tables.AddRow("T");
        tables.SetRowDataByColIndex("T", 0, 0, "v");
        tables.AddRow("NONE");

        Assert.Equal("", tables.GetTableKeyByIndex(1));
        Assert.Equal("", tables.GetColDataByTblIndex(1, 0));
        Assert.Equal("", tables.GetColDataByTblName("NONE", 0));
        Assert.Equal("", tables.GetRowDataByTblIndexColIndex(1, 0, 0));
        Assert.Equal("", tables.GetRowDataByTblIndexColName(1, 0, "A"));
        Assert.Equal("", tables.GetRowDataByTblNameColIndex("NONE", 0, 0));
        Assert.Equal("", tables.GetRowDataByTblNameColName("NONE", 0, "A"));
        Assert.False(tables.ContainsColumnKeyByTblIndex(1, "A"));
        Assert.False(tables.ContainsColumnKeyByTblName("NONE", "A"));
        Assert.Equal(1, tables.Count);
        Assert.Equal("v", tables.GetRowDataByTblNameColName("T", 0, "A"));
        // AddTable with a key that already exists throws ArgumentException rather than replacing
        // the table.
        Assert.Throws<ArgumentException>(() => tables.AddTable("T", new Table("T")));

        Tables copy = new Tables();
        copy.Copy(tables);
        Assert.Equal("v", copy.GetRowDataByTblIndexColIndex(0, 0, 0));

        tables.Clear();
        Assert.Equal(0, tables.Count);
        Assert.Equal("", tables.GetTableKeyByIndex(0));
        Assert.Equal("v", copy.GetRowDataByTblNameColName("T", 0, "A"));
    }

    /// <summary>
    /// The collections are passed in as IEnumerator themselves, so the walk position is held by the
    /// collection object. Reset puts that position back, so the lookups and Adds after the walks
    /// start from a clean state.
    /// </summary>
    private static object[] Walk(IEnumerator enumerator)
    {
        List<object> items = new List<object>();
        while (enumerator.MoveNext())
            items.Add(enumerator.Current);
        enumerator.Reset();
        return items.ToArray();
    }

    [Fact]
    public void Enumerators_MoveNextWalksEveryItem_AndLeavesLookupsByPositionAndAddsWorking()
    {
        Table table = new Table("T");
        table.Columns.AddColumns("A", "B");
        table.Rows.Add("a0", "b0");
        table.Rows.Add("a1", "b1");
        Data data = new Data();
        data.Add("K", "v");
        Tables tables = new Tables();
        tables.AddTable("T", table);
        tables.Add("U");

        // Data yields its entries, Columns their columns, Rows their rows, a row its cells in
        // column order, and Tables its Table objects. That last list includes the empty table U
        // created by Add.
        Assert.Equal(new object[] { data["K"] }, Walk(data));
        Assert.Equal(new object[] { table.Columns[0], table.Columns[1] }, Walk(table.Columns));
        Assert.Equal(new object[] { table.Rows[0], table.Rows[1] }, Walk(table.Rows));
        Assert.Equal(new object[] { table.Rows[1]["A"], table.Rows[1]["B"] }, Walk(table.Rows[1]));
        Assert.Equal(new object[] { table, tables["U"] }, Walk(tables));

        // Adding column C after the walks must still pad the existing row 1 with "".
        table.Columns.Add("C");
        Assert.Equal("", table.GetRowDataWithColName(1, "C"));
        Assert.Equal("v", data.GetValueByIndex(0));
        Assert.Equal("U", tables[1].Key);
    }

    [Fact]
    public void SetValueData_LeavesOutDocNoAndNumbersTableCells()
    {
        // The request has one metadata value besides DOC_NO, one element, and a table with two
        // rows. SetValueData leaves DOC_NO out, so it gives 4 rows: YKIHO, NAME, then one row for
        // each table cell.
        ValueDataRequest request = new ValueDataRequest();
        request.Metadata["DOC_NO"].Value = "9";
        request.Metadata["YKIHO"].Value = "1";
        request.Elements["NAME"].Value = "Kim";
        request.Tables.AddColumn("T", "A");
        request.Tables.AddRow("T");
        request.Tables.AddRow("T");
        request.Tables.SetRowDataByColName("T", 1, "A", "second");

        DataTable valueData = request.Build().Tables["ValueData"];

        // Metadata and element rows carry "-1" in the fourth and fifth fields. The cell of table
        // row 1 carries "1" and "2" there. All three rows end in "N".
        Assert.Equal(4, valueData.Rows.Count);
        Assert.Equal(new object[] { "METADATA", "YKIHO", "1", "-1", "-1", "N" }, valueData.Rows[0].ItemArray);
        Assert.Equal(new object[] { "ELEMENTS", "NAME", "Kim", "-1", "-1", "N" }, valueData.Rows[1].ItemArray);
        Assert.Equal(new object[] { "T", "A", "second", "1", "2", "N" }, valueData.Rows[3].ItemArray);
    }

    [Fact]
    public void SetValueData_RefreshesNameAndSizeOfChangedAttachmentsOnly()
    {
        // The temporary file holds 5 bytes, and its size is expected back as "5" for the first
        // row.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "12345");
        try
        {
            ValueDataRequest request = new ValueDataRequest();
            // The 12 values follow the fixed ApndDatas columns, with "old" and "1" at the fifth
            // and sixth places and the row status "C" last.
            request.ApndDatas.Rows.Add("apnd_data", "TXT", "", "", "old", "1", path, "", "", "", "", "C");
            request.ApndDatas.Rows.Add("apnd_data", "TXT", "", "", "old", "1", path + ".missing", "", "", "", "", "C");
            request.ApndDatas.Rows.Add("apnd_data", "TXT", "", "", "kept", "7", path + ".missing", "", "", "", "", "N");

            DataTable fileData = request.Build().Tables["FileData"];

            // The status-C row with an existing path gets its file name and size "5" read from the
            // file.
            Assert.Equal(new object[] { "TXT", Path.GetFileName(path), "5", path, "", "", "C" }, fileData.Rows[0].ItemArray);
            // The status-C row whose path does not exist gets an empty name and size "0".
            Assert.Equal(new object[] { "", "0" }, fileData.Rows[1].ItemArray.Skip(1).Take(2));
            // The status-N row keeps "kept" and "7" as given, even though its path does not exist.
            Assert.Equal(new object[] { "kept", "7" }, fileData.Rows[2].ItemArray.Skip(1).Take(2));
        }
        finally
        {
            // The file is deleted in finally, so a failed assertion does not leave it behind.
            File.Delete(path);
        }
    }
}
