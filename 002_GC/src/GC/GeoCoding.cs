/*
 * Turns an address into coordinates using two tables, each read once into a static Hashtable:
 * named points keyed by name, and roads keyed by road name with odd and even house-number lists.
 * GeocodingCS and GeocodingXML pass the address to SWord, which loads the tables if needed and
 * picks the highest-level known word plus any house number. MyGeocodingCS first looks that word up
 * as a whole point name, then as a road, where it finds or interpolates the house number. Points
 * must load before roads, and most failures give a result with level "0" and coordinates "0".
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace GC
{
    public class GeoCoding
    {
        #region 变量定义
        /// <summary>
        /// Shared by every instance and by SWord. The loaders replace these objects with new
        /// Hashtables, so a reference taken before a reload keeps the old table.
        /// </summary>
        public static Hashtable PointHashTable;
        public static Hashtable LineHashTable;
        /// <summary>
        /// Full file paths, built from the configured data folder on the first constructor call and
        /// reused for the life of the process.
        /// </summary>
        private static string PointPath = string.Empty;
        private static string LinePath = string.Empty;
        #endregion
        #region 构造函数定义
        /// <summary>
        /// Creates each shared table only while it is still null, so later instances reuse data
        /// that is already loaded.
        /// </summary>
        public GeoCoding()
        {
            if (PointHashTable == null)
                PointHashTable = new Hashtable();

            if (LineHashTable == null)
                LineHashTable = new Hashtable();

            if (PointPath == string.Empty || LinePath == string.Empty)
            {
                PointPath = Config.GetDataFilePath() + "上海p.txt";
                LinePath = Config.GetDataFilePath() + "上海l.txt";
            }
        }
        #endregion
        #region 方法定义
        /// <summary>
        /// Reads the point file once. If the table already has entries it returns true without
        /// reading, and it returns false if the file does not exist. Each line is decrypted and
        /// must look like name|type|cx|cy|gx|gy|mapbar$, and anything after the first $ is dropped.
        /// </summary>
        private bool LoadPoint()
        {
            if (PointHashTable.Count > 0)
                return true;
            else if (!System.IO.File.Exists(PointPath))
                return false;

            string Context = string.Empty;

            try
            {
                // A fresh table means a partly read file never mixes with earlier data. On any
                // exception the catch clears it and returns false, so one bad line leaves no
                // points loaded.
                PointHashTable = new Hashtable();

                using (StreamReader srr = new StreamReader(PointPath, System.Text.Encoding.UTF8))
                {
                    while ((Context = srr.ReadLine()) != null)
                    {
                        // A line that is not valid base64 makes Decode return null, so Trim throws
                        // and the whole load fails through the catch.
                        Context = Security.Decode(Context).Trim();

                        if(Context.IndexOf("$") < 0 || Context == string.Empty)
                            continue;

                        Context = Context.Substring(0, Context.IndexOf("$"));
                        
                        // Fewer than seven |-separated fields throws IndexOutOfRangeException,
                        // which also fails the whole load.
                        string[] context = Context.Split('|');

                        GCPoint gcpoint = new GCPoint();
                        gcpoint.PointName = context[0].Trim();

                        gcpoint.PointType = context[1].Trim();
                        gcpoint.CX = context[2].Trim();
                        gcpoint.CY = context[3].Trim();
                        gcpoint.GX = context[4].Trim();
                        gcpoint.GY = context[5].Trim();
                        gcpoint.MapBar = context[6].Trim();

                        // When names repeat, the first line wins and later ones are ignored.
                        if (!PointHashTable.ContainsKey(gcpoint.PointName))
                            PointHashTable.Add(gcpoint.PointName, gcpoint);
                    }
                }
            }
            catch
            {
                PointHashTable.Clear();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the road file on the same once-only terms as LoadPoint. Each line is
        /// name|odd|even$, and each side is count%min%max%entries. Entries are separated by @, and
        /// each entry is No&amp;CX&amp;CY&amp;GX&amp;GY&amp;MapBar. For example, an odd side
        /// 2%1%3%A@B gives JCount 2, JMin 1, JMax 3, and two GCLineNo objects built from A and B in
        /// file order.
        /// </summary>
        private bool LoadLine()
        {
            if (LineHashTable.Count > 0)
                return true;
            else if (!System.IO.File.Exists(LinePath))
                return false;

            string Context = string.Empty;

            try
            {
                LineHashTable = new Hashtable();

                using (StreamReader srr = new StreamReader(LinePath, System.Text.Encoding.UTF8))
                {
                    while ((Context = srr.ReadLine()) != null)
                    {
                        Context = Security.Decode(Context).Trim();

                        // A line needs both a | and a $. Any conversion error or missing field
                        // throws and, through the catch, leaves the road table empty.
                        if (Context.IndexOf("|") < 0 || Context.IndexOf("$") < 0 || Context == string.Empty)
                            continue;

                        Context = Context.Substring(0, Context.IndexOf("$"));

                        string[] context = Context.Split('|');

                        GCLine gcline = new GCLine();
                        gcline.RoadName = context[0].Trim();

                        string[] jline = context[1].Trim().Split('%');

                        if (jline.Length > 0)
                        {
                            // A side with fewer than three %-separated parts throws at these
                            // conversions.
                            gcline.JCount = Convert.ToInt32(jline[0].Trim());
                            gcline.JMin = Convert.ToInt32(jline[1].Trim());
                            gcline.JMax = Convert.ToInt32(jline[2].Trim());

                            // Entries are read only when the count is positive. With a count of
                            // zero, JLineNos stays null, which MyGeocodingCS treats as no data for
                            // that side.
                            if (gcline.JCount > 0)
                            {
                                Context = jline[3].Trim();
                                GCLineNo[] glinenos = new GCLineNo[gcline.JCount];

                                string[] tmpcontext = Context.Split('@');
                                // The stated count, not the number of @ pieces, decides how many
                                // entries are read. Extra pieces are ignored, and too few pieces
                                // throw.
                                for (int i = 0; i < gcline.JCount; i++)
                                {
                                    string[] lineno = tmpcontext[i].Split('&');

                                    GCLineNo glineno = new GCLineNo();
                                    glineno.No = Convert.ToInt32(lineno[0].Trim());
                                    glineno.CX = Convert.ToDouble(lineno[1].Trim());
                                    glineno.CY = Convert.ToDouble(lineno[2].Trim());
                                    glineno.GX = Convert.ToDouble(lineno[3].Trim());
                                    glineno.GY = Convert.ToDouble(lineno[4].Trim());
                                    glineno.MapBar = lineno[5].Trim();

                                    glinenos[i] = glineno;
                                }

                                gcline.JLineNos = glinenos;
                            }
                        }
                        // The even side is parsed exactly like the odd side and fills OCount,
                        // OMin, OMax and OLineNos.
                        string[] oline = context[2].Trim().Split('%');
                        if (oline.Length > 0)
                        {

                            gcline.OCount = Convert.ToInt32(oline[0].Trim());
                            gcline.OMin = Convert.ToInt32(oline[1].Trim());
                            gcline.OMax = Convert.ToInt32(oline[2].Trim());

                            if (gcline.OCount > 0)
                            {
                                Context = oline[3].Trim();
                                GCLineNo[] glinenos = new GCLineNo[gcline.OCount];

                                string[] tmpcontext = Context.Split('@');
                                for (int i = 0; i < gcline.OCount; i++)
                                {
                                    string[] lineno = tmpcontext[i].Split('&');

                                    GCLineNo glineno = new GCLineNo();
                                    glineno.No = Convert.ToInt32(lineno[0].Trim());
                                    glineno.CX = Convert.ToDouble(lineno[1].Trim());
                                    glineno.CY = Convert.ToDouble(lineno[2].Trim());
                                    glineno.GX = Convert.ToDouble(lineno[3].Trim());
                                    glineno.GY = Convert.ToDouble(lineno[4].Trim());
                                    glineno.MapBar = lineno[5].Trim();

                                    glinenos[i] = glineno;
                                }

                                gcline.OLineNos = glinenos;
                            }
                        }

                        // As with points, the first line for a road name is kept.
                        if (!LineHashTable.ContainsKey(gcline.RoadName))
                            LineHashTable.Add(gcline.RoadName, gcline);
                    }
                }
            }
            catch
            {
                LineHashTable.Clear();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads points, then roads, and each loader skips a table that already has entries. Roads
        /// are not attempted if points fail.
        /// </summary>
        public bool LoadData()
        {
            try
            {
                if (LoadPoint())
                    return LoadLine();
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empties both tables so the once-only checks in the loaders no longer return early, then
        /// reads both files again in the same order.
        /// </summary>
        public bool ReLoadData()
        {
            try
            {
                PointHashTable.Clear();
                LineHashTable.Clear();

                if (LoadPoint())
                    return LoadLine();
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the XML reply. Only level 9 (a road with a house number) goes through
        /// MyGeocodingCS. Any other level is answered directly from the split word's own name,
        /// level and coordinates. A null split word throws here, and GeocodingXML then returns the
        /// no-result XML.
        /// </summary>
        private string MyGeocodingXML(string city, GCSplitWord mygcsplitword)
        {
            GCResult gcresult;
            if (mygcsplitword.PointLevel == 9)
            {
                gcresult = MyGeocodingCS(city, mygcsplitword);
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                           "<geocoding><matchlevel>" + gcresult.PointType + "</matchlevel>" +
                           "<address>" + gcresult.PointName + "</address>" +
                           "<lng>" + gcresult.GX + "</lng>" +
                           "<lat>" + gcresult.GY + "</lat></geocoding>";
            }
            else
            {
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                              "<geocoding><matchlevel>" + mygcsplitword.PointLevel.ToString() + "</matchlevel>" +
                              "<address>" + mygcsplitword.KeyWord + "</address>" +
                              "<lng>" + mygcsplitword.GX + "</lng>" +
                              "<lat>" + mygcsplitword.GY + "</lat></geocoding>";
            }
        }

        /// <summary>
        /// Resolves a split word in two stages: an exact point lookup, then a road lookup with
        /// house-number matching. PointType tells how the result was found: the stored point level,
        /// 9 for an exact house entry, 10 for an estimate, or "0" when nothing matched or the data
        /// could not load.
        /// </summary>
        private GCResult MyGeocodingCS(string city, GCSplitWord mygcsplitword)
        {
            GCResult gcresult = new GCResult();

            try
            {
                if (!LoadData())
                    return gcresult;

                // For level 9 the key is the keyword with the house number appended, so keyword K
                // and number 12 give K12. A house stored as its own point therefore wins over road
                // matching.
                if (mygcsplitword.PointLevel == 9)
                    gcresult.PointName = mygcsplitword.KeyWord + mygcsplitword.RdNum.ToString();
                else
                    gcresult.PointName = mygcsplitword.KeyWord;

                string key = gcresult.PointName.Trim();

                if (PointHashTable.ContainsKey(key))
                {
                    GCPoint gcpoint = (GCPoint)PointHashTable[key];
                    gcresult.PointType = gcpoint.PointType;
                    gcresult.GX = gcpoint.GX;
                    gcresult.GY = gcpoint.GY;
                    return gcresult;
                }
                else
                {
                    key = mygcsplitword.KeyWord;
                    if (LineHashTable.ContainsKey(key))
                    {
                        GCLine gcline = (GCLine)LineHashTable[key];
                        GCLineNo[] gclinenos;
                        // Even numbers use the even list, and odd numbers use the odd list. This
                        // includes 0 when the address had no number; that case ends up taking the
                        // first entry above 0 as an estimate.
                        if (mygcsplitword.RdNum % 2 == 0)
                            gclinenos = gcline.OLineNos;
                        else
                            gclinenos = gcline.JLineNos;

                        if (gclinenos == null || gclinenos.Length < 1)
                        {
                            MyLog.WriteLog(city, "NoMatch-" + mygcsplitword.KeyWord + mygcsplitword.RdNum);
                            return GetNoResultGCR();
                        }
                        else
                        {
                            double minrdnox = 0, minrdnoy = 0;
                            int minno = 0;
                            double maxrdnox = 0, maxrdnoy = 0;
                            int maxno = 0;
                            // Walks the list in stored order. Each entry below the wanted number
                            // overwrites the lower neighbour. An equal entry returns at once with
                            // level 9. The first larger entry becomes the upper neighbour and
                            // stops the walk. With entries 1, 5, 9 and number 7, this leaves lower
                            // 5 and upper 9.
                            for (int i = 0; i < gclinenos.Length; i++)
                            {
                                if (gclinenos[i].No < mygcsplitword.RdNum)
                                {
                                    minrdnox = gclinenos[i].GX;
                                    minrdnoy = gclinenos[i].GY;
                                    minno = gclinenos[i].No;
                                    continue;
                                }
                                else if (gclinenos[i].No == mygcsplitword.RdNum)
                                {
                                    gcresult.GX = gclinenos[i].GX.ToString();
                                    gcresult.GY = gclinenos[i].GY.ToString();
                                    gcresult.PointType = "9";
                                    return gcresult;
                                }
                                else
                                {
                                    maxrdnox = gclinenos[i].GX;
                                    maxrdnoy = gclinenos[i].GY;
                                    maxno = gclinenos[i].No;
                                    break;
                                }
                            }

                            // A neighbour number of 0 counts as not found. If only one side was
                            // found, its point is returned at level 10; for example, number 11
                            // with a last entry of 9 returns entry 9's point. If neither side was
                            // found, the request is logged and no result is returned.
                            if(minno == 0 || maxno == 0)
                            {
                                gcresult.PointType = "10";

                                if(minno != 0)
                                {
                                    gcresult.GX = minrdnox.ToString();
                                    gcresult.GY = minrdnoy.ToString();
                                }
                                else if (maxno != 0)
                                {
                                    gcresult.GX = maxrdnox.ToString();
                                    gcresult.GY = maxrdnoy.ToString();
                                }
                                else
                                {
                                    MyLog.WriteLog(city, mygcsplitword);
                                    return GetNoResultGCR();
                                }
                                return gcresult;
                            }

                            // When both neighbours exist, equal numbers return the lower point at
                            // level 9. Otherwise each axis is interpolated linearly. For example,
                            // lower 5 at GX 100, upper 9 at GX 140 and number 7 give 100 + 40 * 2
                            // / 4 = 120. The product is already a double, so the division does not
                            // truncate.
                            if (maxno == minno)
                            {
                                gcresult.GX = minrdnox.ToString();
                                gcresult.GY = minrdnoy.ToString();
                                gcresult.PointType = "9";
                                return gcresult;
                            }
                            else 
                            {
                                //當門牌號碼路內推算時 用等比例公式進行推算
                                double rdnox = (minrdnox) + (maxrdnox - minrdnox) * (mygcsplitword.RdNum - minno) / (maxno - minno);
                                gcresult.GX = rdnox.ToString();
                                double rdnoy = (minrdnoy) + (maxrdnoy - minrdnoy) * (mygcsplitword.RdNum - minno) / (maxno - minno);
                                gcresult.GY = rdnoy.ToString();
                                gcresult.PointType = "10";
                                return gcresult;
                            }
                        }
                    }
                    else
                    {
                        // A keyword found in neither table is logged and returned with its name
                        // but the default level and coordinates.
                        MyLog.WriteLog(city, mygcsplitword);
                        return gcresult;
                    }
                }
            }
            catch
            {
                // Any exception, including a failing log write, returns the result as filled so
                // far.
                return gcresult;
            }
        }

        /// <summary>
        /// Constructing SWord also loads the data files on first use. Exceptions from splitting,
        /// such as a house number too large for an int, give the no-result object.
        /// </summary>
        public GCResult GeocodingCS(string city, string address)
        {
            SWord sword;
            try
            {
                sword = new SWord();
                return MyGeocodingCS(city, sword.GetSplitWord(city, address));
            }
            catch
            {
                return GetNoResultGCR();
            }
        }

        public string GeocodingXML(string city, string address)
        {
            SWord sword;
            try
            {
                sword = new SWord();
                return MyGeocodingXML(city, sword.GetSplitWord(city, address));
            }
            catch
            {
                return GetNoResultXML();
            }
        }

        /// <summary>
        /// Returns a new default object each time (empty name, level "0", coordinates "0"), so
        /// callers may change it freely.
        /// </summary>
        private GCResult GetNoResultGCR()
        {
            return new GCResult();
        }

        /// <summary>
        /// Uses the same XML layout as MyGeocodingXML, filled with the default result's values.
        /// </summary>
        private string GetNoResultXML()
        {
            GCResult gcresult = GetNoResultGCR();
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                          "<geocoding><matchlevel>" + gcresult.PointType + "</matchlevel>" +
                          "<address>" + gcresult.PointName + "</address>" +
                          "<lng>" + gcresult.GX + "</lng>" +
                          "<lat>" + gcresult.GY + "</lat></geocoding>";
        }
        #endregion
    }
}
