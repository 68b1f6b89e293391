/*
 * xUnit tests run ExcelNet's writer and reader pools and ExcelColumn against real files, then
 * check the results by loading those files with NPOI directly. Each test gets a fresh temporary
 * directory, which Dispose removes along with its workbooks and logs. Printing is seen only as
 * standard-output lines, which Printed captures by swapping Console.Out; parallel runs are
 * switched off at assembly level, so no other test writes into that capture.
 */
using System;
using System.IO;
using System.Text;
using ExcelNet;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  public class ExcelNetTests : IDisposable
  {
    /// <summary>
    /// xUnit builds a new instance for each test, so no two tests share files or logs.
    /// </summary>
    private readonly string m_stDir = Path.Combine(Path.GetTempPath(), "ExcelNetTests-" + Guid.NewGuid().ToString("N"));

    public ExcelNetTests() { Directory.CreateDirectory(m_stDir); }

    public void Dispose() { Directory.Delete(m_stDir, true); }

    private string FilePath(string stName) { return Path.Combine(m_stDir, stName); }

    private static IWorkbook Load(string stPath)
    {
      // WorkbookFactory picks the format from the content, so the returned type, XSSFWorkbook or
      // HSSFWorkbook, shows which format was written.
      using (FileStream fs = File.OpenRead(stPath)) return WorkbookFactory.Create(fs);
    }

    private static string Cell(ISheet sheet, int iRow, int iColumn)
    {
      IRow row = sheet.GetRow(iRow);
      // Row and column are 0-based here, unlike ExcelNet's 1-based calls; an absent row or cell
      // gives null.
      return row == null || row.GetCell(iColumn) == null ? null : row.GetCell(iColumn).ToString();
    }

    /// <summary>Sheets "A", "b", "C"; the first has 2.5, "text" and an empty cell in B3:D5.</summary>
    private string MakeBook(string stName)
    {
      IWorkbook book = new XSSFWorkbook();
      ISheet sheet = book.CreateSheet("A");
      // Row 2, column 1 is B3 and row 4, column 3 is D5; C4 between them stays empty.
      sheet.CreateRow(2).CreateCell(1).SetCellValue(2.5);
      sheet.CreateRow(4).CreateCell(3).SetCellValue("text");
      book.CreateSheet("b");
      book.CreateSheet("C");
      string stPath = FilePath(stName);
      using (FileStream fs = File.Create(stPath)) book.Write(fs);
      return stPath;
    }

    /// <summary>
    /// Bijective base 26: 27 = 1×26+1 gives AA, 702 = 26×26+26 gives ZZ, and one more rolls over to
    /// AAA.
    /// </summary>
    [Theory]
    [InlineData(1, "A")]
    [InlineData(26, "Z")]
    [InlineData(27, "AA")]
    [InlineData(28, "AB")]
    [InlineData(52, "AZ")]
    [InlineData(702, "ZZ")]
    [InlineData(703, "AAA")]
    [InlineData(16384, "XFD")]
    public void GetColName_GivesExcelColumnLetters(int iColumn, string stExpected)
    {
      Assert.Equal(stExpected, ExcelColumn.GetColName(iColumn));
    }

    [Fact]
    public void WriterPool_WritesEachValueInItsRowAndColumn()
    {
      // ExcelNet's 1-based (row, column) pairs (1,1), (1,3) and (2,2) land at NPOI's (0,0), (0,2)
      // and (1,1); column 1 of row 2 is never written and stays absent.
      string stPath = FilePath("out.xlsx");
      using (ExcelWriterPool pool = new ExcelWriterPool())
      {
        Assert.True(pool.CreateNewFile(stPath));
        pool.AddRow();
        Assert.True(pool.AddCell(1, "a"));
        pool.AddCell(3, "c");
        pool.AddRow();
        pool.AddCell(2, "b");
        pool.Close();
      }
      ISheet sheet = Load(stPath).GetSheetAt(0);
      Assert.Equal("a", Cell(sheet, 0, 0));
      Assert.Equal("c", Cell(sheet, 0, 2));
      Assert.Equal("b", Cell(sheet, 1, 1));
      Assert.Null(Cell(sheet, 1, 0));
    }

    [Fact]
    public void WriterPool_CellBeforeAnyRowGoesToRowOneAndColumnBelowOneToColumnOne()
    {
      string stPath = FilePath("first.xlsx");
      // Without the pool, a cell written before any AddRow goes to row 1, and column 0 is written
      // to column A.
      ExcelWriterObject writer = new ExcelWriterObject();
      Assert.True(writer.CreateNewFile(stPath));
      writer.AddCell(0, "x");
      writer.AddRow();
      writer.AddCell(2, "y");
      writer.Close();
      ISheet sheet = Load(stPath).GetSheetAt(0);
      Assert.Equal("x", Cell(sheet, 0, 0));
      Assert.Equal("y", Cell(sheet, 1, 1));
    }

    [Theory]
    [InlineData("a.xlsx", true)]
    [InlineData("b.XLSX", true)]
    [InlineData("c.xls", false)]
    [InlineData("d.dat", false)]
    public void WriterPool_OnlyXlsxExtensionGivesOpenXml(string stName, bool bXlsx)
    {
      // The extension check ignores case, so b.XLSX is written as .xlsx; .xls and any other
      // extension give the binary HSSF format.
      ExcelWriterPool pool = new ExcelWriterPool();
      pool.CreateNewFile(FilePath(stName));
      pool.AddCell(1, "v");
      pool.Close();
      IWorkbook book = Load(FilePath(stName));
      Assert.Equal(bXlsx, book is XSSFWorkbook);
      Assert.Equal("v", Cell(book.GetSheetAt(0), 0, 0));
    }

    [Theory]
    [InlineData("text.xlsx")]
    [InlineData("text.xls")]
    public void WriterPool_TextColumnsKeepValuesAsTypedAndReadOnlyProtects(string stName)
    {
      string stPath = FilePath(stName);
      ExcelWriterPool pool = new ExcelWriterPool();
      // The 2 gives the first two columns the text format "@", so "007" stays text in column 1 but
      // becomes the number 7 in column 3; true protects the sheet. Only XSSFSheet can validate the
      // password, so .xls checks just the flag.
      Assert.True(pool.CreateNewFile(stPath, 2, true));
      pool.AddCell(1, "007");
      pool.AddCell(3, "007");
      pool.Close();
      ISheet sheet = Load(stPath).GetSheetAt(0);
      Assert.Equal("@", sheet.GetColumnStyle(1).GetDataFormatString());
      Assert.True(sheet.GetColumnStyle(2) == null || sheet.GetColumnStyle(2).GetDataFormatString() != "@");
      Assert.Equal("007", sheet.GetRow(0).GetCell(0).StringCellValue);
      Assert.Equal(7, sheet.GetRow(0).GetCell(2).NumericCellValue);
      Assert.True(sheet.Protect);
      if (sheet is XSSFSheet) Assert.True(((XSSFSheet)sheet).ValidateSheetPassword("<SHEET_PROTECT_PASSWORD>"));
    }

    [Fact]
    public void WriterPool_KeepsSeveralFilesByNameAndActsOnTheCurrentOneWithoutName()
    {
      // Calls without a name act on the current file, the one last created. Close() closes b and
      // leaves no current file, so a nameless AddCell fails while a stays open until Close(stA)
      // writes it; Dispose writes whatever is still open.
      string stA = FilePath("a.xlsx"), stB = FilePath("b.xlsx");
      ExcelWriterPool pool = new ExcelWriterPool();
      Assert.False(pool.CreateNewFile(""));
      Assert.True(pool.CreateNewFile(stA));
      Assert.True(pool.CreateNewFile(stB));
      Assert.True(pool.AddCell(1, "to a", stA));
      Assert.True(pool.AddCell(1, "to b"));
      Assert.True(pool.FileIsOpen(stA));
      Assert.False(pool.FileIsOpen(FilePath("other.xlsx")));
      Assert.Equal("", pool.GetErrMsg(stA));
      pool.Close();
      Assert.False(pool.FileIsOpen());
      Assert.False(pool.AddCell(1, "nowhere"));
      Assert.True(pool.FileIsOpen(stA));
      pool.Close(stA);
      Assert.False(pool.FileIsOpen(stA));
      Assert.Equal("to a", Cell(Load(stA).GetSheetAt(0), 0, 0));
      Assert.Equal("to b", Cell(Load(stB).GetSheetAt(0), 0, 0));
      Assert.True(pool.CreateNewFile(stA));
      pool.AddCell(1, "again");
      pool.Dispose();
      Assert.False(pool.FileIsOpen(stA));
      Assert.Equal("again", Cell(Load(stA).GetSheetAt(0), 0, 0));
    }

    [Fact]
    public void ReaderPool_ReadsSheetsLastUsedRowAndColumnAndValues()
    {
      string stPath = MakeBook("in.xlsx");
      ExcelReaderPool pool = new ExcelReaderPool();
      Assert.True(pool.OpenFile(stPath, FilePath("read.log")));
      Assert.True(pool.FileIsOpen(stPath));
      Assert.Equal(3, pool.GetSheets());
      Assert.True(pool.OpenList(1));
      Assert.Equal("A", pool.GetSheetName());
      // GetRows and GetColumns give the last used row and column, 5 and 4 from D5, not counts of
      // used ones; an empty or out-of-range cell reads as "". 2.5 is formatted in the current
      // culture on both sides.
      Assert.Equal(5, pool.GetRows());
      Assert.Equal(4, pool.GetColumns());
      Assert.Equal(2.5.ToString(), pool.GetValue(3, 2));
      Assert.Equal("text", pool.GetValue(5, 4, stPath));
      Assert.Equal("", pool.GetValue(4, 3));
      Assert.Equal("", pool.GetValue(0, 1));
      Assert.True(pool.OpenList(2));
      Assert.Equal("b", pool.GetSheetName());
      // Sheet numbers run from 1 to GetSheets(); 0 and 4 are refused.
      Assert.False(pool.OpenList(0));
      Assert.False(pool.OpenList(4));
      Assert.StartsWith("OpenList File " + stPath + " List 4;ERROR", pool.GetErrMsg());
      pool.Close();
      Assert.False(pool.FileIsOpen(stPath));
      Assert.Equal(0, pool.GetSheets());
      Assert.True(pool.OpenFile(stPath));
      pool.Dispose();
      Assert.False(pool.FileIsOpen(stPath));
    }

    [Fact]
    public void ReaderPool_FileThatCannotBeOpenedIsLoggedInCodePage1251()
    {
      // A missing file and a non-workbook each fail and add one log line, read back in code page
      // 1251 so the Cyrillic name compares; the test never creates the log subdirectory.
      string stPath = FilePath("отчёт.xlsx"), stLog = FilePath("log/read.log");
      ExcelReaderPool pool = new ExcelReaderPool();
      Assert.False(pool.OpenFile(stPath, stLog));
      Assert.False(pool.FileIsOpen(stPath));
      File.WriteAllText(stPath, "not a workbook");
      Assert.False(pool.OpenFile(stPath, stLog));
      string[] lines = File.ReadAllLines(stLog, Encoding.GetEncoding(1251));
      Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d;OpenFile " + System.Text.RegularExpressions.Regex.Escape(stPath) + ";ERROR .+", lines[0]);
      Assert.Equal(2, Array.FindAll(lines, l => l.Contains(";OpenFile " + stPath + ";ERROR ")).Length);
      ExcelReaderObject reader = new ExcelReaderObject();
      reader.m_stLogFileName = stLog;
      Assert.False(reader.OpenFile(stPath));
      Assert.StartsWith("OpenFile " + stPath + ";ERROR ", reader.ErrMsg);
    }

    [Theory]
    [InlineData("copy.xls", true, "pw", true)]
    [InlineData("copy.xlsx", true, "pw", true)]
    [InlineData("copy.XLSX", true, "", false)]
    [InlineData("copy.xls", false, "pw", false)]
    public void ReaderPool_SaveAsWritesFormatByExtensionAndProtectsFirstSheet(string stName, bool bReadOnly, string stPassword, bool bProtected)
    {
      ExcelReaderPool pool = new ExcelReaderPool();
      pool.OpenFile(MakeBook("in.xlsx"), FilePath("save.log"));
      // copy.XLSX does not end in .xls, so it stays .xlsx. Only the first sheet is protected, and
      // only when read-only is asked with a non-empty password.
      Assert.True(pool.SaveAs(FilePath(stName), bReadOnly, stPassword));
      pool.Close();
      IWorkbook book = Load(FilePath(stName));
      Assert.Equal(stName.EndsWith(".xls"), book is HSSFWorkbook);
      Assert.Equal(new[] { "A", "b", "C" }, new[] { book.GetSheetName(0), book.GetSheetName(1), book.GetSheetName(2) });
      Assert.Equal("text", Cell(book.GetSheetAt(0), 4, 3));
      Assert.Equal(bProtected, book.GetSheetAt(0).Protect);
      Assert.False(book.GetSheetAt(1).Protect);
      if (bProtected && book is XSSFWorkbook) Assert.True(((XSSFSheet)book.GetSheetAt(0)).ValidateSheetPassword(stPassword));
    }

    [Fact]
    public void ReaderPool_SaveAsWithEmptyNameSavesInPlace()
    {
      string stPath = MakeBook("in.xlsx");
      ExcelReaderPool pool = new ExcelReaderPool();
      pool.OpenFile(stPath, FilePath("save.log"));
      // Deleting the source first shows that SaveAs("") rewrote the opened path; after Close no
      // file is open, so SaveAs fails.
      File.Delete(stPath);
      Assert.True(pool.SaveAs(""));
      pool.Close();
      Assert.Equal("text", Cell(Load(stPath).GetSheetAt(0), 4, 3));
      Assert.False(pool.SaveAs(FilePath("none.xlsx")));
    }

    private static string Printed(Func<bool> print, bool bExpected)
    {
      // Console.Out is process-wide, so finally restores it even when the assertion fails; \r is
      // dropped so that expectations use \n.
      TextWriter stdout = Console.Out;
      StringWriter output = new StringWriter();
      Console.SetOut(output);
      try
      {
        Assert.Equal(bExpected, print());
      }
      finally
      {
        Console.SetOut(stdout);
      }
      return output.ToString().Replace("\r", "");
    }

    [Fact]
    public void ReaderPool_PrintOpensTheFileAndPrintsEverySheet()
    {
      string stPath = MakeBook("print.xlsx");
      ExcelReaderPool pool = new ExcelReaderPool();
      string stOutput = Printed(() => pool.Print("", "", 0, stPath, FilePath("print.log")), true);
      Assert.Equal("Printed sheet A: 1 copies on printer (default)\nPrinted sheet b: 1 copies on printer (default)\n"
        + "Printed sheet C: 1 copies on printer (default)\n", stOutput);
      Assert.True(pool.FileIsOpen(stPath));
    }

    [Fact]
    public void ReaderPool_PrintsListedSheetsOnAnotherPrinterAndPutsTheDefaultBack()
    {
      ExcelReaderPool pool = new ExcelReaderPool();
      pool.OpenFile(MakeBook("print.xlsx"), FilePath("print.log"));
      string stOutput = Printed(() => pool.Print("\\\\srv\\P'1", "a; B;", 2), true);
      Assert.Equal("Default printer: \\\\srv\\P'1\nPrinted sheet A: 2 copies on printer \\\\srv\\P'1\n"
        + "Printed sheet b: 2 copies on printer \\\\srv\\P'1\nDefault printer: \n", stOutput);
      pool.Close();
      Assert.Equal("", Printed(() => pool.Print(), false));
    }
  }
}
