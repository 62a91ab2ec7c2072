/*
 * Gathers the helpers shared by the platform API layer. They cover lenient conversion of database
 * values and Unix timestamps, and loading a shop's credentials into an ApiInfo with its platform
 * code resolved. They also sign and post form data over HTTP, turn platform error text into user
 * messages, compare stored receiver details with API data, and queue a statistics record after
 * each successful call. GetApiInfo and RefreshApiInfoKey read the same key and expiry columns, and
 * ConvertToDateTime parses the expiry values. The mutable state held here is the cached
 * CustomerName, plus the process-wide certificate callback that the static DoPost installs.
 */
namespace Torvoza.Kingshop.Api.Common
{
    using Torvoza.Core;
    using Torvoza.Kingshop.Api;
    using Torvoza.Kingshop.Api.Interface;
    using Torvoza.Kingshop.NewDal;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Net.Security;
    using Torvoza.ApiBusiness;
    using Top.Api.Parser;
    using Top.Api;
    using Torvoza.Kingshop.Entity.Central;
    using Torvoza.Kingshop.Entity;
    using System.Linq;
    using Torvoza.Kingshop.Commons;
    using Torvoza.Kingshop.Dal.KSCommon;
    using System.Reflection;

    public class Common
    {
        #region // 类型转换

        /// <summary>
        /// Null, DBNull and blank text return 0. Text that Convert.ToInt64 rejects, such as "12.5"
        /// or a value beyond the Int64 range, is caught and also returns 0, so a result of 0 does
        /// not prove the stored value was zero.
        /// </summary>
        public static long ConvertToInt64(object obj)
        {
            try
            {
                if ((obj == null || obj == System.DBNull.Value) ||
                    (obj.ToString().Trim() == "")) return 0;
                return Convert.ToInt64(obj.ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Null, DBNull or blank input returns null. Text with '+' at index 17, of the form
        /// yyyyMMddHHmmssfff+offset, goes to the fixed-width parser. Anything else goes through
        /// Convert.ToDateTime, which throws on unparsable text.
        /// </summary>
        public static DateTime? ConvertToDateTime(Object value)
        {
            String str = string.Empty;
            // str is assigned inside the condition only when value is non-null, and the branches
            // below test the trimmed text.
            if (value == null || value == DBNull.Value || String.IsNullOrEmpty(str = value.ToString().Trim()))
            {
                return default(DateTime?);
            }
            else if (str.IndexOf("+") == 17)
            {
                //方糖转换处理
                return ConvertToDateTimeSpe(str);
            }
            else
                return Convert.ToDateTime(value);
        }

        /// <summary>
        /// Reads the first 17 characters as year(4), month, day, hour, minute, second (2 each) and
        /// milliseconds (3). The '+' and the offset after it are ignored, so the result is the wall
        /// time as written, with DateTimeKind.Unspecified. The caller guarantees '+' at index 17,
        /// so the string is long enough for every Substring.
        /// </summary>
        private static DateTime ConvertToDateTimeSpe(String value)
        {
            int year, month, day, hour, min, second, millis;
            String yearStr = value.Substring(0, 4);
            String monthStr = value.Substring(4, 2);
            String dayStr = value.Substring(6, 2);
            String hourStr = value.Substring(8, 2);
            String minStr = value.Substring(10, 2);
            String secondStr = value.Substring(12, 2);
            String millisStr = value.Substring(14, 3);

            // A non-numeric field throws ArgumentException. Numeric but out-of-range fields, such
            // as month 13 or millisecond 999 plus a bad day, pass here and throw from the DateTime
            // constructor instead.
            if (!(Int32.TryParse(yearStr, out year)
                && Int32.TryParse(monthStr, out month)
                && Int32.TryParse(dayStr, out day)
                && Int32.TryParse(hourStr, out hour)
                && Int32.TryParse(minStr, out min)
                && Int32.TryParse(secondStr, out second))
                || !Int32.TryParse(millisStr, out millis))
            {
                throw new ArgumentException("无法识别为时间格式：" + value, "value");
            }
            return new DateTime(year, month, day, hour, min, second, millis);
        }

        /// <summary>
        /// 将传递来的秒转换为日期时间格式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime ConvertLongDateTime(String value)
        {
            // DateTime(1970,1,1) has Unspecified kind, so ToLocalTime treats it as UTC and yields
            // the epoch expressed in local time.
            DateTime dt_1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Padding to 17 digits turns the value into 100-ns ticks. The 10-digit seconds value
            // "1600000000" becomes 16000000000000000 ticks, which is 1.6e9 seconds. A 13-digit
            // millisecond value is padded to the same scale. Non-numeric input throws
            // FormatException.
            long ticks_1970 = long.Parse(value.PadRight(17, '0'));
            TimeSpan toNow = new TimeSpan(ticks_1970);
            return dt_1970.Add(toNow);
        }

        /// <summary>
        /// 将传递过来的日期时间转换为时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static long ConvertTimeStamp(DateTime time)
        {
            // ToUniversalTime treats Local and Unspecified values as local time. Convert.ToInt64
            // rounds to the nearest second (ties to even) rather than truncating, so 0.5 s after
            // the epoch gives 0 and 1.5 s gives 2.
            return Convert.ToInt64((time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        /// <summary>
        /// 将传递过来的日期时间转换为时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <param name="isMinseconds">true为精确到毫秒时间戳，false精确到秒时间戳，默认为false</param>
        /// <returns></returns>
        public static long ConvertTimeStamp(DateTime time, bool isMinseconds = false)
        {
            // A call that passes only the time binds to the one-parameter overload above, because
            // C# prefers the candidate that needs no default argument; this body runs only when
            // the flag is passed. With the flag set, 1.5 s after the epoch returns 1500.
            TimeSpan ts = (time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            return Convert.ToInt64(isMinseconds ? ts.TotalMilliseconds : ts.TotalSeconds);
        }
        #endregion

        #region // 公共方法

        /// <summary>
        /// Looks up the shop row by customer ID, copies the credential columns and resolves
        /// PlatformCode and IsCentral. It throws if there is no row, if PlatformID is 0, or if
        /// AppKey or AppSecret is empty. The unconditional columns, including AccessThridPartType,
        /// must exist in the row or the indexer throws.
        /// </summary>
        public ApiInfo GetApiInfo(string ksCustomer_ID)
        {
            DataRow apiInfoRow = new KS2_Customer().GetApiInfo(ksCustomer_ID);
            if (apiInfoRow == null)
            {
                throw new Exception("没有找到对应的店铺信息!");
            }
            ApiInfo apiInfo = new ApiInfo();
            // A DBNull PlatformID makes Convert.ToInt16 throw InvalidCastException.
            apiInfo.PlatformID = Convert.ToInt16(apiInfoRow["PlatformID"]);
            // DBNull.ToString() gives an empty string, so null key columns come through as "" and
            // are caught by the AppKey/AppSecret check at the end.
            apiInfo.SellerNo = apiInfoRow["SellerNo"].ToString();
            apiInfo.AppKey = apiInfoRow["AppKey"].ToString();
            apiInfo.AppSecret = apiInfoRow["AppSecret"].ToString();
            apiInfo.SessionKey = apiInfoRow["SessionKey"].ToString();
            apiInfo.DeliveryType = apiInfoRow["DeliveryType"].ToString();
            apiInfo.MarketID = apiInfoRow["MarketID"].ToString();
            // These columns are optional in the query result; when a column is absent, its
            // property keeps its default.
            if (apiInfoRow.Table.Columns.Contains("RealUserId"))
            {
                apiInfo.RealUserId = apiInfoRow["RealUserId"].ToString();
            }
            if (apiInfoRow.Table.Columns.Contains("AutoID"))
            {
                apiInfo.AutoID = apiInfoRow["AutoID"].ToString();
            }
            //刷新SessionKey
            if (apiInfoRow.Table.Columns.Contains("SessionKeyExpireTime"))
            {
                apiInfo.SessionKeyExpireTime = ConvertToDateTime(apiInfoRow["SessionKeyExpireTime"]);
            }
            if (apiInfoRow.Table.Columns.Contains("RefreshKeyExpireTime"))
            {
                apiInfo.RefreshKeyExpireTime = ConvertToDateTime(apiInfoRow["RefreshKeyExpireTime"]);
            }
            if (apiInfoRow.Table.Columns.Contains("RefreshKey"))
            {
                apiInfo.RefreshKey = ConvertService.ConvertToString(apiInfoRow["RefreshKey"]);
            }
            // The third-party access type wins when present. The values "1" to "6" set a fixed
            // code with IsCentral true. Any other non-empty value sets an empty code, which sends
            // resolution on to the PlatformID rules below.
            string AccessThridPartType = ConvertService.ConvertToString(apiInfoRow["AccessThridPartType"]);
            if (!string.IsNullOrEmpty(AccessThridPartType))
            {
                switch (AccessThridPartType)
                {
                    case "1":
                        apiInfo.PlatformCode = "E3";
                        apiInfo.IsCentral = true;
                        break;
                    case "2":
                        apiInfo.PlatformCode = "jushuitan";
                        apiInfo.IsCentral = true;
                        break;
                    case "3":
                        apiInfo.PlatformCode = "wangdiantong";
                        apiInfo.IsCentral = true;
                        break;
                    case "4":
                        apiInfo.PlatformCode = "youzan";
                        apiInfo.IsCentral = true;
                        break;
                    case "5":
                        apiInfo.PlatformCode = "weifuyou";
                        apiInfo.IsCentral = true;
                        break;
                    case "6":
                        apiInfo.PlatformCode = "juyi";
                        apiInfo.IsCentral = true;
                        break;
                    default:
                        apiInfo.PlatformCode = "";
                        apiInfo.IsCentral = false;
                        break;
                }
            }

            // Each hard-coded ID sets its own code; the checks are separate ifs, but since the IDs
            // are distinct, at most one of them matches.
            if (string.IsNullOrWhiteSpace(apiInfo.PlatformCode))
            {
                if (apiInfo.PlatformID == 34)
                {
                    apiInfo.PlatformCode = "caodong";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == 36)
                {
                    apiInfo.PlatformCode = "xiaodian";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == 37)
                {
                    apiInfo.PlatformCode = "yike";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == (int)CommonGlobal.EKSPlatform.得物)
                {
                    apiInfo.PlatformCode = "dewu";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == 39)
                {
                    apiInfo.PlatformCode = "kuaishou";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == 40)
                {
                    apiInfo.PlatformCode = "shopify";
                    apiInfo.IsCentral = true;
                }
                if (apiInfo.PlatformID == 41)
                {
                    apiInfo.PlatformCode = "weixinxiaodian";
                    apiInfo.IsCentral = true;
                }

                // Runs after the hard-coded IDs, so an EKSPlatform CentralParameter attribute on the
                // same ID overrides the code and central flag set just above.
                if (Enum.IsDefined(typeof(CommonGlobal.EKSPlatform), apiInfo.PlatformID))
                {
                    var ePlatform = (CommonGlobal.EKSPlatform)apiInfo.PlatformID;
                    var parameter = ePlatform.GetEnumAttribute<CentralParameterAttribute>();
                    // An enum member without the attribute keeps whatever the hard-coded checks
                    // above set; for 38 that is "dewu".
                    if (parameter != null)
                    {
                        apiInfo.PlatformCode = parameter.PlatformCode;
                        apiInfo.IsCentral = parameter.IsJoinCentral;
                    }
                }
            }

            // PlatformID 0 is rejected after code resolution, so a third-party type on an offline
            // shop does not let it through.
            if (apiInfo.PlatformID == 0)
            {
                throw new Exception("线下店铺无法与线上交互!");
            }
            if (apiInfo.AppKey == "" || apiInfo.AppSecret == "")
            {
                throw new Exception("没有对应的AppKey!");
            }
            return apiInfo;
        }

        /// <summary>
        /// Accepts a server certificate only when no SSL policy error was reported; a name
        /// mismatch, a chain error or a missing certificate each reject the connection.
        /// </summary>
        public static Boolean RemoteCertificateValidate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Builds secret + key1 + value1 + key2 + value2 + … + secret, then returns the upper-case
        /// hex MD5 of that string from FormsAuthentication. For example, {"b":"2","a":"1"} with
        /// secret "s" gives "sa1b2s". A null secret counts as empty, and null data throws from the
        /// SortedDictionary constructor.
        /// </summary>
        public static string GetSign(IDictionary<string, string> data, string secret)
        {
            // Ordinal order compares character codes, so "B" sorts before "a". The sign only
            // matches if the receiving side sorts the same way.
            IDictionary<string, string> sortedData = new SortedDictionary<string, string>(data, StringComparer.Ordinal);
            IEnumerator<KeyValuePair<string, string>> iterator = sortedData.GetEnumerator();
            var stringBuilder = new StringBuilder(secret ?? string.Empty);
            while (iterator.MoveNext())
            {
                string key = iterator.Current.Key;
                string value = iterator.Current.Value;
                // Entries with an empty key are left out of the signed string; a null value
                // appends nothing after its key.
                if (!string.IsNullOrEmpty(key))
                {
                    stringBuilder.Append(key).Append(value);
                }
            }

            stringBuilder.Append(secret ?? string.Empty);
            return FormsAuthentication.HashPasswordForStoringInConfigFile(stringBuilder.ToString(), "MD5");
        }

        /// <summary>  
        /// 向远程地址post数据  
        /// </summary>  
        /// <param name="url">地址</param>  
        /// <param name="data">表单数据</param>  
        /// <param name="encoding">字符串使用的编码 默认为UTF-8编码</param>  
        /// <returns></returns>  
        public static string DoPost(string url, IDictionary<string, string> data, Encoding encoding = null, int tryTimes = 3)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            // 组装POST数据  
            var postData = new StringBuilder();
            // Pairs follow the dictionary's enumeration order. Only values are URL-encoded, and
            // keys go out as given. Null or empty data posts an empty body.
            if (data != null && data.Count > 0)
            {
                foreach (var item in data)
                {
                    postData.AppendFormat("{0}={1}&", item.Key, HttpUtility.UrlEncode(item.Value));
                }

                postData.Length--; // 去掉最后一个"&"  
            }
            var requestData = postData.ToString();

            string resultStr = string.Empty;
            // tryTimes is the total number of attempts. The default of 3 gives up to three tries
            // with a 3-second pause after each of the first two failures, and the last failure
            // rethrows. A value of 0 or less skips the loop and returns "" without sending
            // anything.
            while (tryTimes > 0)
            {
                tryTimes--;
                try
                {
                    using (var web = new WebClient())
                    {
                        web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                        // ASCII is enough for the encoded values, because UrlEncode writes
                        // non-ASCII characters as %XX escapes; keys are not encoded, so they have
                        // to be ASCII.
                        var byteArray = Encoding.ASCII.GetBytes(requestData);
                        // ServicePointManager is process-wide, so this callback applies to every
                        // later HTTPS request in the application domain, not only to this one.
                        ServicePointManager.ServerCertificateValidationCallback =
                   new RemoteCertificateValidationCallback(RemoteCertificateValidate);
                        var responseData = web.UploadData(url, "POST", byteArray);
                        // The response is decoded with the caller's encoding (UTF-8 by default),
                        // whatever charset the server declares.
                        resultStr = encoding.GetString(responseData);
                        return resultStr;
                    }
                }
                catch
                {
                    //最后一次失败才抛异常，其他暂停3秒再重试
                    if (tryTimes <= 0)
                        throw;
                    else
                    {
                        TimeSpan ts = new TimeSpan(0, 0, 3);
                        System.Threading.Thread.Sleep(ts);
                    }
                }
            }
            // Reached only when tryTimes was 0 or less on entry, since every attempt inside the
            // loop either returns or throws.
            return resultStr;
        }

        public string DoPost(String url, IDictionary<string, string> textParams)
        {
            IEnumerator<KeyValuePair<string, string>> iterator = textParams.GetEnumerator();

            int CurrentIndex = 0;
            string URLParams = "";
            // Only values are URL-encoded; keys go out as given. The parameters go in the query
            // string with no request body.
            while (iterator.MoveNext())
            {
                if (CurrentIndex == 0)
                    URLParams = URLParams + iterator.Current.Key + "=" + HttpUtility.UrlEncode(iterator.Current.Value);
                else
                    URLParams = URLParams + "&" + iterator.Current.Key + "=" + HttpUtility.UrlEncode(iterator.Current.Value);

                CurrentIndex++;
            }

            string traceId = DateTime.Now.Ticks.ToString("X");
            var p_url = url + "?" + URLParams;
            // GetWebRequest sets keep-alive and a 100-second timeout.
            var req = GetWebRequest(p_url, "POST");
            req.ContentType = "application/x-www-form-urlencoded";
            // The empty body is declared, since not every runtime sends Content-Length: 0 itself.
            req.ContentLength = 0;

            // GetResponse throws WebException on a non-success status, so error bodies never reach
            // GetResponseAsString here.
            var rsp = (HttpWebResponse)req.GetResponse();
            // GetEncoding throws if the response declares an empty or unknown charset; the
            // response is closed before that is rethrown.
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(rsp.CharacterSet);
            }
            catch
            {
                rsp.Close();
                throw;
            }
            // GetResponseAsString closes rsp, so it must not be used after this call.
            return GetResponseAsString(rsp, encoding);
        }

        public HttpWebRequest GetWebRequest(string url, string method)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            req.KeepAlive = true;
            // Timeout is in milliseconds (100000 is 100 s) and covers getting the response;
            // reading the body is governed by ReadWriteTimeout, which is left at its default.
            req.Timeout = 100000;


            return req;
        }

        /// <summary>
        /// Reads the whole body in chunks of up to 256 characters. The finally block closes the
        /// reader, the stream and the response in that order even when reading throws, so the
        /// caller gives up rsp when calling this.
        /// </summary>
        public static string GetResponseAsString(HttpWebResponse rsp, Encoding encoding)
        {
            var result = new StringBuilder();
            Stream stream = null;
            StreamReader reader = null;

            try
            {
                stream = rsp.GetResponseStream();
                reader = new StreamReader(stream, encoding);

                // 每次读取不大于256个字符，并写入字符串  
                var chars = new Char[256];
                int count = 0;
                while ((count = reader.Read(chars, 0, chars.Length)) > 0)
                {
                    result.Append(chars, 0, count);
                }
            }
            finally
            {
                // 释放资源  
                if (reader != null) reader.Close();
                if (stream != null) stream.Close();
                if (rsp != null) rsp.Close();
            }

            return result.ToString();
        }

        /// <summary>
        /// 根据图片地址下载图片
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <returns>返回数据流</returns>
        public static byte[] DownImage(string url)
        {
            // No timeout is set, so the HttpWebRequest default applies; a non-success status
            // throws WebException.
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";

            //显示响应
            using (var rsp = (HttpWebResponse)req.GetResponse())
            using (var stream = new MemoryStream())
            {
                // The whole image is buffered in memory before the byte array is returned.
                rsp.GetResponseStream().CopyTo(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 下载订单前，检查是否启用了订单库存预警，是否超过3小时，若超过3小时未执行自动预警则执行自动预警
        /// </summary>
        /// <param name="order">订单接口</param>
        /// <param name="ksCustomer_ID">淘宝小号</param>
        public void StockInventoryBeforeDownOrder(IOrder order, string ksCustomer_ID)
        {
            // Returns without downloading unless the option that enables the stock alert before
            // order download is true for this shop.
            KS2_OptionsProcess optionsProcess = new KS2_OptionsProcess();
            //是否启用了订单库存预警
            bool isStockAleartBeforeOrder = optionsProcess.IsOptionsTrue(ksCustomer_ID, KS2_OptionsProcess.OptionsKey.订单下载前自动执行订单库存预警);
            if (!isStockAleartBeforeOrder) return;
            //默认当前时间往前推3个小时
            var startTime = DateTime.Now.AddHours(-3);
            // With no stored LastAutoStockTime, the window starts three hours before now. With
            // one, it starts 30 minutes before it: a last run at 10:00 gives a window from 09:30
            // to now. A stored value that Convert.ToDateTime cannot parse throws.
            string lastAutoStockTime = optionsProcess.GetOptionsData(ksCustomer_ID, "LastAutoStockTime");
            //最后一次自动执行预警时间，默认为3小时之前的时间
            if (!String.IsNullOrEmpty(lastAutoStockTime))
            {
                //为了兼容订单下载比较退款时间作出的变更，让前后区间重叠半小时
                startTime = Convert.ToDateTime(lastAutoStockTime).AddMinutes(-30);
            }
            // A null order only costs the two option reads. This method never writes
            // LastAutoStockTime itself.
            if (order != null)
            {
                // The order object is reassigned to this shop before Download, which receives an
                // empty status string.
                order.KSCustomer_ID = ksCustomer_ID;
                order.Download(startTime, DateTime.Now, String.Empty);
            }
        }
        #endregion
        #region 转换
        /// <summary>
        /// A connection failure gets a hint appended. Otherwise the wrapper text is removed, the
        /// XML is cut out, and the TopXmlParser result is mapped: ErrCode "27" becomes the
        /// session-expired message, the sub-code "invalid detail status" a fixed message, and any
        /// other sub-error its SubErrMsg. A parse failure is logged and the original text returned;
        /// null input is caught the same way and returns null.
        /// </summary>
        public static string ErrorProcess(string exMsg) 
        {
            string resultMessage = exMsg;
            try
            {
                if (exMsg.Contains("Unable to connect to the remote server") || exMsg.Contains("无法连接到远程服务器"))
                {
                    resultMessage = exMsg + ",请检查RDS能否正常浏览";
                }
                else 
                {
                    string errorMessage = exMsg.Replace("服务器无法处理请求。 ---> ", "");
                    if (errorMessage.Contains("<?xml") && errorMessage.Contains("-->") && errorMessage.LastIndexOf("-->") - errorMessage.IndexOf("<?xml") + 3 > 0)
                    {
                        // The slice runs from "<?xml" through the end of the last "-->": with
                        // "<?xml" at 10 and "-->" at 50, the length is 50 − 10 + 3 = 43.
                        errorMessage = errorMessage.Substring(errorMessage.IndexOf("<?xml"),
                            errorMessage.LastIndexOf("-->") - errorMessage.IndexOf("<?xml") + 3);
                    }
                    var errorResult = new TopXmlParser<TopBatchResponse>().Parse(errorMessage);
                    if (errorResult.ErrCode == "27")
                    {
                        resultMessage = "SessionKey已过期，请重新授权。";
                    }
                    else if (errorResult.SubErrCode == "invalid detail status")
                    {
                        resultMessage = "面单已经被揽收,签收或回收，不允许还原！";
                    }
                    else if (!string.IsNullOrEmpty(errorResult.SubErrCode) || !string.IsNullOrEmpty(errorResult.SubErrMsg))
                    {
                        // When only SubErrCode is set, SubErrMsg can be empty, and the returned
                        // message is then empty too.
                        resultMessage = string.Format("{0}", errorResult.SubErrMsg);
                    }
                }
            }
            catch (Exception exp) 
            {
                Torvoza.Common.Dal.Log.Instance.SaveLog("Common.ErrorProcess", exp);
            }

            return resultMessage;
        }
        #endregion
        #region // 统计

        /// <summary>
        /// 获得请求时间格式
        /// </summary>
        /// <returns></returns>
        public static String GetRequestTime()
        {
            // Uses local time with a 24-hour clock; in a custom format ':' is the current
            // culture's time separator.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }


        #region // 成功调用接口后回写一次

        /// <summary>
        /// Cached for the whole application domain once a non-blank name is read. A blank result is
        /// queried again on the next call, and concurrent first calls may each run the query.
        /// </summary>
        private static String CustomerName = "";//公司名暂时不做客户端从那里取的逻辑了。由于日后不在IIS里面调试了插件会话里就没有这个CustomID了。只能从前端传下来了。
        /// <summary>
        /// 成功调用接口后回写一次
        /// </summary>
        public static void CallApiSuccess(String SellerName, String PlatformName, String ApiName)//统计，这个接口是否用到，掉用了之后将公司名，客户名，平台日期，接口明细扔到异步线程，异步在挨个启动线程向RDS插入或者更新数据。
        {
            try
            {
                if (String.IsNullOrWhiteSpace(CustomerName))
                {
                    CustomerName = new Torvoza.Kingshop.NewDal.KS2_Commons().GetOptionsData("CompanyName");
                }
                // The list is positional: company, seller, platform and API name, then an empty
                // fifth slot, and AddRecoredAsync receives them in that order.
                List<String> MessageList = new List<string>();
                MessageList.Add(CustomerName);
                MessageList.Add(SellerName);
                MessageList.Add(PlatformName);
                MessageList.Add(ApiName);
                MessageList.Add("");
                // Any exception, including from the option read, is swallowed, so statistics never
                // interrupt the API call being recorded.
                ApiCallRecordBusiness.AddRecoredAsync(MessageList);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// When the stored row has a non-blank oaid, the result depends only on whether it equals
        /// the API OAID exactly. Otherwise each of the eleven fields is trimmed and compared
        /// ignoring case, and the first mismatch returns false, apart from the listed exemptions.
        /// </summary>
        public static bool IsReceiverInfoMatched(DataRow receiverInfoFromDataSet, KS2_RetailOrderInfo receiverInfoFromApi)
        {
            var fields = new Dictionary<string, string>
            {
                {"ReceiverName", receiverInfoFromApi.ReceiverName},
                {"ReceiverNameStringIndex", receiverInfoFromApi.ReceiverNameStringIndex},
                {"ReceiverMobile", receiverInfoFromApi.ReceiverMobile},
                {"ReceiverMobileStringIndex", receiverInfoFromApi.ReceiverMobileStringIndex},
                {"ReceiverPhone", receiverInfoFromApi.ReceiverPhone},
                {"ReceiverPhoneStringIndex", receiverInfoFromApi.ReceiverPhoneStringIndex},
                {"ReceiverState", receiverInfoFromApi.ReceiverState},
                {"ReceiverCity", receiverInfoFromApi.ReceiverCity},
                {"ReceiverDistrict", receiverInfoFromApi.ReceiverDistrict},
                {"ReceiverAddress", receiverInfoFromApi.ReceiverAddress},
                {"ReceiverAddressStringIndex", receiverInfoFromApi.ReceiverAddressStringIndex}
            };

            if (receiverInfoFromDataSet.Table.Columns.Contains("oaid") && !string.IsNullOrWhiteSpace(ConvertService.ConvertToString(receiverInfoFromDataSet["oaid"])))
            {
                fields.Add("oaid", receiverInfoFromApi.OAID);
                if (ConvertService.ConvertToString(receiverInfoFromDataSet["oaid"]) == ConvertService.ConvertToString(receiverInfoFromApi.OAID)) return true;
                else return false;
            }
            else
            {
                foreach (var field in fields)
                {
                    // The row must contain every column in fields, or the indexer throws
                    // ArgumentException.
                    string columnValue = ConvertService.ConvertToString(receiverInfoFromDataSet[field.Key]).Trim();
                    string valueFromApi = ConvertService.ConvertToString(field.Value).Trim();
                    if (!String.Equals(columnValue, valueFromApi, StringComparison.OrdinalIgnoreCase))
                    {
                        //京东订单带有OAID时，收件人手机、电话及各索引字段不参与比较
                        if (!string.IsNullOrWhiteSpace(receiverInfoFromApi.OAID) && ConvertService.ConvertToString(receiverInfoFromApi.PlatformID) == "2" && new[]
                            {
                                "ReceiverMobile",
                                "ReceiverPhone",
                                "ReceiverNameStringIndex",
                                "ReceiverMobileStringIndex",
                                "ReceiverPhoneStringIndex",
                                "ReceiverAddressStringIndex"
                            }.Contains(field.Key, StringComparer.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Sets SendSuccess to 1 on every row whose EOrderID equals a trace entry's order_id,
        /// ignoring case. Several rows with the same ID are all marked, and entries with no
        /// matching row change nothing.
        /// </summary>
        public static void UpdateTraceBatchRecordSendStatus(DataTable dtNewOrder, XiaoDianTraceBatchRecordRequest request)
        {
            foreach (var item in request.trace_list)
            {
                dtNewOrder.AsEnumerable().Where(r => ConvertService.ConvertToString(r["EOrderID"]).Equals(item.order_id, StringComparison.InvariantCultureIgnoreCase))
                                    .ToList()
                                    .ForEach(a => a["SendSuccess"] = 1);
            }
        }
        #endregion
        #region 密钥操作
        /// <summary>
        /// Reloads the keys by AutoID into the same instance and returns it; when no row is found,
        /// the instance comes back unchanged. Unlike GetApiInfo, the columns are read without
        /// checking, so the row must contain all six.
        /// </summary>
        public static ApiInfo RefreshApiInfoKey(ApiInfo apiInfo) 
        {
            DataRow apiInfoRow = KS2_Customer.SelectThirdPlatformInfo(apiInfo.AutoID);
            if (apiInfoRow != null)
            {
                apiInfo.AppKey = apiInfoRow["AppKey"].ToString();
                apiInfo.AppSecret = apiInfoRow["AppSecret"].ToString();
                apiInfo.SessionKey = apiInfoRow["SessionKey"].ToString();
                apiInfo.SessionKeyExpireTime = ConvertToDateTime(apiInfoRow["SessionKeyExpireTime"]);
                apiInfo.RefreshKeyExpireTime = ConvertToDateTime(apiInfoRow["RefreshKeyExpireTime"]);
                apiInfo.RefreshKey = apiInfoRow["RefreshKey"].ToString();
            }
            return apiInfo;

        }

        #endregion
    }
}
