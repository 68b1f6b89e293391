/*
 * Pairs a keyword string with a GCSplitWord through two plain get/set properties backed by private
 * fields, with no validation. Either value may be null, and each getter returns exactly what was
 * last assigned.
 */
using System;

namespace GC
{
    /// <summary>
    /// 分词所用的属性
    /// </summary>
    public class SWordClass
    {
        private string word;  //关键字
        private GCSplitWord splitword;  //分词

        /// <summary>
        /// 关键字
        /// </summary>
        public string Word
        {
            set 
            {
                word = value;
            }
            get 
            {
                return word;
            }
        }

        /// <summary>
        /// 分词
        /// </summary>
        public GCSplitWord SplitWord
        {
            set
            {
                splitword = value;
            }
            get
            {
                return splitword;
            }
        }
    }
}
