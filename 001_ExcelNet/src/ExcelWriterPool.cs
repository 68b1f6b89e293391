using System;
using System.Collections.Generic;

namespace ExcelNet
{
  /// <summary>
  /// Класс для работы с пулом Excel-файлов, из которых в данный момент работаем с одним
  /// </summary>
  public class ExcelWriterPool : IDisposable
  {
    /// <summary>
    /// Конструктор - инициализация
    /// </summary>
    public ExcelWriterPool()
    {
      // Включить обработку ошибок 'Вызов отклонен вызываемым'
      try
      {
        // Register throws on a non-STA thread; the pool then works without retrying rejected
        // calls.
        OleMessageFilter.Register();
      }
      catch
      {
      }

      ExcelWriterObjectList.Clear();
      m_CurrentExcelWriterObject = null;
      m_stCurrentFileName = "";
    }

    /// <summary>
    /// Освобождение памяти объема  для класса из пула
    /// </summary>
    public void Release()
    {
      Dispose();
    }

    /// <summary>
    /// Освобождение памяти объема  для класса из пула
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);  // Не вызывать деструктор
    }


    /// <summary>
    /// Вспомогательный метод для множественного освобождения памяти в дочерних классах
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Будьте осторожны , что метод Dispose может быть вызван несколько раз
      if (disposing)
      {
        // Files still in the list are closed, and so saved, before the message filter is revoked.
        // Revoke acts on the calling thread, and a repeated call just registers no filter again.
        foreach (string stFileName in new List<string>(ExcelWriterObjectList.Keys))
          Close(stFileName);
        try
        {
          // Отключить обработку ошибок 'Вызов отклонен вызываемым'
          OleMessageFilter.Revoke();
        }
        catch
        {
        }
      }
    }

    // Создание нового файла
    /// <summary>
    /// Создать новый Excel-файл
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <param name="iColumns">Количество колонок, создать The column format as "Text" iColumns > 0</param>
    /// <param name="bReadOnly">Создать в 'Доступном для чтения' : unable to modify column format </param>
    /// <returns>True при успехе</returns>
    public bool CreateNewFile(string stFileName, int iColumns = 0, bool bReadOnly = false)
    {
      ExcelWriterObject ExcelElement = null;
      if (string.IsNullOrEmpty(stFileName)) return false;

      // Закрыть файл , если стоял открытым
      Close(stFileName);

      // Any file open under this name was closed just above, so Add cannot meet a duplicate key.
      // On failure the new object is dropped and the current file stays unchanged, unless it had
      // this name.
      try
      {
        // Создать новый файл
        ExcelElement = new ExcelWriterObject();

        if (ExcelElement.CreateNewFile(stFileName, iColumns, bReadOnly))
        {
          // Keys match by exact, case-sensitive string; the new file becomes current.
          ExcelWriterObjectList.Add(stFileName, ExcelElement);
          m_CurrentExcelWriterObject = ExcelElement;
          m_stCurrentFileName = stFileName;
          return true;
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Закрыть Excel-файл
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    public void Close(string stFileName = "")
    {
      ExcelWriterObject ExcelElement = GetObject(stFileName);
      if (ExcelElement != null)
      {
        ExcelElement.Close();
        try
        {
          // An empty name means the current file, so its key is taken from m_stCurrentFileName.
          ExcelWriterObjectList.Remove(string.IsNullOrEmpty(stFileName) ? m_stCurrentFileName : stFileName);
        }
        catch
        {
        }
      }
      // Closing the current file, by name or by default, leaves no current file; calls without a
      // name then do nothing or return false until the next CreateNewFile.
      if (ExcelElement == m_CurrentExcelWriterObject)
      {
        m_CurrentExcelWriterObject = null;
        m_stCurrentFileName = "";
      }
    }

    /// <summary>
    /// Добавить строку
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    public void AddRow(string stFileName = "")
    {
      ExcelWriterObject ExcelElement = GetObject(stFileName);
      if (ExcelElement != null)
        ExcelElement.AddRow();
    }

    /// <summary>
    /// Добавить ячейку
    /// </summary>
    /// <param name="iCellNum">Целочисленный номер столбца</param>
    /// <param name="stValue">Вносимый текст</param>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <returns>True при успехе</returns>
    public bool AddCell(int iCellNum, string stValue, string stFileName = "")
    {
      ExcelWriterObject ExcelElement = GetObject(stFileName);
      if (ExcelElement != null)
        return ExcelElement.AddCell(iCellNum, stValue);
      return false;
    }

    /// <summary>
    /// Проверить, что Excel-файл был открыт
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <returns></returns>
    public bool FileIsOpen(string stFileName = "")
    {
      if (ExcelWriterObjectList.Count < 1) return false;
      ExcelWriterObject ExcelElement = GetObject(stFileName);
      return (ExcelElement != null);
    }

    /// <summary>
    /// Получить текст сообщения о последней ошибке
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <returns>Текст сообщения</returns>
    public string GetErrMsg(string stFileName = "")
    {
      ExcelWriterObject ExcelElement = GetObject(stFileName);
      if (ExcelElement == null) return "";
      return ExcelElement.ErrMsg;
    }

    /// <summary>
    /// Экземпляры класса , который открыт в данный момент
    /// </summary>
    private Dictionary<string, ExcelWriterObject> ExcelWriterObjectList =
      new Dictionary<string, ExcelWriterObject>();
    /// <summary>
    /// Указатель на экземпляр класса , который открыт в данный момент
    /// </summary>
    private ExcelWriterObject m_CurrentExcelWriterObject = null;
    /// <summary>
    /// Текущий созданный или открытый Excel-файл
    /// </summary>
    private string m_stCurrentFileName = "";

    /// <summary>
    /// Вспомогательный метод , для определения необходимого объекта
    /// </summary>
    /// <param name="stFileName">Имя Excel-файла</param>
    /// <returns>Искомый объект</returns>
    private ExcelWriterObject GetObject(string stFileName = "")
    {
      ExcelWriterObject ExcelElement;
      // An empty or null name selects the current file; an unknown name yields null.
      if (string.IsNullOrEmpty(stFileName))
        return m_CurrentExcelWriterObject;
      ExcelElement = null;
      try
      {
        ExcelWriterObjectList.TryGetValue(stFileName, out ExcelElement);
      }
      catch
      {
      }
      return ExcelElement;
    }
  }
}
