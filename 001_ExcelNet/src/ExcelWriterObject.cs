using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Text;
using System.Globalization;

namespace ExcelNet
{
  /// <summary>
  /// Реализует класс для работы с одним Excel-файлом
  /// </summary>
  public class ExcelWriterObject
  {
    /// <summary>
    /// Конструктор. очищает класс
    /// </summary>
  public ExcelWriterObject()
    {
      Clear();
    }

    /// <summary>
    /// Очистить объект
    /// </summary>
    private void Clear()
    {
      m_ObjExcel = null;
      m_ObjWorkBook = null;
      m_ObjWorkSheet = null;
      m_stFileName = "";
      m_iRowNum = 0;
      m_iCellNum = 0;
    }

    /// <summary>
    /// Последнее сообщение ошибки
    /// </summary>
    public string ErrMsg
    {
      get
      {
        return m_stErrMsg;
      }
    }

    /// <summary>
    /// Записать текст в лог-файл
    /// </summary>
    /// <param name="stMessage">Пишущийся текст. Если не заполнен, то пишется последняя ошибка</param>
    public void WriteLog (string stMessage)
    {
      if (string.IsNullOrEmpty(stMessage))
        stMessage = m_stErrMsg;
      if (string.IsNullOrEmpty(stMessage)) return;
      try
      {
        string stDir;
        // Определить имя лог-файла , если его нет
        if (string.IsNullOrEmpty(m_stLogFileName))
        {
          // The default log goes in LOG beside the parent of the current directory, e.g.
          // ...\App\bin gives ...\App\LOG\ExcelNet.log.
          stDir = Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), "LOG");
          Directory.CreateDirectory(stDir);
          m_stLogFileName = Path.Combine(stDir, "ExcelNet.log");
        }
        else 
        {
          try
          {
            stDir = Path.GetDirectoryName(m_stLogFileName);
            if (!string.IsNullOrEmpty(stDir))
              Directory.CreateDirectory(stDir);
          }
          catch
          {
          }
        }
        // Appends in code page 1251, one line per call as "dd/MM/yyyy HH:mm:ss;message"; any
        // failure is swallowed, so logging never throws to the caller.
        StreamWriter sw = new StreamWriter(m_stLogFileName, true, Encoding.GetEncoding(1251));
        sw.WriteLine(string.Format("{0};{1}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss",
          CultureInfo.InvariantCulture), stMessage));
        sw.Close();
      }
      catch
      {
      }
    }

    private Microsoft.Office.Interop.Excel.Application m_ObjExcel = null; // Экземпляр Excel
    private Microsoft.Office.Interop.Excel.Workbook m_ObjWorkBook = null;      // Excel-файл
    private Microsoft.Office.Interop.Excel.Worksheet m_ObjWorkSheet = null;    // Лист Excel-файла

    private string m_stFileName = "";    // Имя Excel-файла
    private string m_stErrMsg = "";      // Последнее сообщение об ошибке
    private int m_iRowNum = 0;           // Текущая номер строки , начиная с 1
    private int m_iCellNum = 0;          // Текущий номер колонки , начиная с 1
    private bool m_bReadOnly = false;    // Признак создания файла для чтения

    private string m_stProtectPassword = "<SHEET_PROTECT_PASSWORD>";   // Пароль защиты от записи для файлов 'для чтения'

    public string m_stLogFileName = "";  // Имя лог-файла


    /// <summary>
    /// Создать новый Excel-файл
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <param name="iColumns">Количество колонок, создать The column format as "Text" iColumns > 0</param>
    /// <param name="bReadOnly">Создать в 'Доступном для чтения' : unable to modify column format </param>
    /// <returns>True при успехе</returns>
    public bool CreateNewFile(string stFileName, int iColumns = 0, bool bReadOnly = false)
    {
      List<int> ProcessList = new List<int>();
      if (m_stFileName != "")
        Close();
      m_stErrMsg = "";

      if (m_ObjExcel == null || m_ObjWorkBook == null || m_ObjWorkSheet == null)
      {
        // Ids of Excel processes already running are noted first so that, on failure, the process
        // started here can be told apart; reading Id may throw if a process has exited.
        foreach (Process P in Process.GetProcessesByName("EXCEL"))
        {
          try
          {
            ProcessList.Add(P.Id);
          }
          catch
          {
          }
        }

        try
        {
          m_ObjExcel = new Microsoft.Office.Interop.Excel.Application();
          m_ObjWorkBook = m_ObjExcel.Workbooks.Add();
          m_ObjWorkSheet = (Worksheet)m_ObjWorkBook.Worksheets[1];
        }
        catch (Exception e)
        {
          // Найти процесс и Убить процесс Excel , который мы запускали
          foreach (Process P in Process.GetProcessesByName("EXCEL"))
          {
            // The first Excel process not in the earlier list is taken as the one this call
            // started and is killed, so a failed start does not leave it running.
            if (ProcessList.Contains(P.Id))
            {
              continue;
            }
            P.Kill();
            break;
          }
          m_ObjExcel = null;
          m_stErrMsg = string.Format("CreateNewFile {0};ERROR {1}", 
            stFileName,
            e.Message);
          WriteLog(m_stErrMsg);
          return false;
        }
      }
      m_stFileName = stFileName;
      // Starts at -1; AddRow and AddCell lift it to 1, so the first row written is row 1 whether
      // or not AddRow is called first.
      m_iRowNum = -1;
      m_iCellNum = 0;
      m_bReadOnly = bReadOnly;
      // Set the column format for the whole sheet.
      if (iColumns > 0)
      {
        // Ограничение Excel
        if (iColumns > 16384) iColumns = 16384;
        try
        {
        // Columns are capped at 16384, the Excel limit. The "@" format makes the cells text, so
        // values are kept as typed. A failure here is logged, but the file still counts as
        // created.
        string stFCol = ExcelColumn.GetColName(iColumns);
        string stColName = string.Format("A:{0}", stFCol);
        Range wholeColumn = (Range)m_ObjWorkSheet.Columns[stColName, Type.Missing];
        wholeColumn.Clear();
        wholeColumn.NumberFormat = "@"; //"Text"
        }
        catch (Exception e)
        {
          m_stErrMsg = string.Format("CreateNewFile {0};ERROR Set text format to columns: {1}",
            stFileName,
            e.Message);
          WriteLog(m_stErrMsg);
        }
      }
      return true;
    }

    /// <summary>
    /// Добавить строку
    /// </summary>
    public void AddRow()
    {
      // A fresh object (-1 or 0) moves to row 1; the highest-column mark resets for the new row.
      if (++m_iRowNum <= 0) m_iRowNum = 1;
      m_iCellNum = 0;
    }

    /// <summary>
    /// Добавить ячейку
    /// </summary>
    /// <param name="iCellNum">Целочисленный номер столбца</param>
    /// <param name="stValue">Вносимый текст</param>
    /// <returns>True при успехе</returns>
    public bool AddCell(int iCellNum, string stValue)
    {
      if (m_ObjExcel == null || m_ObjWorkBook == null || m_ObjWorkSheet == null)
        return false;
      // A write before any AddRow goes to row 1, and a column below 1 goes to column 1; m_iCellNum
      // keeps the highest column written in this row.
      if (m_iRowNum <= 0) AddRow();
      if (iCellNum <= 0) iCellNum = 1;
      if (m_iCellNum < iCellNum) m_iCellNum = iCellNum;
      m_ObjWorkSheet.Cells[m_iRowNum, iCellNum] = stValue;
      return true;
    }

    /// <summary>
    /// Закрыть Excel-файл
    /// </summary>
    public void Close()
    {
      if (m_ObjExcel == null || m_ObjWorkBook == null || m_ObjWorkSheet == null)
        return;
      // Alerts are off so that SaveAs over an existing file and Close do not wait on a dialog.
      m_ObjExcel.DisplayAlerts = false;
      try
      {
        // An empty name saves the workbook in place; any other name is saved as a new file.
        if (m_stFileName == "")
        {
          // редактировался файл
          m_ObjWorkBook.Save();
        }
        else
        {
          // Only a .xlsx extension, in any case, gets the Open XML format; every other name is
          // saved in the older binary format.
          if (m_bReadOnly)
          {
            // Protection is applied before SaveAs so that it is stored in the file; the three true
            // flags protect drawing objects, contents and scenarios.
            m_ObjWorkSheet.Protect(m_stProtectPassword, true, true, true, Type.Missing, 
              Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
              Type.Missing, Type.Missing, Type.Missing, Type.Missing);
          }

          // Формат файла
          string stFormat = Path.GetExtension(m_stFileName).ToUpper();

          // создавался новый файл
          m_ObjWorkBook.SaveAs(m_stFileName,
            stFormat == ".XLSX" ? XlFileFormat.xlOpenXMLWorkbook
            : XlFileFormat.xlWorkbookNormal,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing,
            XlSaveAsAccessMode.xlNoChange,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }
        m_ObjWorkBook.Close(null, null, null);
        m_ObjExcel.Workbooks.Close();
      }
      catch (Exception e)
      {
        m_stErrMsg = string.Format("Close File {0} ;ERROR {1}", m_stFileName, e.Message);
        WriteLog(m_stErrMsg);
        try
        {
          // Marked saved so the following Close discards instead of saving again; SaveCopyAs
          // writes the content under the same name first.
          m_ObjWorkBook.Saved = true;
          m_ObjWorkBook.SaveCopyAs(m_stFileName);
          m_ObjWorkBook.Close(null, null, null);
          m_ObjExcel.Workbooks.Close();
        }
        catch (Exception e2)
        {
          m_stErrMsg = string.Format("Close File {0} ;ERROR {1}", m_stFileName, e2.Message);
          WriteLog(m_stErrMsg);
        }

      }
      try
      {
        // ReleaseComObject returns the remaining count, so each loop drops every reference the
        // wrapper holds, and Excel cannot exit while any remain. Errors are ignored so that Clear
        // always runs.
        while (Marshal.ReleaseComObject(m_ObjWorkBook) > 0)
        {
        }
        m_ObjWorkBook = null;
        while (Marshal.ReleaseComObject(m_ObjWorkSheet) > 0)
        {
        }
        m_ObjWorkSheet = null;
        GC();
        // Quit comes only after the workbook and sheet are released and collected; the application
        // object is released last.
        m_ObjExcel.Quit();
        while (Marshal.ReleaseComObject(m_ObjExcel) > 0)
        {
        }
        m_ObjExcel = null;
        GC();
      }
      catch
      {
      }
      Clear();
    }

    /// <summary>
    /// Принудительная сборка мусора
    /// </summary>
    public static void GC()
    {
      // The first pass queues finalizers of unreachable COM wrappers, the wait runs them, and the
      // second pass frees what they released.
      System.GC.Collect();
      System.GC.WaitForPendingFinalizers();
      System.GC.Collect();
      System.GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Имя файла или "", если показывается еще не записанный файл
    /// </summary>
    public string FileName
    {
      get
      {
        return m_stFileName;
      }
    }
  }
}
