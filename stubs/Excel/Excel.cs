// STAND-IN, not Microsoft's assembly: Excel, a host program, can't run here and no registry serves
// its interop assembly. This holds only the types and members that ExcelNet calls, in the forms in
// which it calls them, and hands the file work on to NPOI, so that workbooks are real .xlsx and
// .xls files. Options that ExcelNet passes as Type.Missing are taken and left unused. Printing, a
// device, is a plain stand-in: PrintOut writes one line per sheet on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
  public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }

  public enum XlSaveAsAccessMode { xlNoChange = 1 }

  public class Application
  {
    public Application() { Workbooks = new Workbooks(); }

    public Workbooks Workbooks { get; private set; }

    public bool DisplayAlerts { get; set; }

    public void Quit() { Workbooks.Close(); }
  }

  public class Workbooks
  {
    /// <summary>A new workbook with one empty sheet, not yet saved anywhere.</summary>
    public Workbook Add()
    {
      IWorkbook book = new XSSFWorkbook();
      book.CreateSheet("Sheet1");
      return new Workbook(book, null);
    }

    /// <summary>Reads an .xlsx or .xls file; throws when it can't, as Excel does.</summary>
    public Workbook Open(string Filename, params object[] Options)
    {
      string stPath = Path.GetFullPath(Filename);
      using (FileStream fs = new FileStream(stPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        return new Workbook(WorkbookFactory.Create(fs), stPath);
    }

    /// <summary>Workbooks hold no file open, so closing them leaves nothing to release.</summary>
    public void Close() { }
  }

  public class Workbook
  {
    private string m_stPath;
    internal IWorkbook Book;

    internal Workbook(IWorkbook book, string stPath)
    {
      Book = book;
      m_stPath = stPath;
      Sheets = new Sheets(Enumerable.Range(0, book.NumberOfSheets).Select(i => new Worksheet(this, i)).ToList());
    }

    public Sheets Sheets { get; private set; }

    public Sheets Worksheets { get { return Sheets; } }

    public bool Saved { get; set; }

    /// <summary>Writes back to the file the workbook came from or was last saved as.</summary>
    public void Save() { Write(m_stPath); }

    /// <summary>
    /// xlOpenXMLWorkbook writes .xlsx and xlWorkbookNormal .xls, over an existing file; the workbook
    /// then stands under the new name and format.
    /// </summary>
    public void SaveAs(object Filename, object FileFormat, params object[] Options)
    {
      if (FileFormat is XlFileFormat && ((XlFileFormat)FileFormat == XlFileFormat.xlOpenXMLWorkbook) != (Book is XSSFWorkbook))
        Book = Converted((XlFileFormat)FileFormat == XlFileFormat.xlOpenXMLWorkbook ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook());
      m_stPath = Path.GetFullPath((string)Filename);
      Write(m_stPath);
    }

    /// <summary>Writes a copy under another name; the workbook keeps its own name.</summary>
    public void SaveCopyAs(object Filename) { Write(Path.GetFullPath((string)Filename)); }

    /// <summary>Closes without saving; the file was read whole, so nothing stays open.</summary>
    public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }

    private void Write(string stPath)
    {
      foreach (Worksheet sheet in Sheets.List)
        if (sheet.Password != null) sheet.Sheet.ProtectSheet(sheet.Password);
      using (FileStream fs = new FileStream(stPath, FileMode.Create, FileAccess.Write))
        Book.Write(fs);
    }

    /// <summary>
    /// Copies sheets, cell values, formulas and number formats (whole-column ones too) into a
    /// workbook of the other file format, within that format's rows and columns.
    /// </summary>
    private IWorkbook Converted(IWorkbook to)
    {
      Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
      Func<ICellStyle, ICellStyle> styleOf = from =>
      {
        string stFormat = from.GetDataFormatString();
        if (!styles.ContainsKey(stFormat))
        {
          styles[stFormat] = to.CreateCellStyle();
          styles[stFormat].DataFormat = to.CreateDataFormat().GetFormat(stFormat);
        }
        return styles[stFormat];
      };
      for (int i = 0; i < Book.NumberOfSheets; i++) to.CreateSheet(Book.GetSheetAt(i).SheetName);
      int iLastRow = to.SpreadsheetVersion.LastRowIndex, iLastColumn = to.SpreadsheetVersion.LastColumnIndex;
      for (int i = 0; i < Book.NumberOfSheets; i++)
      {
        ISheet source = Book.GetSheetAt(i), target = to.GetSheetAt(i);
        for (int c = 0; c <= iLastColumn; c++)
        {
          ICellStyle style = source.GetColumnStyle(c);
          if (style != null && style.DataFormat != 0) target.SetDefaultColumnStyle(c, styleOf(style));
        }
        foreach (IRow row in source)
        {
          if (row.RowNum > iLastRow) break;
          IRow newRow = target.CreateRow(row.RowNum);
          foreach (ICell cell in row)
          {
            if (cell.ColumnIndex > iLastColumn) break;
            ICell newCell = newRow.CreateCell(cell.ColumnIndex);
            newCell.CellStyle = styleOf(cell.CellStyle);
            switch (cell.CellType)
            {
              case CellType.String: newCell.SetCellValue(cell.StringCellValue); break;
              case CellType.Numeric: newCell.SetCellValue(cell.NumericCellValue); break;
              case CellType.Boolean: newCell.SetCellValue(cell.BooleanCellValue); break;
              case CellType.Formula: newCell.SetCellFormula(cell.CellFormula); break;
              case CellType.Error: newCell.SetCellErrorValue(cell.ErrorCellValue); break;
            }
          }
        }
      }
      return to;
    }
  }

  public class Sheets
  {
    internal readonly List<Worksheet> List;

    internal Sheets(List<Worksheet> list) { List = list; }

    /// <summary>Sheet numbers are 1-based.</summary>
    public object this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }

    public int Count { get { return List.Count; } }

    public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter,
      object PrintToFile, object Collate, object PrToFileName)
    {
      foreach (Worksheet sheet in List) sheet.PrintOut(From, To, Copies, Preview, ActivePrinter, PrintToFile, Collate, PrToFileName);
    }
  }

  public interface _Worksheet
  {
    Range get_Range(object Cell1, object Cell2);
  }

  public class Worksheet : _Worksheet
  {
    private readonly Workbook m_Parent;
    private readonly int m_iIndex;
    internal string Password;

    internal Worksheet(Workbook parent, int iIndex)
    {
      m_Parent = parent;
      m_iIndex = iIndex;
    }

    internal IWorkbook Book { get { return m_Parent.Book; } }

    internal ISheet Sheet { get { return Book.GetSheetAt(m_iIndex); } }

    public string Name { get { return Sheet.SheetName; } }

    public Range Cells { get { return Whole(); } }

    public Range Columns { get { return Whole(); } }

    /// <summary>From the first to the last used row and column; A1 on an empty sheet.</summary>
    public Range UsedRange
    {
      get
      {
        int iFirstRow = -1, iLastRow = 0, iFirstColumn = int.MaxValue, iLastColumn = 0;
        foreach (IRow row in Sheet)
        {
          if (row.LastCellNum <= 0) continue;
          if (iFirstRow < 0) iFirstRow = row.RowNum;
          iLastRow = row.RowNum;
          iFirstColumn = Math.Min(iFirstColumn, row.FirstCellNum);
          iLastColumn = Math.Max(iLastColumn, row.LastCellNum - 1);
        }
        return iFirstRow < 0 ? new Range(this, 0, 0, 0, 0) : new Range(this, iFirstRow, iFirstColumn, iLastRow, iLastColumn);
      }
    }

    /// <summary>An address such as "B3", "A:C" or "B3:D5"; Cell2 is not used.</summary>
    public Range get_Range(object Cell1, object Cell2)
    {
      string[] parts = ((string)Cell1).Split(':');
      CellReference first = new CellReference(parts[0]), last = new CellReference(parts[parts.Length - 1]);
      return new Range(this, Math.Max(first.Row, 0), first.Col, last.Row < 0 ? Book.SpreadsheetVersion.LastRowIndex : last.Row, last.Col);
    }

    /// <summary>The sheet is saved protected with this password.</summary>
    public void Protect(object Password, params object[] Options) { this.Password = (string)Password; }

    /// <summary>The printer is a device: this writes the sheet, copies and printer on standard output.</summary>
    public void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter,
      object PrintToFile, object Collate, object PrToFileName)
    {
      Console.WriteLine("Printed sheet {0}: {1} copies on printer {2}", Name,
        Copies == Missing.Value ? 1 : Copies, ActivePrinter == Missing.Value ? "(default)" : ActivePrinter);
    }

    private Range Whole()
    {
      return new Range(this, 0, 0, Book.SpreadsheetVersion.LastRowIndex, Book.SpreadsheetVersion.LastColumnIndex);
    }
  }

  /// <summary>A block of cells from (row1, column1) to (row2, column2), 0-based and inclusive.</summary>
  public class Range
  {
    private readonly Worksheet m_Sheet;
    private readonly int m_iRow1, m_iColumn1, m_iRow2, m_iColumn2;
    private readonly char m_cCountBy;

    internal Range(Worksheet sheet, int iRow1, int iColumn1, int iRow2, int iColumn2, char cCountBy = ' ')
    {
      m_Sheet = sheet;
      m_iRow1 = iRow1;
      m_iColumn1 = iColumn1;
      m_iRow2 = iRow2;
      m_iColumn2 = iColumn2;
      m_cCountBy = cCountBy;
    }

    /// <summary>1-based number of the first row.</summary>
    public int Row { get { return m_iRow1 + 1; } }

    /// <summary>1-based number of the first column.</summary>
    public int Column { get { return m_iColumn1 + 1; } }

    public Range Rows { get { return new Range(m_Sheet, m_iRow1, m_iColumn1, m_iRow2, m_iColumn2, 'R'); } }

    public Range Columns { get { return new Range(m_Sheet, m_iRow1, m_iColumn1, m_iRow2, m_iColumn2, 'C'); } }

    /// <summary>Rows of Rows, columns of Columns, else cells.</summary>
    public int Count
    {
      get
      {
        int iRows = m_iRow2 - m_iRow1 + 1, iColumns = m_iColumn2 - m_iColumn1 + 1;
        return m_cCountBy == 'R' ? iRows : m_cCountBy == 'C' ? iColumns : iRows * iColumns;
      }
    }

    /// <summary>[row, column] counted from this range's first cell, or [address, Missing].</summary>
    public object this[object RowIndex, object ColumnIndex]
    {
      get
      {
        if (RowIndex is string) return m_Sheet.get_Range(RowIndex, ColumnIndex);
        int iRow = m_iRow1 + Convert.ToInt32(RowIndex) - 1, iColumn = m_iColumn1 + Convert.ToInt32(ColumnIndex) - 1;
        return new Range(m_Sheet, iRow, iColumn, iRow, iColumn);
      }
      set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
    }

    /// <summary>
    /// The first cell's value: text, a number as double, a boolean, null when empty. Set, text
    /// that reads as a number is stored as one unless the cell has text format ("@"), as Excel does.
    /// </summary>
    public object Value2
    {
      get
      {
        IRow row = m_Sheet.Sheet.GetRow(m_iRow1);
        ICell cell = row == null ? null : row.GetCell(m_iColumn1);
        if (cell == null) return null;
        switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
        {
          case CellType.String: return cell.StringCellValue;
          case CellType.Numeric: return cell.NumericCellValue;
          case CellType.Boolean: return cell.BooleanCellValue;
          default: return null;
        }
      }
      set
      {
        ISheet sheet = m_Sheet.Sheet;
        IRow row = sheet.GetRow(m_iRow1) ?? sheet.CreateRow(m_iRow1);
        ICell cell = row.GetCell(m_iColumn1);
        if (cell == null)
        {
          cell = row.CreateCell(m_iColumn1);
          ICellStyle style = sheet.GetColumnStyle(m_iColumn1);
          if (style != null) cell.CellStyle = style;
        }
        string stValue = Convert.ToString(value);
        double dNumber;
        if (cell.CellStyle.GetDataFormatString() != "@" && double.TryParse(stValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dNumber))
          cell.SetCellValue(dNumber);
        else
          cell.SetCellValue(stValue == "" ? null : stValue);
      }
    }

    /// <summary>Gives the cells, and whole columns, of this range a number format.</summary>
    public object NumberFormat
    {
      set
      {
        ICellStyle style = m_Sheet.Book.CreateCellStyle();
        style.DataFormat = m_Sheet.Book.CreateDataFormat().GetFormat((string)value);
        if (m_iRow1 == 0 && m_iRow2 == m_Sheet.Book.SpreadsheetVersion.LastRowIndex)
          for (int c = m_iColumn1; c <= m_iColumn2; c++) m_Sheet.Sheet.SetDefaultColumnStyle(c, style);
        foreach (ICell cell in Existing()) cell.CellStyle = style;
      }
    }

    /// <summary>Removes the cells of this range, their values and formats.</summary>
    public object Clear()
    {
      foreach (ICell cell in Existing()) cell.Row.RemoveCell(cell);
      return true;
    }

    private List<ICell> Existing()
    {
      return m_Sheet.Sheet.Cast<IRow>()
        .Where(row => row.RowNum >= m_iRow1 && row.RowNum <= m_iRow2)
        .SelectMany(row => row.Cells)
        .Where(cell => cell.ColumnIndex >= m_iColumn1 && cell.ColumnIndex <= m_iColumn2)
        .ToList();
    }
  }
}
