// Stand-in for Microsoft.Office.Interop.Excel, the Excel COM interop library, which no package
// registry here serves. It holds only the types and members that src/Deduction.Reports.aspx.cs calls
// (in WriteToExcel, which nothing calls). No Excel exists on this host, so ApplicationClass
// cannot be created and every other member throws NotSupportedException as well.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform
    {
        xlWindows = 2
    }

    public enum XlBorderWeight
    {
        xlThin = 2
    }

    public enum XlLineStyle
    {
        xlContinuous = 1
    }

    internal static class NoExcel
    {
        internal static NotSupportedException Error()
        {
            return new NotSupportedException("Microsoft Excel is not available on this host.");
        }
    }

    public class ApplicationClass
    {
        public ApplicationClass()
        {
            throw NoExcel.Error();
        }

        public Workbooks Workbooks
        {
            get { throw NoExcel.Error(); }
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format,
            object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin,
            object Delimiter, object Editable, object Notify, object Converter, object AddToMru,
            object Local, object CorruptLoad)
        {
            throw NoExcel.Error();
        }
    }

    public class Workbook
    {
        public Sheets Sheets
        {
            get { throw NoExcel.Error(); }
        }

        public void Save()
        {
            throw NoExcel.Error();
        }
    }

    public class Sheets
    {
        // Returns object, as the caller casts the sheet: (Worksheet)book.Sheets["name"].
        public object this[object Index]
        {
            get { throw NoExcel.Error(); }
        }
    }

    public class Worksheet
    {
        public Range Cells
        {
            get { throw NoExcel.Error(); }
        }

        public Range Rows
        {
            get { throw NoExcel.Error(); }
        }

        public void Select(object Replace)
        {
            throw NoExcel.Error();
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            throw NoExcel.Error();
        }
    }

    public class Range
    {
        public object this[object RowIndex, object ColumnIndex]
        {
            set { throw NoExcel.Error(); }
        }

        public Borders Borders
        {
            get { throw NoExcel.Error(); }
        }

        public int CopyFromRecordset(object Data, object MaxRows, object MaxColumns)
        {
            throw NoExcel.Error();
        }
    }

    public class Borders
    {
        public object Weight
        {
            set { throw NoExcel.Error(); }
        }

        public object LineStyle
        {
            set { throw NoExcel.Error(); }
        }

        public object Color
        {
            set { throw NoExcel.Error(); }
        }
    }
}
