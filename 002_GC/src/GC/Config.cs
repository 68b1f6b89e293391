/*
 * Finds the folder that holds the geocoding data and log files. It returns the text of the first
 * datafilepath element in a fixed config.xml, and falls back to the built-in folder if the file or
 * element is missing, the element is empty, or reading fails. Callers append file names straight
 * onto the result.
 */
using System;
using System.Xml;
using System.IO;

namespace GC
{
    public class Config
    {
        #region 方法定义
        public static string GetDataFilePath()
        {
            string path = "C:\\GeoCoding\\";
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                if (File.Exists("C:\\GeoCoding\\config.xml"))
                    doc.Load("C:\\GeoCoding\\config.xml");
                XmlNodeList nodeList = doc.GetElementsByTagName("datafilepath");
                foreach (System.Xml.XmlNode xnode in nodeList)
                {
                    path = xnode.FirstChild.Value;
                    break;
                }
            }
            catch
            {
                path = "C:\\GeoCoding\\";
            }

            return path;
        }
        #endregion
    }
}
