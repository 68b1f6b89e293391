using System;

namespace GCExample
{
  /// <summary>
  /// Prints the geocoding XML of each address on the command line, for Shanghai.
  /// </summary>
  class Program
  {
    static void Main(string[] args)
    {
      GC.GeoCoding geoCoding = new GC.GeoCoding();
      foreach (string address in args)
        Console.WriteLine(geoCoding.GeocodingXML("上海", address));
    }
  }
}
