/*
 * xUnit tests of the GC geocoder for 上海, run against the shipped data folder copied into place
 * before each test. GeoCoding keeps its point and road tables in static fields, so each test
 * starts from a ReLoadData of fresh files, and appends to a data file or to the log cannot leak
 * into the next test.
 */
using System;
using System.IO;
using GC;
using Xunit;

namespace Tests
{
  public class GCTests
  {
    // Config reads C:\GeoCoding\: on Windows that folder, on Mono files of those names in the
    // current directory. The shipped folder is laid there, and the log emptied, before each test.
    private const string Folder = "C:\\GeoCoding\\";

    public GCTests()
    {
      // Overwriting each file undoes lines appended by an earlier test; deleting the log leaves
      // only this test's entries.
      foreach (string stFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GeoCoding")))
        File.Copy(stFile, Folder + Path.GetFileName(stFile), true);
      File.Delete(Folder + "上海log.txt");
      // The tables are static, so reloading here resets them for every GeoCoding instance.
      new GeoCoding().ReLoadData();
    }

    [Theory]
    [InlineData("上海p.txt")]
    [InlineData("上海l.txt")]
    public void LoadData_ReadsBothFilesAndFailsOnALineThatDoesNotDecode(string stFile)
    {
      GeoCoding geoCoding = new GeoCoding();
      Assert.True(geoCoding.LoadData());
      Assert.True(geoCoding.ReLoadData());
      Assert.Equal(6, GeoCoding.PointHashTable.Count);
      Assert.Equal(2, GeoCoding.LineHashTable.Count);
      // One line in either file that is not Base64 makes the whole reload fail.
      File.AppendAllText(Folder + stFile, "not base64!\n");
      Assert.False(geoCoding.ReLoadData());
    }

    [Fact]
    public void LoadData_SkipsARoadLineWithoutTheEndMarker()
    {
      // The appended road line lacks the closing $ that the sample line in the Security test ends
      // with; it is skipped, and the reload still succeeds.
      File.AppendAllText(Folder + "上海l.txt", Security.Encode("福州路|1%1%1%1&0&0&0&0&H51G001|0%0%0") + "\n");
      Assert.True(new GeoCoding().ReLoadData());
      Assert.Equal("9", new GeoCoding().GeocodingCS("上海", "南京东路51号").PointType);
    }

    [Theory]
    [InlineData("人民广场", "4", 121.4737, 31.2304)]
    [InlineData("南京东路100号", "9", 121.4832, 31.2386)]
    [InlineData("南京东路51号", "9", 121.4801, 31.2372)]
    [InlineData("南京东路75号", "10", 121.4827, 31.2375)]
    [InlineData("南京东路30号", "10", 121.4762 + 0.0048 * 28 / 58, 31.2380 + 0.0004 * 28 / 58)]
    [InlineData("南京东路5号", "10", 121.4765, 31.2368)]
    [InlineData("南京东路300号", "10", 121.4895, 31.2392)]
    public void GeocodingCS_PlacesNamesAndRoadNumbers(string stAddress, string stLevel, double dLng, double dLat)
    {
      GCResult result = new GeoCoding().GeocodingCS("上海", stAddress);
      Assert.Equal(stLevel, result.PointType);
      Assert.Equal(dLng, Convert.ToDouble(result.GX), 9);
      Assert.Equal(dLat, Convert.ToDouble(result.GY), 9);
    }

    [Theory]
    [InlineData("福州路10号", "福州路10", "福州路10--9\n")]
    [InlineData("九江路20号", "", "NoMatch-九江路20--##\n\t")]
    [InlineData("北京", "", null)]
    public void GeocodingCS_UnplacedRoadNumberIsLoggedAndNoPlaceWordGivesEmptyResult(string stAddress, string stName, string stLog)
    {
      // A road number that cannot be placed gives "0" for the level and the coordinates and
      // appends a line to 上海log.txt; an address with no place word writes no log.
      GCResult result = new GeoCoding().GeocodingCS("上海", stAddress);
      Assert.Equal("0", result.PointType);
      Assert.Equal("0", result.GX);
      Assert.Equal(stName, result.PointName);
      Assert.Equal(stLog, File.Exists(Folder + "上海log.txt") ? File.ReadAllText(Folder + "上海log.txt") : null);
    }

    [Theory]
    [InlineData("人民广场", "<matchlevel>4</matchlevel><address>人民广场</address><lng>121.4737</lng><lat>31.2304</lat>")]
    [InlineData("南京东路51号", "<matchlevel>9</matchlevel><address>南京东路51</address><lng>121.4801</lng><lat>31.2372</lat>")]
    [InlineData("", "<matchlevel>0</matchlevel><address></address><lng>0</lng><lat>0</lat>")]
    public void GeocodingXML_GivesTheResultAfterTheXmlDeclaration(string stAddress, string stExpected)
    {
      // The address element holds the matched name without 号; an empty address gives level 0 and
      // coordinates 0.
      Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><geocoding>" + stExpected + "</geocoding>",
        new GeoCoding().GeocodingXML("上海", stAddress));
    }

    [Theory]
    [InlineData("黄浦区人民广场", "人民广场", 4, 0)]
    [InlineData("黄浦区 南京东路100号3室", "南京东路", 9, 100)]
    [InlineData("南京东路", "南京东路", 6, 0)]
    public void GetSplitWord_GivesTheHighestLevelPlaceWord(string stAddress, string stWord, int iLevel, int iNumber)
    {
      // A leading district such as 黄浦区 and a trailing room such as 3室 leave the chosen word
      // unchanged; a bare road gives level 6 and number 0.
      GCSplitWord word = new SWord().GetSplitWord("上海", stAddress);
      Assert.Equal(stWord, word.KeyWord);
      Assert.Equal(iLevel, word.PointLevel);
      Assert.Equal(iNumber, word.RdNum);
    }

    [Fact]
    public void GetSplitWord_GivesNullWithoutAPlaceWord()
    {
      Assert.Null(new SWord().GetSplitWord("上海", "北京"));
    }

    [Fact]
    public void Security_RoundTripsAndGivesNullForTextThatIsNotBase64()
    {
      string stLine = "南京东路|6|1630.2|3420.6|121.4830|31.2378|H51G001$";
      Assert.Equal(stLine, Security.Decode(Security.Encode(stLine)));
      Assert.NotEqual(stLine, Security.Encode(stLine));
      // Decode gives null rather than an exception for text that is not Base64.
      Assert.Null(Security.Decode("not base64!"));
    }
  }
}
