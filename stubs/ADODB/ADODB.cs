// Stand-in for ADODB, the ActiveX Data Objects COM interop library, which no package registry
// here serves. It holds only the types and members that src/Deduction.Reports.aspx.cs calls (in
// TranslateType and ConvertToRecordset). The recordset is disconnected: it keeps its fields and
// rows in memory, and Fields[i].Value reads and writes the current row.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ADODB
{
    public enum DataTypeEnum
    {
        adTinyInt = 16,
        adSmallInt = 2,
        adInteger = 3,
        adBigInt = 20,
        adUnsignedTinyInt = 17,
        adUnsignedSmallInt = 18,
        adUnsignedInt = 19,
        adUnsignedBigInt = 21,
        adSingle = 4,
        adDouble = 5,
        adCurrency = 6,
        adBoolean = 11,
        adDate = 7,
        adChar = 129,
        adVarChar = 200
    }

    public enum CursorLocationEnum
    {
        adUseClient = 3
    }

    public enum CursorTypeEnum
    {
        adOpenStatic = 3
    }

    public enum LockTypeEnum
    {
        adLockOptimistic = 3
    }

    public enum FieldAttributeEnum
    {
        adFldUnspecified = -1,
        adFldIsNullable = 0x20
    }

    public class Recordset
    {
        private readonly Fields fields;
        private readonly List<object[]> rows = new List<object[]>();
        private bool isOpen;

        public Recordset()
        {
            fields = new Fields(this);
        }

        public CursorLocationEnum CursorLocation { get; set; }

        public Fields Fields
        {
            get { return fields; }
        }

        internal bool IsOpen
        {
            get { return isOpen; }
        }

        internal object[] CurrentRow
        {
            get
            {
                if (rows.Count == 0)
                {
                    throw new InvalidOperationException("The recordset has no current row.");
                }
                return rows[rows.Count - 1];
            }
        }

        // Only an in-memory recordset is supported: no source and no connection.
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            if (isOpen)
            {
                throw new InvalidOperationException("The recordset is already open.");
            }
            if (!(Source is Missing) || !(ActiveConnection is Missing))
            {
                throw new NotSupportedException("Only a disconnected in-memory recordset can be opened.");
            }
            isOpen = true;
        }

        // Adds an empty row and makes it current; its values are then set through Fields.
        public void AddNew(object FieldList, object Values)
        {
            if (!isOpen)
            {
                throw new InvalidOperationException("The recordset is not open.");
            }
            if (!(FieldList is Missing) || !(Values is Missing))
            {
                throw new NotSupportedException("Values are set through Fields after AddNew.");
            }
            object[] row = new object[fields.Count];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = DBNull.Value;
            }
            rows.Add(row);
        }
    }

    public class Fields
    {
        private readonly Recordset recordset;
        private readonly List<Field> items = new List<Field>();

        internal Fields(Recordset recordset)
        {
            this.recordset = recordset;
        }

        internal int Count
        {
            get { return items.Count; }
        }

        public Field this[int Index]
        {
            get { return items[Index]; }
        }

        // Fields can be appended only while the recordset is closed.
        public void Append(string Name, DataTypeEnum Type, int DefinedSize, FieldAttributeEnum Attrib, object FieldValue)
        {
            if (recordset.IsOpen)
            {
                throw new InvalidOperationException("Fields cannot be appended to an open recordset.");
            }
            items.Add(new Field(recordset, items.Count));
        }
    }

    public class Field
    {
        private readonly Recordset recordset;
        private readonly int index;

        internal Field(Recordset recordset, int index)
        {
            this.recordset = recordset;
            this.index = index;
        }

        public object Value
        {
            get { return recordset.CurrentRow[index]; }
            set { recordset.CurrentRow[index] = value; }
        }
    }
}
