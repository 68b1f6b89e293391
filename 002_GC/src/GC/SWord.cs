/*
 * Splits a free-form address into known place names by greedy longest-prefix matching against the
 * point table, then keeps the single word with the highest level. The house number is cut out
 * first: text before the first digit run is kept, and the digits become RdNum. A road word at
 * level 6 that comes with a positive house number is promoted to level 9, which tells GeoCoding to
 * match the number along the road. The constructor loads the data through GeoCoding if the point
 * table is empty.
 */
using System;
using System.Collections;

namespace GC
{
    /// <summary>
    /// 分词处理
    /// </summary>
    public class SWord
    {
        /// <summary>
        /// Refers to the shared point table as it was when this instance was built.
        /// </summary>
        private Hashtable SplitWordHashTable;
        private char[] NumberLetter = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        /// <summary>
        /// 构造函数
        /// </summary>
        public SWord()
        {
            GeoCoding gc = new GeoCoding();
            if (GeoCoding.PointHashTable.Count == 0)
            {
                gc.LoadData();
            }
            SplitWordHashTable = GeoCoding.PointHashTable; //关键字表
        }

        /// <summary>
        /// 从关键字对象表中查找输入语句的词组，并返回最大词组结果
        /// </summary>
        /// <param name="inputstr">地址语句</param>
        /// <returns></returns>
        public GCSplitWord GetSplitWord(string city, string inputstr)
        {
            ArrayList SWList = new ArrayList(); //词对象表

            string tmpstr;
            int RdNum = GetRdNum(inputstr, out tmpstr); //去除语句中的门牌号
            // The replacement runs once, so three spaces still leave an empty chunk; the while
            // loop skips it because its length is 0.
            tmpstr = tmpstr.Replace("  ", " ").Trim();

            //循环处理 去掉空格后的每一个语句
            foreach (string instr in tmpstr.Split(' '))
            {
                string tempinstr = instr;  //临时变量
                int inlength = tempinstr.Length;  //当前处理的语句长度
                int la = 0;
                // Each step takes the longest prefix of the remaining text that is a point name.
                // For example, with only AB known, ABCD tries ABCD, ABC and AB, records AB, and
                // continues with CD.
                while (inlength > 0)
                {
                    bool FindWord = false;

                    //循环遍历可能出出的所有关键字
                    for (la = 0; la < inlength; la++)
                    {
                        //取前xx位进行匹配
                        string tm = tempinstr.Substring(0, inlength - la);
                        if (SplitWordHashTable.ContainsKey(tm))
                        {
                            GCPoint point = (GCPoint)SplitWordHashTable[tm];

                            if (point.PointName == tm)
                            {
                                // 记录当前点名、点级别、国家坐标
                                GCSplitWord sw = new GCSplitWord();
                                sw.KeyWord = tm;
                                // Convert.ToInt32 throws if a stored point type is not numeric,
                                // which ends the whole split.
                                sw.PointLevel = Convert.ToInt32(point.PointType);
                                sw.GX = point.GX;
                                sw.GY = point.GY;
                                SWList.Add(sw);

                                // The rest has length la because the match had length inlength -
                                // la.
                                tempinstr = tempinstr.Substring(tm.Length, la);
                                inlength = la;
                                FindWord = true;
                                break;
                            }
                        }
                    }

                    //最后找不到关键字，则去掉当前语句的第一个字符
                    if (!FindWord)
                    {
                        // An unmatched first character is recorded at level 0 so it can never be
                        // chosen. One character is consumed each time, so the loop always ends.
                        GCSplitWord sw = new GCSplitWord();
                        sw.KeyWord = String.Empty + tempinstr[0];
                        sw.PointLevel = 0;
                        SWList.Add(sw);
                        tempinstr = tempinstr.Substring(1, inlength - 1);
                        inlength--;
                    }
                }
            }

            GCSplitWord Return = GetMaxPointLevelSplitWord(SWList);
            if (Return != null && Return.PointLevel == 6 && RdNum > 0)
            {
                Return.RdNum = RdNum;
                Return.PointLevel = 9;
            }
            return Return;
        }

        /// <summary>
        /// 输出数组中最大级别的分词结果，如果有相同级别的，则输出首次匹配到的
        /// </summary>
        /// <param name="swlist"></param>
        /// <returns></returns>
        private GCSplitWord GetMaxPointLevelSplitWord(ArrayList swlist)
        {
            // Only a strictly higher level replaces the current best, so ties keep the first word.
            // A list with nothing above level 0 yields null.
            int Maxlevel = 0;  //最大级别

            GCSplitWord MaxLevelSWord = null;

            //循环读取
            foreach (GCSplitWord sw in swlist)
            {
                if (sw.PointLevel > Maxlevel)
                {
                    Maxlevel = sw.PointLevel;
                    MaxLevelSWord = sw;
                }
            }

            return MaxLevelSWord;
        }

        /// <summary>
        /// 输出地址字符串中的门牌号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private int GetRdNum(string str, out string bstr)
        {
            // Example: X路12号 gives bstr "X路 " and returns 12, and text after the first digit run
            // is dropped. With no digits, bstr is the whole input and the result is 0. Too many
            // digits overflow Convert.ToInt32 and throw.
            string outstr = string.Empty;
            bstr = string.Empty;

            //循环语句中的所有字符，直到发现数字宇符
            while (str.Length > 0)
            {
                 if (IsNumberLetter(str[0]))
                    break;
                 else
                 {
                    bstr += str[0];
                    str = str.Substring(1, str.Length - 1);
                 }
            }

            if (str.Length > 0)
                bstr += " ";

            //循环语句中的所有字符，直到发现非数字宇符
            while (str.Length > 0 && IsNumberLetter(str[0]))
            {
                outstr += str[0];
                str = str.Substring(1, str.Length - 1);
            }

            if (outstr == string.Empty)
                outstr = "0";

            return Convert.ToInt32(outstr);
        }

        /// <summary>
        /// 判断字符是否数字字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsNumberLetter(char chr)
        {
            // Only ASCII 0 to 9 count, so full-width digits stay part of the name text.
            for (int i = 0; i < NumberLetter.Length; i++)
            {
                if (NumberLetter[i] == chr)
                    return true;
            }

            return false;
        }
    }
}
