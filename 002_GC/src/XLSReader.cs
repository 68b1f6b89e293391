internal class XLSReader : System.IDisposable
{
  /// <summary>
  /// Static, so any instance's Dispose releases it for all.
  /// </summary>
  public static ExcelNet.ExcelReaderPool m_ExcelReaderObject = null;


  public XLSReader()
  {}

  private void ReleaseReaderPool()
  {
    if(m_ExcelReaderObject != null)
      m_ExcelReaderObject.Release();
    // Nulling the shared field makes a repeated Dispose skip Release.
    m_ExcelReaderObject = null;
  }

  protected virtual void Dispose(bool disposing)
  {
    if(disposing)
      ReleaseReaderPool();
  }

  public void Dispose()
  {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }
}
