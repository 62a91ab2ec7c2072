/*
 * Holds process-wide static state: a lock-guarded table of export progress keyed by task GUID, the
 * central access token, a lazily loaded goods category name, and the platform ID enumeration used
 * to resolve platform codes. A task is expected to go add/update → polled by GetStockProgressDic →
 * removed once the front end has its result.
 */
namespace Torvoza.Kingshop.Api
{
    using Torvoza.Kingshop.Entity;
    using Torvoza.Kingshop.Entity.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Security;

    public static class CommonGlobal
    {
        /// <summary>
        /// 生成出单任务的字典，作用是保存出单进度(出单进度通过前台轮询此字典获得)
        /// key为生成任务的唯一Guid，Value为当前导出进度
        /// </summary>
        private static Dictionary<string, int> _stockProgressDic;

        /// <summary>
        /// 导出任务与前台轮询会同时读写字典，所有访问都在此锁内进行
        /// </summary>
        private static readonly object _stockProgressLock = new object();

        /// <summary>
        /// A plain auto-property that is not covered by _stockProgressLock.
        /// </summary>
        public static AccessToken CentralAccessToken { get; set; }

        /// <summary>
        /// An unknown GUID, or a call before any add, returns 0, which looks the same as a task
        /// that has made no progress.
        /// </summary>
        public static int GetStockProgressDic(string guid)
        {
            int progress = 0;
            lock (_stockProgressLock)
            {
                if (_stockProgressDic == null || _stockProgressDic.Count <= 0) return progress;
                _stockProgressDic.TryGetValue(guid, out progress);
            }

            return progress;
        }

        /// <summary>
        /// Creates the table on the first call and then inserts or overwrites; the last writer for
        /// a GUID wins.
        /// </summary>
        public static void AddOrUpdateStockProgressDic(string guid, int Count)//为字典添加一个key和进度,或者更新导出进度
        {
            lock (_stockProgressLock)
            {
                if (_stockProgressDic == null)
                {
                    _stockProgressDic = new Dictionary<string, int>
                                            {
                                                {guid, Count}
                                            };
                }
                else
                {
                    if (_stockProgressDic.ContainsKey(guid))
                    {
                        _stockProgressDic[guid] = Count;
                    }
                    else
                    {
                        _stockProgressDic.Add(guid, Count);
                    }
                }
            }
        }

        /// <summary>
        /// Removing an unknown GUID, or removing before the table exists, does nothing.
        /// </summary>
        public static void RemoveStockProgressDic(string guid)//前台获得导出结果后会调用此方法，避免字典越来越大
        {
            lock (_stockProgressLock)
            {
                if (_stockProgressDic == null || _stockProgressDic.Count <= 0) return;
                _stockProgressDic.Remove(guid);
            }
        }

        private static string _jdSendGoodsName;
        /// <summary>
        /// 配置的京东商品品类名（从数据库获取）
        /// </summary>
        public static string JDSendGoodsName
        {
            get
            {
                // After the first read the field is never blank, because a blank option falls back
                // to the default, so the database is read once per process; concurrent first reads
                // may each query it.
                if (String.IsNullOrWhiteSpace(_jdSendGoodsName))
                {
                    string jdSendGoodsName = new Torvoza.Kingshop.NewDal.KS2_Commons().GetOptionsData("KS2_JDSendGoodsName");
                    _jdSendGoodsName = String.IsNullOrWhiteSpace(jdSendGoodsName) ? "服饰，箱包皮具" //配置为空时，使用默认品类名
                          : jdSendGoodsName;
                }
                return _jdSendGoodsName;
            }
        }

        #region 20131120
        /// <summary>
        /// The values are stored PlatformIDs. Gaps such as 18–21 are not members, so Enum.IsDefined
        /// is false for them and GetApiInfo skips the attribute lookup for those IDs.
        /// </summary>
        public enum EKSPlatform
        {
            淘宝 = 1,
            京东 = 2,
            拍拍 = 3,
            一号店 = 4,
            优购 = 5,
            凡客 = 6,
            当当网 = 7,
            亚马逊 = 8,
            邮乐 = 9,
            库吧 = 10,
            微商城 = 11,
            聚美优品 = 12,
            苏宁 = 13,
            阿里巴巴 = 14,
            银泰 = 15,
            尚品 = 16,
            唯品会 = 17,
            京东到家 = 22,
            小红书 = 23,
            考拉 = 24,
            寺库 = 25,
            蘑菇街 = 26,
            唯品会OXO = 27,
            微选 = 28,
            拼多多 = 29,
            爱库存 = 30,
            得物 = 38,
        } 

        #endregion
    }
}
