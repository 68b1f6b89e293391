// STAND-IN for Windows' WMI, which this platform lacks (Mono's own System.Management throws
// NotImplementedException on InvokeMethod). It holds only what ExcelNet calls: SetDefaultPrinter on a
// win32_printer.DeviceId='...' object path takes that printer as the default, says so on standard
// output, and answers 0. Any other path or method throws, as WMI does for an object it lacks.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
  public class ManagementBaseObject
  {
    public readonly Dictionary<string, PropertyData> Properties = new Dictionary<string, PropertyData>();
  }

  public class PropertyData
  {
    public object Value;
  }

  public class ManagementObject
  {
    private readonly string m_stPath;

    public ManagementObject(string path) { m_stPath = path; }

    public ManagementBaseObject InvokeMethod(string methodName, object inParameters, object options)
    {
      Match match = Regex.Match(m_stPath, @"^win32_printer\.DeviceId='((?:[^\\']|\\.)*)'$", RegexOptions.IgnoreCase);
      if (!match.Success || methodName != "SetDefaultPrinter")
        throw new ArgumentException(String.Format("No method {0} on {1}", methodName, m_stPath));
      // The object path escapes \ and ' with a backslash.
      Console.WriteLine("Default printer: {0}", Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1"));
      ManagementBaseObject result = new ManagementBaseObject();
      result.Properties["ReturnValue"] = new PropertyData { Value = 0 };
      return result;
    }
  }
}
