using System;
using ExcelNet;

namespace ExcelNetExample
{
  /// <summary>
  /// ExcelNetExample.exe file.xlsx "a;b" "c;d": writes each argument after the file name as one row,
  /// cells split at ';', then reads the file back and prints its sheet name and rows.
  /// </summary>
  class Program
  {
    static int Main(string[] args)
    {
      if (args.Length < 1)
      {
        Console.WriteLine("usage: ExcelNetExample.exe file.xlsx \"a;b\" \"c;d\" ...");
        return 1;
      }
      string stFileName = args[0];

      using (ExcelWriterPool writer = new ExcelWriterPool())
      {
        if (!writer.CreateNewFile(stFileName))
        {
          Console.WriteLine("CreateNewFile failed: " + writer.GetErrMsg(stFileName));
          return 1;
        }
        for (int i = 1; i < args.Length; i++)
        {
          writer.AddRow();
          string[] cells = args[i].Split(';');
          for (int j = 0; j < cells.Length; j++) writer.AddCell(j + 1, cells[j]);
        }
        writer.Close();
      }

      using (ExcelReaderPool reader = new ExcelReaderPool())
      {
        if (!reader.OpenFile(stFileName) || !reader.OpenList(1))
        {
          Console.WriteLine("OpenFile failed: " + reader.GetErrMsg());
          return 1;
        }
        Console.WriteLine("Sheet: " + reader.GetSheetName());
        for (int iRow = 1; iRow <= reader.GetRows(); iRow++)
        {
          string[] cells = new string[reader.GetColumns()];
          for (int iColumn = 1; iColumn <= cells.Length; iColumn++) cells[iColumn - 1] = reader.GetValue(iRow, iColumn);
          Console.WriteLine(String.Join(";", cells));
        }
        reader.Close();
      }
      return 0;
    }
  }
}
