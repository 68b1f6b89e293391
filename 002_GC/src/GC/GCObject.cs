using System;

namespace GC
{
    /// <summary>
    /// 地理编码点数据
    /// </summary>
    public class GCPoint
    {
        /// <summary>
        /// 点名称
        /// </summary>
        public string PointName = string.Empty;
        /// <summary>
        /// 点级别
        /// </summary>
        public string PointType = "0";
        /// <summary>
        /// 中心宫x
        /// </summary>
        public string CX = "0";
        /// <summary>
        /// 中心宫y
        /// </summary>
        public string CY = "0";
        /// <summary>
        /// 国家坐标x
        /// </summary>
        public string GX = "0";
        /// <summary>
        /// 国家坐标y
        /// </summary>
        public string GY = "0";
        /// <summary>
        /// 图幅编号
        /// </summary>
        public string MapBar = string.Empty;
    }

    /// <summary>
    /// 道路估算号点数据
    /// </summary>
    public class GCLineNo
    {
        /// <summary>
        /// 估算号
        /// </summary>
        public int No = 0;
        /// <summary>
        /// 中心宫x
        /// </summary>
        public double CX = 0;
        /// <summary>
        /// 中心宫y
        /// </summary>
        public double CY = 0;
        /// <summary>
        /// 国家坐标x
        /// </summary>
        public double GX = 0;
        /// <summary>
        /// 国家坐标y
        /// </summary>
        public double GY = 0;
        /// <summary>
        /// 图幅编号
        /// </summary>
        public string MapBar;
    }

    /// <summary>
    /// 道路估算号数据
    /// </summary>
    public class GCLine
    {
        /// <summary>
        /// 道路名称
        /// </summary>
        public string RoadName;
        /// <summary>
        /// 奇数估算号点数量
        /// </summary>
        public int JCount = 0;
        /// <summary>
        /// 偶数估算号点数量
        /// </summary>
        public int OCount = 0;
        /// <summary>
        /// 奇数号码最小值
        /// </summary>
        public int JMin = 0;
        /// <summary>
        /// 奇数号码最大值
        /// </summary>
        public int JMax = 0;
        /// <summary>
        /// 偶数号码最小值
        /// </summary>
        public int OMin = 0;
        /// <summary>
        /// 偶数号码最大值
        /// </summary>
        public int OMax = 0;
        /// <summary>
        /// 奇数估算号对象数组
        /// </summary>
        public GCLineNo[] JLineNos;
        /// <summary>
        /// 偶数估算号对象数组
        /// </summary>
        public GCLineNo[] OLineNos;
    }

    /// <summary>
    /// 地理编码搜索结果数据
    /// </summary>
    public class GCResult
    {
        /// <summary>
        /// 搜索地址名
        /// </summary>
        public string PointName = string.Empty;
        /// <summary>
        /// 搜索结果地址级别
        /// </summary>
        public string PointType = "0";
        /// <summary>
        /// 搜索结果地址中心宫x
        /// </summary>
        public string CX = "0";
        /// <summary>
        /// 搜索结果地址中心宫y
        /// </summary>
        public string CY = "0";
        /// <summary>
        /// 搜索结果地址国家坐标x
        /// </summary>
        public string GX = "0";
        /// <summary>
        /// 搜索结果地址国家坐标y
        /// </summary>
        public string GY = "0";
        /// <summary>
        /// 搜索结果地址图幅编号
        /// </summary>
        public string MapBar = string.Empty;
    }

    /// <summary>
    /// 分词对象
    /// </summary>
    public class GCSplitWord
    {
        /// <summary>
        /// 地名
        /// </summary>
        public string KeyWord = string.Empty;
        /// <summary>
        /// 门牌号
        /// </summary>
        public int RdNum = 0;
        /// <summary>
        /// 地名级别
        /// IP:样式地图编辑器输入词语的级别
        /// Hash:样式众数据点地名精确 H1道路级别 H2图幅 H3地铁 H4公交  
        /// P1行政 P2权威机构 P3大型 P4商区 P5园区 P6交通 P7医疗 P8公共设施
        /// P9门址级地址 P10内插率门址级地址
        /// License:系统授权地址编号 L1:黄页地址编号 L2：高德地址编号
        /// </summary>
        public int PointLevel = 0;
        /// <summary>
        /// 国家坐标x
        /// </summary>
        public string GX = string.Empty;
        /// <summary>
        /// 国家坐标y
        /// </summary>
        public string GY = string.Empty;
    }
}
