/*
 * Keeps named tables in insertion order for COM callers: a key list gives each table a position,
 * and a dictionary maps each key to its Table. Every add path appends to both and increments
 * index, so index stays at Count - 1, and positional lookups check against it. Many lookup methods
 * guard the table first and return an empty string or false when it is absent, then forward to the
 * Table. Enumeration comes two ways: foreach uses a yield-based enumerator, while the explicit
 * IEnumerator members step a shared cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ELMETRO.DynamicEntry.Model
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("150CB649-B17E-4E5A-AC49-2841942746AB")]
    public class Tables : IEnumerator, IEnumerable
    {
        /// <summary>
        /// Tracks the highest valid position while tables are added; index lookups are bounded by
        /// it. The enumerator keeps its own cursor, so MoveNext and Reset leave it alone.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Position used by the explicit IEnumerator members; -1 means before the first table.
        /// </summary>
        private int cursor = -1;
        /// <summary>
        /// Insertion order of keys; a table's position is its place in this list.
        /// </summary>
        private List<string> _lstKey = new List<string>();
        /// <summary>
        /// Key-to-table map kept in step with _lstKey so name and position lookups reach the same
        /// object.
        /// </summary>
        private Dictionary<string, Table> _dicTable = new Dictionary<string, Table>();

        public int Count { get { return this._lstKey.Count; } }

        /// <summary>
        /// Reading an unknown key creates and registers an empty table, so even a plain read can
        /// grow Count.
        /// </summary>
        public Table this[string key]
        {
            get
            {
                if (!this._dicTable.ContainsKey(key))
                {
                    this._dicTable.Add(key,  new Table(key));
                    this._lstKey.Add(key);
                    this.index++;
                }
                return this._dicTable[key];
            }
        }

        /// <summary>
        /// Only the upper bound is checked, against the highest valid position; a negative position
        /// falls through to the list lookup.
        /// </summary>
        public Table this[int index]
        {
            get
            {
                if (this.index < index)
                {
                    throw new IndexOutOfRangeException();
                }
                return this._dicTable[this._lstKey[index]];
            }
        }

        /// <summary>
        /// A duplicate key is ignored, leaving the existing table and its columns untouched.
        /// </summary>
        public void Add(string key)
        {
            if (!this._dicTable.ContainsKey(key))
            {
                this._dicTable.Add(key, new Table(key));
                this._lstKey.Add(key);
                this.index++;
            }
        }

        /// <summary>
        /// Creates the table on first use, so columns can be declared without a prior Add; later
        /// calls append to the existing table.
        /// </summary>
        public void AddColumn(string key, string colName)
        {
            if (!this._dicTable.ContainsKey(key))
            {
                Table tblTable = new Table(key);
                tblTable.Columns.Add(colName);
                this._dicTable.Add(key, tblTable);
                this._lstKey.Add(key);
                this.index++;
            }
            else
            {
                this._dicTable[key].Columns.Add(colName);
            }
        }

        /// <summary>
        /// An unknown key is silently ignored, and DelRowAt and DelRowAll below do the same.
        /// </summary>
        public void AddRow(string key)
        {
            if (!this._dicTable.ContainsKey(key))
            {
                return;
            }

            this._dicTable[key].AddRow();
        }

        public void DelRowAt(string key, int index)
        {
            if (!this._dicTable.ContainsKey(key))
            {
                return;
            }

            this._dicTable[key].DelRowAt(index);
        }

        public void DelRowAll(string key)
        {
            if (!this._dicTable.ContainsKey(key))
            {
                return;
            }

            this._dicTable[key].DelRowAll();
        }

        /// <summary>
        /// Unlike Add there is no duplicate check, so Dictionary.Add throws ArgumentException for
        /// an existing key, before the list or index change.
        /// </summary>
        public void AddTable(string key, Table table)
        {
            this._dicTable.Add(key, table);
            this._lstKey.Add(key);
            this.index++;
        }

        public void SetRowDataByColIndex(string tableKey, int rowIndex, int columnIndex, string value)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return;
            }

            this._dicTable[tableKey].SetRowDataWithColIndex(rowIndex, columnIndex, value);
        }

        public void SetRowDataByColName(string tableKey, int rowIndex, string columnKey, string value)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return;
            }
            this._dicTable[tableKey].SetRowDataWithColName(rowIndex, columnKey, value);
        }

        /// <summary>
        /// With tables A and B, index is 1: position 1 gives "B" and position 2 gives "".
        /// </summary>
        public string GetTableKeyByIndex(int index)
        {
            if (this.index < index)
            {
                return "";
            }
            else
            {
                return this[index].Key;
            }
        }

        /// <summary>
        /// No guard here, so a position past index throws IndexOutOfRangeException from the
        /// indexer.
        /// </summary>
        public int GetColCntByTblIndex(int tableIndex)
        {
            return this[tableIndex].GetColCnt();
        }

        /// <summary>
        /// Goes through the string indexer, so an unknown name creates an empty table and the count
        /// comes from that new table.
        /// </summary>
        public int GetColCntByTblName(string tableKey)
        {
            return this[tableKey].GetColCnt();
        }

        public int GetRowCntByTblIndex(int tableIndex)
        {
            return this[tableIndex].GetRowCnt();
        }

        public int GetRowCntByTblName(string tableKey)
        {
            return this[tableKey].GetRowCnt();
        }

        /// <summary>
        /// The upper-bound check turns an out-of-range position into false instead of the indexer's
        /// exception.
        /// </summary>
        public bool ContainsColumnKeyByTblIndex(int tableIndex, string columnKey)
        {
            if (this.index < tableIndex)
            {
                return false;
            }
            return this[tableIndex].ContainsColumnKey(columnKey);
        }

        public bool ContainsColumnKeyByTblName(string tableKey, string columnKey)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return false;
            }
            return this[tableKey].ContainsColumnKey(columnKey);
        }

        /// <summary>
        /// Returns the column key at columnIndex, or "" when the table position is past index.
        /// </summary>
        public string GetColDataByTblIndex(int tableIndex, int columnIndex)
        {
            if (this.index < tableIndex)
            {
                return "";
            }
            else
            {
                return this[tableIndex].GetColKeyWithIndex(columnIndex);
            }
        }

        public string GetColDataByTblName(string tableKey, int columnIndex)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return "";
            }
            else
            {
                return this[tableKey].GetColKeyWithIndex(columnIndex);
            }
        }

        /// <summary>
        /// Only the table position is checked here; row and column bounds are left to the Table
        /// methods.
        /// </summary>
        public string GetRowDataByTblIndexColIndex(int tableIndex, int rowIndex, int columnIndex)
        {
            if (this.index < tableIndex)
            {
                return "";
            }
            else
            {
                return this[tableIndex].GetRowDataWithColIndex(rowIndex, columnIndex);
            }
        }

        public string GetRowDataByTblIndexColName(int tableIndex, int rowIndex, string columnKey)
        {
            if (this.index < tableIndex)
            {
                return "";
            }
            else
            {
                return this[tableIndex].GetRowDataWithColName(rowIndex, columnKey);
            }
        }

        public string GetRowDataByTblNameColIndex(string tableKey, int rowIndex, int columnIndex)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return "";
            }
            else
            {
                return this[tableKey].GetRowDataWithColIndex(rowIndex, columnIndex);
            }
        }

        public string GetRowDataByTblNameColName(string tableKey, int rowIndex, string columnKey)
        {
            if (!this._dicTable.ContainsKey(tableKey))
            {
                return "";
            }
            else
            {
                return this[tableKey].GetRowDataWithColName(rowIndex, columnKey);
            }
        }

        /// <summary>
        /// Each table is cleared before the maps are emptied, then index and the cursor go back to
        /// -1 so later index lookups reject every position.
        /// </summary>
        public void Clear()
        {
            // Runs over _lstKey before it is cleared, so every table still reachable by key is
            // cleared first.
            foreach (string key in this._lstKey)
            {
                this._dicTable[key].Clear();
            }
            this._lstKey.Clear();
            this._dicTable.Clear();

            this.index = -1;
            this.Reset();
        }

        public bool ContainsKey(string key)
        {
            return this._dicTable.ContainsKey(key);
        }

        /// <summary>
        /// Merges into the existing set: each source key is added if missing, then that table
        /// copies the source table. foreach here uses the yield enumerator, so the source's cursor
        /// is left unchanged.
        /// </summary>
        public void Copy(Tables copyTable)
        {
            foreach (Table table in copyTable)
            {
                this.Add(table.Key);
                this[table.Key].Copy(table);
            }
        }

        #region IEnumerator 멤버

        /// <summary>
        /// Valid only after MoveNext has returned true; it indexes _lstKey with the shared cursor.
        /// </summary>
        object IEnumerator.Current
        {
            get { return this._dicTable[this._lstKey[this.cursor]]; }
        }

        /// <summary>
        /// Walks the key list with its own loop variable, so foreach does not touch the cursor
        /// that MoveNext uses.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < this._lstKey.Count; i++)
            {
                yield return this._dicTable[this._lstKey[i]];
            }
        }

        /// <summary>
        /// Once the cursor has run past the end, the next call resets it to -1 and returns false,
        /// so the call after that starts again at the first table.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (this.cursor >= this._lstKey.Count)
            {
                this.Reset();
                return false;
            }

            // From -1 the first call moves to 0 and returns true when any table exists. With two
            // tables the calls return true, true, false, then false again on the resetting call.
            return (++this.cursor < this._lstKey.Count);
        }

        void IEnumerator.Reset()
        {
            this.Reset();
        }

        private void Reset()
        {
            this.cursor = -1;
        }
        #endregion
    }
}
