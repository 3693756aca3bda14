using System;
using System.Drawing.Imaging;

namespace BelreRo
{
    /// <summary>
    /// 静载设备数据文件状态
    /// </summary>
    public struct JyFileStatus
    {
        /// <summary>
        /// 记录数
        /// </summary>
        public int RecordCount;
        /// <summary>
        /// 最大沉降
        /// </summary>
        public float MaxS;
        /// <summary>
        /// 实际最大加载量
        /// </summary>
        public float RealMaxLoad;
        /// <summary>
        /// 是否拟合卸载
        /// </summary>
        public short IsUnLoad;
        /// <summary>
        /// 是否有测试数据
        /// </summary>
        public short IsUnLoadZero;
        /// <summary>
        /// 是否负沉降
        /// </summary>
        public short IsNegativeS;
        /// <summary>
        /// 是否5分钟点
        /// </summary>
        public short IsFiveS;
        /// <summary>
        /// 是否有修改数据
        /// </summary>
        public short IsModifyData;
        /// <summary>
        /// 最后加载时间
        /// </summary>
        public DateTime LastLoadTime;
        /// <summary>
        /// 最后卸载时间
        /// </summary>
        public DateTime UnLoadTime;
        /// <summary>
        /// 最后记录时间
        /// </summary>
        public DateTime LastTime;
        /// <summary>
        /// 加载荷载总值
        /// </summary>
        public short IsForceData;
        /// <summary>
        /// 加载荷载分级
        /// </summary>
        public short IsForceGrade;
        /// <summary>
        /// 修改参数
        /// </summary>
        public short IsModifyParam;
    }
}
