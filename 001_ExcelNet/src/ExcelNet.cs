/*
 * Drives Excel through COM interop to open a workbook, read sheet sizes and cell text, save or
 * protect it, and print chosen sheets. ExcelReaderObject owns one Excel application and at most
 * one workbook; its COM references are filled by OpenFile, a sheet is chosen by OpenList, and
 * Close releases them all and quits Excel. ExcelReaderPool keys one reader per file name and
 * remembers the most recently opened one as current, so every call that is given an empty file
 * name acts on it. Errors are kept as a message per reader and appended to a log file rather than
 * thrown.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ExcelNet
{
	/// <summary>
	/// Sheet queries (GetRows, GetColumns, GetSheetName, GetValue) return 0 or "" until OpenFile
	/// and then OpenList have succeeded.
	/// </summary>
	public class ExcelReaderObject
	{
		/// <summary>
		/// Each COM object is held in its own field so Close can release every reference before
		/// quitting Excel.
		/// </summary>
		private Excel.Application m_ObjExcel = null;
		private Excel.Workbooks m_ObjWorkBooks = null;
		private Excel.Workbook m_ObjWorkBook = null;
		private Excel.Sheets m_ObjSheets = null;
		private Excel.Worksheet m_ObjSheet = null;
		/// <summary>
		/// Last error text; most public methods reset it on entry, and WriteLog falls back to it
		/// when given an empty message.
		/// </summary>
		private String m_stErrMsg = "";

		/// <summary>
		/// Name of the workbook now open; OpenFile compares it with the requested name to decide
		/// whether to reuse or close.
		/// </summary>
		private String m_stFileName = "";

		// FULL PATH
		public String m_stLogFileName = "";

		public ExcelReaderObject()
		{
			Clear();
		}
		/// <summary>
		/// Only drops the references without releasing them; Close calls it after the COM release
		/// is done.
		/// </summary>
		private void Clear()
		{
			m_ObjExcel = null;
			m_ObjWorkBooks = null;
			m_ObjWorkBook = null;
			m_ObjSheets = null;
			m_ObjSheet = null;
			m_stFileName = "";
		}
		/// <summary>
		/// An empty message logs the last error instead, and nothing is written when both are
		/// empty; any I/O failure is swallowed.
		/// </summary>
		public void WriteLog(String stMessage)
		{
			if (String.IsNullOrEmpty(stMessage)) stMessage = m_stErrMsg;
			if (String.IsNullOrEmpty(stMessage)) return;
			try
			{
				if (String.IsNullOrEmpty(m_stLogFileName))
				{
					// The default LOG folder sits beside the current directory, not inside it:
					// from …\App\bin the log becomes …\App\LOG\ExcelNet.log, and that path is kept
					// for later calls.
					string stDirectory = Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), "LOG");
					Directory.CreateDirectory(stDirectory);
					m_stLogFileName = Path.Combine(stDirectory, "ExcelNet.log");
				}
				else
				{
					try
					{
						string stDirectory = Path.GetDirectoryName(m_stLogFileName);
						if (!String.IsNullOrEmpty(stDirectory)) Directory.CreateDirectory(stDirectory);
					}
					catch { }
				}

				// The file is opened in append mode and closed on every call, with lines written
				// as "dd/MM/yyyy HH:mm:ss;message" in a fixed code page.
				StreamWriter sw = new StreamWriter(m_stLogFileName, true, Encoding.GetEncoding(1251));
				sw.WriteLine(String.Format("{0};{1}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), stMessage));
				sw.Close();
			}
			catch { }
		}
		public String ErrMsg
		{
			get { return m_stErrMsg; }
		}
		/// <summary>
		/// Returns true without reopening when the same name is already open; a different name
		/// first closes the current workbook and its Excel instance.
		/// </summary>
		public Boolean OpenFile(String stFileName)
		{
			m_stErrMsg = "";

			List<int> ExistProc = new List<int>();

			if (m_stFileName != stFileName) Close();

			if (m_ObjExcel == null || m_ObjWorkBooks == null || m_ObjWorkBook == null)
			{
				try
				{
					// Ids of EXCEL processes running before the new Application is created let the
					// failure path tell the new one apart.
					Process[] localByName = Process.GetProcessesByName("EXCEL");

					for (int i = 0; i < localByName.Length; i++)
					{
						var p = localByName[i];
						try
						{
							ExistProc.Add(p.Id);
						}
						catch { }
					}

					m_ObjExcel = new Excel.Application();
				}
				catch (Exception e)
				{
					//kill
					Process[] localByName = Process.GetProcessesByName("EXCEL");
					// Kills the first EXCEL process whose id was not in the snapshot, and only
					// that one because of the break.
					for (int i = 0; i < localByName.Length; i++)
					{
						var p = localByName[i];
						if (ExistProc.Contains(p.Id)) continue;
						p.Kill();
						break;
					}
					m_ObjExcel = null;

					m_stErrMsg = String.Format("OpenFile {0};ERROR {1}", stFileName, e.Message);
					WriteLog(m_stErrMsg);
					return false;
				}

				try
				{

					m_ObjWorkBooks = m_ObjExcel.Workbooks;
					// Every optional Open argument is passed as Type.Missing so Excel uses its own
					// defaults.
					m_ObjWorkBook = m_ObjExcel.Workbooks.Open(stFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
					m_ObjSheets = m_ObjWorkBook.Worksheets;
					m_stFileName = stFileName;
					return true;
				}
				catch (Exception e)
				{
					String stErrMsg = String.Format("OpenFile {0};ERROR {1}", stFileName, e.Message);
					WriteLog(stErrMsg);
					// Clear api COM object; Close clears the message, so it is set after.
					Close();
					m_stErrMsg = stErrMsg;
					return false;
				}
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// iListNum is 1-based as in the Excel Sheets collection; values below 1 return false
		/// without touching COM.
		/// </summary>
		public Boolean OpenList(Int32 iListNum)
		{
			m_stErrMsg = "";

			if (m_ObjExcel == null || m_ObjSheets == null || iListNum < 1) return false;

			try
			{
				m_ObjSheet = (Excel.Worksheet)m_ObjSheets[iListNum];
				return true;
			}
			catch (Exception e)
			{
				m_stErrMsg = String.Format("OpenList File {0} List {1};ERROR {2}", m_stFileName, iListNum, e.Message);
				WriteLog(m_stErrMsg);
				return false;
			}
		}
		public Int32 GetSheets()
		{
			if (m_ObjExcel == null || m_ObjSheets == null) return 0;

			return m_ObjSheets.Count;
		}
		public Int32 GetRows()
		{
			if (m_ObjExcel == null || m_ObjSheet == null) return 0;

			// UsedRange may start below row 1, so this gives the last used row number: a range
			// starting at row 3 with 5 rows yields 3 + 5 - 1 = 7.
			int iCount = m_ObjSheet.UsedRange.Row + m_ObjSheet.UsedRange.Rows.Count - 1;
			return iCount;
		}
		public Int32 GetColumns()
		{
			if (m_ObjExcel == null || m_ObjSheet == null) return 0;
			
			// Same arithmetic on columns: a used range starting at column 2 and 4 wide gives 5.
			int iCount = m_ObjSheet.UsedRange.Column + m_ObjSheet.UsedRange.Columns.Count - 1;
			return iCount;
		}
		public String GetSheetName()
		{
			if (m_ObjExcel == null || m_ObjSheet == null) return "";

			return m_ObjSheet.Name;
		}
		public String GetValue(Int32 iRowNum, Int32 iCellNum)
		{
			String result = "";
			if (m_ObjExcel == null || m_ObjSheet == null || iRowNum < 1 || iCellNum < 1) return "";

			try
			{
				// The address is the text from ExcelColumn.GetColName followed by the row number.
				string stMyRange = String.Format("{0}{1}", ExcelColumn.GetColName(iCellNum), iRowNum);
				Excel.Range theRange = ((Excel._Worksheet)m_ObjSheet).get_Range(stMyRange, Type.Missing);
				// Value2 is the raw cell value; an empty cell gives null, which Convert.ToString
				// turns into "".
				result = Convert.ToString(theRange.Value2);
			}
			catch (Exception e)
			{
				m_stErrMsg = String.Format("GetValue File {0} Row={1} Cell={2};ERROR {3}", m_stFileName, iRowNum, iCellNum, e.Message);
				WriteLog(m_stErrMsg);
			}
			return result;
		}
		/// <summary>
		/// An empty stNewFileName saves in place; otherwise the workbook is saved under the new
		/// name, which becomes the current name.
		/// </summary>
		public Boolean SaveAs(String stNewFileName,bool bReadOnly=false, String stProtectPassword="")
		{
			m_stErrMsg = "";

			if (m_ObjExcel == null || m_ObjWorkBook == null) return false;
			// DisplayAlerts off keeps Excel from showing prompts such as the overwrite
			// confirmation during the save.
			m_ObjExcel.DisplayAlerts = false;

			try
			{
				if (stNewFileName == "")
				{
					m_ObjWorkBook.Save();
					return true;
				}
				else
				{
					// Only the first sheet is protected, and only when read-only is requested with
					// a non-empty password.
					if (bReadOnly == true && !String.IsNullOrEmpty(stProtectPassword))
					{
						Excel.Worksheet List = (Excel.Worksheet)m_ObjWorkBook.Sheets[1];

						List.Protect(stProtectPassword, true, true, true, Type.Missing, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
					}

					String stExt = Path.GetExtension(stNewFileName).ToUpper();
					// "report.xlsx" (case-insensitive) is saved as Open XML; every other extension
					// uses xlWorkbookNormal.
					m_ObjWorkBook.SaveAs(stNewFileName,stExt == ".XLSX" ? Excel.XlFileFormat.xlOpenXMLWorkbook : Excel.XlFileFormat.xlWorkbookNormal,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Excel.XlSaveAsAccessMode.xlNoChange,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing);
					m_stFileName = stNewFileName;
					return true;
				}

			}
			catch (Exception)
			{
				// If SaveAs fails, a copy is written to the new name after marking the workbook
				// saved; m_stFileName is not changed on this path.
				try
				{
					m_ObjWorkBook.Saved=true ;
					m_ObjWorkBook.SaveCopyAs(stNewFileName);
					return true;
				}
				catch (Exception e)
				{
					m_stErrMsg = String.Format("SaveAs {0} as {1};ERROR {2}", m_stFileName, stNewFileName, e.Message);
					WriteLog(m_stErrMsg);
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the first installed printer whose settings report it as default, or "" when none
		/// does.
		/// </summary>
		private static string GetDefaultPrinterName()
		{
			foreach (string printer in PrinterSettings.InstalledPrinters)
			{
				PrinterSettings pSettings = new PrinterSettings();
				pSettings.PrinterName = printer;

				if (pSettings.IsDefaultPrinter)
					return printer;
			}

			return "";
		}

		public bool SetPrinterToDefault(string printer)
		{
			try
			{
				// Builds a WMI path for Win32_Printer, doubling backslashes and escaping quotes,
				// so \\srv\p1 becomes DeviceId='\\\\srv\\p1'.
				string wmiPrinterName = "win32_printer.DeviceId='" + (printer ?? "").Replace("\\", "\\\\").Replace("'", "\\'") + "'";
				ManagementObject NetPrinter = new ManagementObject(wmiPrinterName);

				ManagementBaseObject inputArgs = NetPrinter.InvokeMethod("SetDefaultPrinter", null, null);

				if (inputArgs == null)
				{
					return false;
				}

				// A ReturnValue of 0 gives true and any other value gives false; any exception,
				// such as an unknown printer, also gives false.
				int ret_val = Convert.ToInt32(inputArgs.Properties["ReturnValue"].Value);

				if (ret_val != 0)
					return false;
				else
					return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Prints the whole workbook, or only the sheets named in a semicolon list; iCopies of 0 or
		/// less leaves the copy count to Excel.
		/// </summary>
		public Boolean Print(String stPrinterName = "", String stSheetNameList = "", Int32 iCopies = 0)
		{
			m_stErrMsg = "";

			if (m_ObjExcel == null || m_ObjSheets == null) return false;

			// The default printer is read before any change so it can be restored afterwards.
			String PrinterName = GetDefaultPrinterName();

			string[] stSubList = null;
			string[] seperator = { ";" };
			List<String> splitSheetname = new List<string>();

			if (!String.IsNullOrEmpty(stPrinterName))
			{
				if (stPrinterName != PrinterName) // изменяем принтер по умолчанию
				{
					bool bRes_SetPrinterToDefault = SetPrinterToDefault(stPrinterName);
					if (!bRes_SetPrinterToDefault)
					{
						m_stErrMsg = String.Format("Print;ERROR Невозможно установить принтер по умолчанию {0}", stPrinterName);
						WriteLog(m_stErrMsg);
						return false;
					}
				}
			}

			if (!String.IsNullOrEmpty(stSheetNameList))
			{
				stSubList = stSheetNameList.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
				// "Sheet1; ;summary" yields SHEET1 and SUMMARY; the blank entry is dropped, and
				// names are upper-cased so they match sheet names case-insensitively.
				for (int i = 0; i < stSubList.Count(); i++) if (stSubList[i].Trim() != "") splitSheetname.Add(stSubList[i].ToUpper().Trim());
			}

			try
			{
				if (splitSheetname.Count < 1)
				{
					// With no names given, the Sheets collection prints in one call.
					m_ObjSheets.PrintOut(Type.Missing, Type.Missing, iCopies > 0 ? iCopies : Type.Missing, Type.Missing, String.IsNullOrEmpty(stPrinterName) ? Type.Missing : stPrinterName, Type.Missing, Type.Missing, Type.Missing);
				}
				else
				{
					for (int i = 1; i <= m_ObjSheets.Count; i++)
					{
						Excel.Worksheet oSheet = (Excel.Worksheet)m_ObjSheets[i];
						if (splitSheetname.Count > 0)
						{
							if (!splitSheetname.Contains(oSheet.Name.ToUpper())) continue;
						}

						oSheet.PrintOut(Type.Missing, Type.Missing, iCopies > 0 ? iCopies : Type.Missing, Type.Missing, String.IsNullOrEmpty(stPrinterName) ? Type.Missing : stPrinterName, Type.Missing, Type.Missing, Type.Missing);
					}
				}
				// The previous default printer is put back after printing, and the catch block
				// restores it too.
				if (!String.IsNullOrEmpty(stPrinterName) && stPrinterName != PrinterName) SetPrinterToDefault(PrinterName);
				return true;
			}
			catch (Exception e)
			{
				m_stErrMsg = String.Format("Print {0} (printer {1});ERROR {2}", m_stFileName,String.IsNullOrEmpty(stPrinterName) ? PrinterName : stPrinterName, e.Message);
				WriteLog(m_stErrMsg);
				if (!String.IsNullOrEmpty(stPrinterName) && stPrinterName != PrinterName) SetPrinterToDefault(PrinterName);
				return false;
			}

		}
		/// <summary>
		/// Releases the workbook, sheets and application, quits Excel and resets the fields; a
		/// later OpenFile then starts a new Excel instance.
		/// </summary>
		public void Close()
		{
			m_stErrMsg = "";

			if (m_ObjExcel == null) return;

			try
			{
				if (m_ObjWorkBooks != null)
				{
					// ReleaseComObject returns the remaining count, so looping until 0 drops every
					// reference the wrapper holds.
					while (Marshal.ReleaseComObject(m_ObjWorkBooks) > 0)
					{
					}
					m_ObjWorkBooks = null;
				}
				if (m_ObjWorkBook != null)
				{
					while (Marshal.ReleaseComObject(m_ObjWorkBook) > 0)
					{
					}
					m_ObjWorkBook = null;
				}
				if (m_ObjSheets != null)
				{
					// Each sheet is fetched and released in turn; a failure is stored as the
					// message and the loop goes on to the next sheet.
					for (int i = 1; i <= m_ObjSheets.Count; i++)
					{
						try
						{
							GC();
							Marshal.ReleaseComObject(m_ObjSheets[i]);
						}
						catch (Exception e)
						{
							m_stErrMsg = e.Message;
						}
					}

					while (Marshal.ReleaseComObject(m_ObjSheets) > 0)
					{
					}
					m_ObjSheets = null;
				}
				m_ObjSheet = null;
				GC();
				// Quit comes after the other references are released and a collection has run, so
				// their wrappers are gone first.
				m_ObjExcel.Quit();
				while (Marshal.ReleaseComObject(m_ObjExcel) > 0)
				{
				}
				m_ObjExcel = null;
				GC();

			}
			catch (Exception e)
			{
				m_stErrMsg = String.Format("Close {0};ERROR {1}",m_stFileName,e.Message);
				WriteLog(m_stErrMsg);
			}

			// Runs even when the release threw, so the object is always left empty.
			Clear();
		}
		/// <summary>
		/// Two collect-and-wait rounds let finalizers run and then collect what they freed,
		/// releasing COM wrappers that are no longer referenced.
		/// </summary>
		public static void GC()
		{
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
	}
	/// <summary>
	/// Keeps one reader per file name plus a current reader; every method that is given an empty
	/// file name uses the current one.
	/// </summary>
	public class ExcelReaderPool : IDisposable
	{
		/// <summary>
		/// Keys use the default string comparer, so names differing only in case are separate
		/// entries.
		/// </summary>
		private Dictionary<String, ExcelReaderObject> ExcelReaderObjectList = new Dictionary<string, ExcelReaderObject> ();
		private ExcelReaderObject m_CurrentExcelReaderObject= null;
		private string m_stCurrentFileName="";
		public ExcelReaderPool()
		{
			try
			{
				// Registered once per pool and revoked in Dispose; failures are ignored.
				OleMessageFilter.Register();
			}
			catch { }

			ExcelReaderObjectList.Clear();
			m_CurrentExcelReaderObject = null;
			m_stCurrentFileName = "";
		}
		public void Release()
		{
			Dispose();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// The bulk of the clean-up code is implemented in Dispose(bool) 
		protected virtual void Dispose(bool disposing)
		{
			//Во избежании избыточных вызовов освобождения управляемых и неуправляемых ресурсов требуется вызывать его только при явном вызове Dispose().
			if (disposing)
			{
				// Every file still open is closed, so no Excel instance outlives the pool.
				foreach (String stFileName in ExcelReaderObjectList.Keys.ToList()) Close(stFileName);
				// Revoke pairs with the Register in the constructor, and its errors are ignored as
				// well.
				try
				{
					OleMessageFilter.Revoke();
				}
				catch { }
			}
		} 

		/// <summary>
		/// A failed OpenFile never adds its reader, so that message reaches only the log, not this
		/// method.
		/// </summary>
		public String GetErrMsg(String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return "";
				return oReaderObject.ErrMsg;
			}
			catch { }

			return "";
		}
		public Boolean OpenFile(String stFileName, String stLogFileName = "")
		{
			ExcelReaderObject oReaderObject = null;

			if (String.IsNullOrEmpty(stFileName)) return false;

			// Closing any existing entry first lets the following Add go through without a
			// duplicate-key error.
			Close(stFileName);

			try
			{
				oReaderObject = new ExcelReaderObject();
				if (!String.IsNullOrEmpty(stLogFileName)) oReaderObject.m_stLogFileName = stLogFileName;
				if (oReaderObject.OpenFile(stFileName))
				{
					// A successful open also makes this file the current one.
					ExcelReaderObjectList.Add(stFileName, oReaderObject);
					m_CurrentExcelReaderObject = oReaderObject;
					m_stCurrentFileName = stFileName;
					return true;
				}
			}
			catch { }
			return false;
		}
		public void Close(String stFileName = "")
		{
			ExcelReaderObject oReaderObject = GetObject(stFileName);
			if (oReaderObject != null)
			{
				oReaderObject.Close();
				try
				{
					// An empty name removes the current file's entry, matching what GetObject
					// returned.
					ExcelReaderObjectList.Remove(String.IsNullOrEmpty(stFileName) ? m_stCurrentFileName : stFileName);
				}
				catch { }
			}
			// Closing the current file clears the current reference; closing another file leaves
			// it as it was.
			if (oReaderObject == m_CurrentExcelReaderObject)
			{
				m_CurrentExcelReaderObject = null;
				m_stCurrentFileName = "";
			}
		}
		/// <summary>
		/// Like the getters below, it forwards to the chosen reader and returns false, 0 or "" when
		/// no reader is found or a call throws.
		/// </summary>
		public Boolean OpenList(Int32 iListNum , String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return false;
				return oReaderObject.OpenList(iListNum);
			}
			catch { }

			return false;
		}
		public Int32 GetSheets( String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return 0;
				return oReaderObject.GetSheets();
			}
			catch { }
			return 0;
		}
		public Int32 GetRows( String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return 0;
				return oReaderObject.GetRows();
			}
			catch { }
			return 0;
		}
		public Int32 GetColumns( String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return 0;
				return oReaderObject.GetColumns();
			}
			catch { }
			return 0;
		}
		public String GetSheetName( String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return "";
				return oReaderObject.GetSheetName();
			}
			catch { }
			return "";
		}
		public String GetValue(Int32 iRowNum ,Int32 iCellNum, String stFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return "";
				return oReaderObject.GetValue(iRowNum, iCellNum);
			}
			catch { }
			return "";
		}
		/// <summary>
		/// True only when a reader exists for the name, or for the current file when the name is
		/// empty.
		/// </summary>
		public Boolean FileIsOpen(String stFileName = "")
		{
			try
			{
				if (ExcelReaderObjectList.Count < 1) return false;
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				return oReaderObject != null;
			}
			catch { }
			return false;
		}
		public Boolean SaveAs(String stNewFileName, Boolean bReadOnly = false, String stProtectPassword = "" , String stFileName = "", String stLogFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null) return false;
				// A log path passed here is kept on the reader for later calls.
				if (!String.IsNullOrEmpty(stLogFileName)) oReaderObject.m_stLogFileName = stLogFileName;
				return oReaderObject.SaveAs(stNewFileName, bReadOnly, stProtectPassword);
			}
			catch { }
			return false;
		}
		/// <summary>
		/// When no reader is found for the name, the file is opened first and becomes current; an
		/// empty name with no current file fails in OpenFile.
		/// </summary>
		public Boolean Print(String stPrinterName = "", String stSheetNameList = "", Int32 iCopies = 0 , String stFileName = "", String stLogFileName = "")
		{
			try
			{
				ExcelReaderObject oReaderObject = GetObject(stFileName);
				if (oReaderObject == null)
				{
					if (!OpenFile(stFileName, stLogFileName)) return false;
					oReaderObject = GetObject(stFileName);
				}
				if (oReaderObject == null) return false;
				if (!String.IsNullOrEmpty(stLogFileName)) oReaderObject.m_stLogFileName = stLogFileName;
				return oReaderObject.Print(stPrinterName, stSheetNameList, iCopies);
			}
			catch { }
			return false;
		}

		/// <summary>
		/// An empty name returns the current reader; an unknown name returns null.
		/// </summary>
		private ExcelReaderObject GetObject(String stFileName = "")
		{
			ExcelReaderObject oReaderObject = null;

			if (String.IsNullOrEmpty(stFileName)) return m_CurrentExcelReaderObject;

			try
			{
				ExcelReaderObjectList.TryGetValue(stFileName, out oReaderObject);
			}
			catch { }

			return oReaderObject;
		}
	}
}
