using System;

namespace ExcelNet
{
  /// <summary>
  /// Рассчитать буквенное обозначение колонки Excel по ее целочисленному номеру
  /// </summary>
  public class ExcelColumn
  {
    /// <summary>
    /// Рассчитать буквенное обозначение колонки Excel по ее целочисленному номеру
    /// </summary>
    /// <param name="iCellNum">Целочисленный номер столбца</param>
    /// <returns>"A" для 1, "AB" для 28</returns>
    public static string GetColName(int iCellNum)
    {
      byte BaseLetterASCII;
      Char ASCII;
      string stLetters = "";

      // Multiples of 26 end in Z, so their prefix is one less. For example, 52 gives iC 1 and
      // remainder 26, which is "AZ", and 28 gives "A" plus 2, which is "AB". The input is expected
      // to be 1 or more.
      int iC = iCellNum / 26;
      if (iCellNum == iC * 26) iC = iC - 1;
      if (iC > 0)
      {
        iCellNum = iCellNum - iC * 26;
        stLetters = stLetters + GetColName(iC);
      }

      BaseLetterASCII = Convert.ToByte(64 + iCellNum);
      ASCII = Convert.ToChar(BaseLetterASCII);
      stLetters = string.Format("{0}{1}", stLetters, ASCII);
      return stLetters;
    }
  }
}
