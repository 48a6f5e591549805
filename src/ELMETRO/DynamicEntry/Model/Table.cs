/*
 * Supplies the COM-visible collections a request is built from. Data is an ordered, nestable
 * key/value map, and Table joins a Columns list with a Rows list whose Row objects hold one cell
 * per column. Table's constructor links the pair: Columns reaches its Table to pad existing rows
 * when a column is added, and Rows reads the column list to size each new row. Each collection
 * keeps a key list for order beside a dictionary for lookup, plus a cursor for MoveNext/Current
 * iteration separate from foreach. ApndDatas is a Table with fixed attachment columns and key
 * "APND_DATA_NO", which blocks further columns and seeds new rows with "apnd_data" in TYPE.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ELMETRO.DynamicEntry.Model
{
    /// <summary>
    /// Holds only a column name; the cell values for that column live in each Row.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("A1F720C7-6D0D-46EC-9FD2-E34E583FA4B1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Column
    {
        private string _key = string.Empty;
        public string Key { get { return _key; } set { _key = value; } }

        public Column()
        { }
        public Column(string colName)
        {
            _key = colName;
        }

    }

    /// <summary>
    /// Keeps names in insertion order in _lstKey and finds them by name in _dicColumn. Both must
    /// change together, since the int indexer maps a position to a name and then to a Column.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("8075F8B4-CDD3-42FC-AA18-7B8FE7D25EA4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Columns: System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private int index = -1;
        /// <summary>
        /// Position used by the explicit IEnumerator members; -1 means before the first column.
        /// </summary>
        private int cursor = -1;
        private Table _table;

        private List<string> _lstKey = new List<string>();
        private Dictionary<string, Column> _dicColumn = new Dictionary<string, Column>();

        public int Count { get { return _lstKey.Count; } }
        public Table Table { get { return _table; } set { _table = value; } }
        /// <summary>
        /// Throws IndexOutOfRangeException at or past Count; a negative index gets
        /// ArgumentOutOfRangeException from the list instead.
        /// </summary>
        public Column this[int index]
        {
            get
            {
                if (index >= _lstKey.Count)
                    throw new IndexOutOfRangeException();
                return _dicColumn[_lstKey[index]];
            }
        }
        /// <summary>
        /// Needs Table to be set, which Table's constructor does; on an unlinked Columns, reading
        /// _table.Key throws NullReferenceException. A name already present is ignored, and once
        /// the table key is APND_DATA_NO every add is ignored.
        /// </summary>
        public void Add(string colName)
        {
            if (_table.Key.Equals("APND_DATA_NO"))
                return;

            if (_dicColumn.ContainsKey(colName))
                return;

            _dicColumn.Add(colName, new Column(colName));
            _lstKey.Add(colName);
            // Existing rows get an empty cell for the new column so each row keeps one cell per
            // column. Row.Add picks the next column by its own counter, which here is the newly
            // appended last one.
            if (_table.Rows.Count > 0)
            {
                for (int rowIndex = 0; rowIndex < _table.Rows.Count; rowIndex++)
                    _table.Rows[rowIndex].Add("");
            }
            index += 1;
        }
        public void AddColumns(params string[] colNames)
        {
            if (_table.Key.Equals("APND_DATA_NO"))
                return;

            foreach (string colName in colNames)
                Add(colName);
        }

        /// <summary>
        /// Removes names only, and the owning table's rows keep their cells; Table.Clear clears the
        /// rows as well.
        /// </summary>
        public void Clear()
        {
            _lstKey.Clear();
            _dicColumn.Clear();
            index = -1;
            Reset();
        }

        public bool ContainsKey(string key)
        {
            return _dicColumn.ContainsKey(key);
        }


        #region IEnumerable 멤버

        object System.Collections.IEnumerator.Current
        {
            get { return _dicColumn[_lstKey[cursor]]; }
        }

        /// <summary>
        /// foreach uses this iterator, which keeps its own index, so it doesn't disturb the cursor
        /// that MoveNext/Current use.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            for (int index = 0; index < _lstKey.Count; index++)
            {
                yield return _dicColumn[_lstKey[index]];
            }
        }

        /// <summary>
        /// Returns true while cursor stays below Count. With 2 columns, calls move cursor to 0
        /// (true), 1 (true), then 2 (false). The next call sees cursor &gt;= Count, resets it to -1
        /// and returns false again, so a further call starts over at the first column.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (cursor >= _lstKey.Count)
            {
                Reset();
                return false;
            }
            return ++cursor < _lstKey.Count;
        }

        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }

        private void Reset()
        {
            cursor = -1;
        }
        #endregion
    }

    /// <summary>
    /// Each Data is both an entry (Key, Value) and a map of child Data entries kept in insertion
    /// order. Request uses one level of it for Metadata, Elements and Subdata.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("BFD75CA7-EF2E-470C-A3F2-6A68D7D96325")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Data: System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private string _key = string.Empty;
        private string _value = string.Empty;
        /// <summary>
        /// Tracks Count - 1 and bounds the int indexer; every path that adds a key also increments
        /// it.
        /// </summary>
        private int index = -1;
        private int cursor = -1;

        private List<string> _lstKey = new List<string>();
        private Dictionary<string, Data> _dicData = new Dictionary<string, Data>();

        public string Key { get { return _key; } }
        public string Value { get { return _value; } set { _value = value; } }
        public int Count { get { return _lstKey.Count; } }

        public Data()
        { }
        public Data(string key)
        {
            _key = key;
        }
        /// <summary>
        /// Adding an existing key replaces its value but keeps its original position.
        /// </summary>
        public void Add(string key, string value)
        {
            if (!_dicData.ContainsKey(key))
            {
                Data elementData = new Data(key);
                elementData.Value = value;
                _lstKey.Add(key);
                index += 1;
                _dicData.Add(key, elementData);
            }
            else
            {
                this[key].Value = value;
            }
        }

        /// <summary>
        /// A missing key is created with an empty value and appended, so reading an unknown key
        /// grows the map. ContainsKey and GetValueByKey test for a key without adding it.
        /// </summary>
        public Data this[string key]
        {
            get
            {
                if (!_dicData.ContainsKey(key))
                {
                    Data _data = new Data(key);
                    _lstKey.Add(key);
                    index += 1;
                    _dicData.Add(key, _data);
                }
                return _dicData[key];
            }
        }
        /// <summary>
        /// Checks bounds against index (Count - 1): with 3 entries, 2 passes and 3 throws
        /// IndexOutOfRangeException. A negative index throws from the list instead.
        /// </summary>
        public Data this[int index]
        {
            get
            {
                if (this.index < index)
                    throw new IndexOutOfRangeException();
                return _dicData[_lstKey[index]];
            }
        }

        /// <summary>
        /// Returns "" instead of throwing for an index past the end.
        /// </summary>
        public string GetKeyByIndex(int index)
        {
            if (this.index < index)
                return "";
            return this[index].Key;
        }

        /// <summary>
        /// Checks first because the string indexer would add a missing key.
        /// </summary>
        public string GetValueByKey(string key)
        {
            if (!_dicData.ContainsKey(key))
                return "";
            return this[key].Value;
        }
        public string GetValueByIndex(int index)
        {
            if (this.index < index)
                return "";
            return this[index].Value;
        }
        public bool ContainsKey(string key)
        {
            return _dicData.ContainsKey(key);
        }

        /// <summary>
        /// Also blanks this entry's own Key and Value, not just its children.
        /// </summary>
        public void Clear()
        {
            _key = string.Empty;
            _value = string.Empty;
            _dicData.Clear();
            _lstKey.Clear();
            index = -1;
            Reset();
        }

        /// <summary>
        /// Copies each direct entry's Key and Value through Add, so duplicate keys are overwritten.
        /// Children nested under those entries are not copied.
        /// </summary>
        public void Copy(Data copyData)
        {
            foreach (Data data in copyData)
            {
                Add(data.Key, data.Value);
            }
        }
        #region IEnumerable 멤버

        object System.Collections.IEnumerator.Current
        {
            get { return _dicData[_lstKey[cursor]]; }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            for (int index = 0; index < _lstKey.Count; index++)
            {
                yield return _dicData[_lstKey[index]];
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (cursor >= _lstKey.Count)
            {
                Reset();
                return false;
            }
            return ++cursor < _lstKey.Count;
        }

        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }

        private void Reset()
        {
            cursor = -1;
        }
        #endregion
    }
    
    /// <summary>
    /// Used two ways: a row built with Row(Columns) holds one child Row per column, keyed by column
    /// name, and each child built with Row(key, value) is a single cell.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("5163A981-9816-4F88-B29E-4FF442A603FE")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Row : System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private string _key = string.Empty;
        private string _value = string.Empty;
        private int index = -1;
        private int cursor = -1;

        /// <summary>
        /// The Columns shared with the owning Rows and Table; cells take their names from it as
        /// they are added.
        /// </summary>
        private Columns _columns;
        private List<string> _lstKey = new List<string>();
        private Dictionary<string, Row> _dicRow = new Dictionary<string, Row>();

        public string Key { get { return _key; } }
        public string Value { get { return _value; } set { _value = value; } }

        public Row this[int index]
        {
            get
            {
                if (this.index < index)
                    throw new IndexOutOfRangeException();
                return _dicRow[_lstKey[index]];
            }
        }
        /// <summary>
        /// Unlike Data, an unknown column name throws ArgumentException instead of adding a cell.
        /// </summary>
        public Row this[string colName]
        {
            get
            {
                if (!_dicRow.ContainsKey(colName))
                    throw new ArgumentException();
                return _dicRow[colName];
            }
        }

        public Row()
        { }
        public Row(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public Row(Columns columns)
        {
            _columns = columns;
        }

        /// <summary>
        /// Fills the next column in order, so the first call uses column 0 and the second column 1.
        /// Calling it more times than there are columns makes the Columns indexer throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void Add(string value)
        {
            _dicRow.Add(_columns[++index].Key, new Row(_columns[index].Key, value));
            _lstKey.Add(_columns[index].Key);
        }
        #region IEnumerable 멤버

        object System.Collections.IEnumerator.Current
        {
            get { return _dicRow[_lstKey[cursor]]; }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            for (int index = 0; index < _lstKey.Count; index++)
            {
                yield return _dicRow[_lstKey[index]];
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (cursor >= _lstKey.Count)
            {
                Reset();
                return false;
            }
            return ++cursor < _lstKey.Count;
        }

        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }

        private void Reset()
        {
            cursor = -1;
        }
        #endregion
    }
    
    /// <summary>
    /// Ordered list of Row objects that share the Columns set through the Columns property. Rows
    /// made by Add or AddRow have one cell per column.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("1C8897BE-483B-40EB-BC39-500C2473EB38")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Rows : System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private int index = -1;
        private int cursor = -1;
        private Columns _columns;

        private List<Row> _lstRow = new List<Row>();

        public Columns Columns { set { _columns = value; } }
        public int Count { get { return _lstRow.Count; } }
        public Row this[int index]
        {
            get
            {
                if (this.index < index)
                    throw new IndexOutOfRangeException();
                return _lstRow[index];
            }
        }

        /// <summary>
        /// Values map to columns by position; missing ones become "" and extras are ignored. With
        /// columns A, B and C, Add("1") gives "1", "", "", and Add("1","2","3","4") drops "4".
        /// </summary>
        public void Add(params string[] values)
        {
            Row row = new Row(_columns);
            for (int index = 0; index < _columns.Count; index++)
            {
                if (index < values.Length)
                    row.Add(values[index]);
                else
                    row.Add("");
            }
            _lstRow.Add(row);
            index += 1;
        }
        public void AddRow()
        {
            Row row = new Row(_columns);

            // Reads the table key through Columns.Table, so Columns must be linked to a Table.
            // Attachment rows get "apnd_data" in their TYPE cell and every other cell empty.
            if (_columns.Table.Key.Equals("APND_DATA_NO"))
            {
                foreach (Column column in _columns)
                {
                    if (column.Key.Equals("TYPE"))
                        row.Add("apnd_data");
                    else
                        row.Add(string.Empty);
                }
            }
            else
            {
                for (int index = 0; index < _columns.Count; index++)
                    row.Add(string.Empty);
            }
            
            _lstRow.Add(row);
            index += 1;
        }
        /// <summary>
        /// An index past the last row is ignored without error; a negative index lets RemoveAt
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public void DelRowAt(int index)
        {
            if (this.index < index)
                return;

            _lstRow.RemoveAt(index);
            this.index -= 1;
        }
        
        public void Clear()
        {
            _lstRow.Clear();
            index = -1;
            Reset();
        }

        #region IEnumerable 멤버

        object System.Collections.IEnumerator.Current
        {
            get { return _lstRow[cursor]; }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            for (int index = 0; index < _lstRow.Count; index++)
            {
                yield return _lstRow[index];
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (cursor >= _lstRow.Count)
            {
                Reset();
                return false;
            }
            return ++cursor < _lstRow.Count;
        }

        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }
        private void Reset()
        {
            cursor = -1;
        }
        #endregion
    }

    /// <summary>
    /// Keyed grid of string cells; Request.SetValueData puts this key as the section name on every
    /// ValueData row made from the table's cells.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("20198692-46A9-4A1A-9407-4FD65C459F31")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Table
    {
        internal string _key = string.Empty;
        internal Columns _columns = new Columns();
        internal Rows _rows = new Rows();
        
        public string Key { get { return _key; } }
        public Columns Columns { get { return _columns; } set { _columns = value; } }
        public Rows Rows{ get { return _rows; } set { _rows = value; } }

        /// <summary>
        /// Links rows to columns and columns back to this table; without both links, adding columns
        /// or rows throws.
        /// </summary>
        public Table()
        {
            _rows.Columns = _columns;
            _columns.Table = this;
        }
        public Table(string key) : this()
        {
            _key = key;
        }

        /// <summary>
        /// Clears the key as well as columns and rows, leaving an unnamed empty table.
        /// </summary>
        public virtual void Clear()
        {
            _key = string.Empty;
            _columns.Clear();
            _rows.Clear();
        }

        public void AddRow()
        {
            _rows.AddRow();
        }
        public void DelRowAt(int index)
        {
            _rows.DelRowAt(index);
        }
        public void DelRowAll()
        {
            _rows.Clear();
        }
        /// <summary>
        /// Throws when either index is out of range, unlike the Get methods, which return "".
        /// </summary>
        public void SetRowDataWithColIndex(int rowIndex, int columnIndex, string value)
        {
            _rows[rowIndex][columnIndex].Value = value;
        }
        /// <summary>
        /// Throws ArgumentException for an unknown column name.
        /// </summary>
        public void SetRowDataWithColName(int rowIndex, string columnName, string value)
        {
            _rows[rowIndex][columnName].Value = value;
        }

        public bool ContainsColumnKey(string columnKey)
        {
            return _columns.ContainsKey(columnKey);
        }
        public string GetColKeyWithIndex(int columnIndex)
        {
            if (_columns.Count - 1 < columnIndex)
                return "";
            return _columns[columnIndex].Key;
        }
        /// <summary>
        /// Returns "" when the column or row index is past the end; negative indexes still reach
        /// the indexers and throw.
        /// </summary>
        public string GetRowDataWithColIndex(int rowIndex, int columnIndex)
        {
            if (_columns.Count - 1 < columnIndex || _rows.Count - 1 < rowIndex)
                return "";
            return _rows[rowIndex][columnIndex].Value;
        }
        public string GetRowDataWithColName(int rowIndex, string columnName)
        {
            if (!_columns.ContainsKey(columnName) || _rows.Count - 1 < rowIndex)
                return "";
            return _rows[rowIndex][columnName].Value;
        }
        public int GetColCnt()
        {
            return _columns.Count;
        }
        public int GetRowCnt()
        {
            return _rows.Count;
        }

        /// <summary>
        /// Adds the source's column names (duplicates skipped), then adds one new row per source
        /// row and copies values by column position into rows numbered from 0. The result matches
        /// the source when this table starts with no columns and no rows.
        /// </summary>
        public void Copy(Table copyTable)
        {
            for (int columnIndex = 0; columnIndex < copyTable.Columns.Count; columnIndex++)
            {
                Columns.Add(copyTable.Columns[columnIndex].Key);
            }

            for (int rowIndex = 0; rowIndex < copyTable.Rows.Count; rowIndex++)
            {
                Rows.AddRow();
                for (int columnIndex = 0; columnIndex < copyTable.Columns.Count; columnIndex++)
                {
                    Rows[rowIndex][columnIndex].Value = copyTable.Rows[rowIndex][columnIndex].Value;
                }
            }
        }
    }

    /// <summary>
    /// Attachment list with a fixed set of twelve columns. SetValueData reads FORM_TYPE,
    /// APND_FILE_NM, APND_FILE_SZ, LOCAL_FILE_PTH, APND_DATA_NO, FILE_NO and ROW_STAT from each
    /// row.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("EB1DED26-A3D9-4B8C-945D-A26D4BA4BD32")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ApndDatas : Table
    {
        public ApndDatas()
        {
            string[] cols = { "TYPE", "FORM_TYPE", "APND_DATA_NO", "FILE_NO", "APND_FILE_NM", "APND_FILE_SZ",
                "LOCAL_FILE_PTH", "INSUP_TP_CD", "FOM_REF_BIZ_TP_CD", "APND_FILE_TBL_CZITM_CD",
                "APND_FILE_FOM_CZITM_CD", "ROW_STAT" };
            // Columns must be added before _key is set. The base constructor leaves the key empty,
            // and once it equals APND_DATA_NO, Add and AddColumns ignore every call, which keeps
            // this column set fixed.
            Columns.AddColumns(cols);
            _key = "APND_DATA_NO";
        }

        /// <summary>
        /// Keeps the key and the fixed columns and drops only rows, so the object stays usable
        /// after Request.Clear.
        /// </summary>
        public override void Clear()
        {
            _rows.Clear();
        }
        /// <summary>
        /// AddRow first puts "apnd_data" in TYPE, then every cell, TYPE included, is overwritten
        /// with the source value by column position. Rows are numbered from 0, so the copy lines up
        /// when this list starts empty.
        /// </summary>
        public void Copy(ApndDatas copyApndData)
        {
            for (int rowIndex = 0; rowIndex < copyApndData.Rows.Count; rowIndex++)
            {
                AddRow();
                for (int columnIndex = 0; columnIndex < copyApndData.Columns.Count; columnIndex++)
                {
                    Rows[rowIndex][columnIndex].Value = copyApndData.Rows[rowIndex][columnIndex].Value;
                }
            } 
        }
    }
}
