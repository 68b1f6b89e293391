/// <summary>
/// Disposing any instance releases and clears the static reader pool, which all instances share.
/// </summary>
internal class XLSReader : System.IDisposable
{
  public static ExcelNet.ExcelReaderPool m_ExcelReaderPool = null;


  public XLSReader()
  {}

  private void ReleaseReaderPool()
  {
    if(m_ExcelReaderPool != null)
      m_ExcelReaderPool.Release();
    // Clearing the field means a second Dispose skips Release.
    m_ExcelReaderPool = null;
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
