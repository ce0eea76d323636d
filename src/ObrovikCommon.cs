/*
 * Static helpers used across the program. They make random strings from a cryptographic generator,
 * slice strings and trim paths, format local time and durations, check IPv4 text and paths, decode
 * hex, probe the Windows version, and edit the IPSecurity setting of a directory entry. None of
 * them keep state. GetHtmlData is built on GetRightSubstring and GetLeftSubstring, IsIIS6 on
 * GetWindowsVersion, and IsWOW64 on ObrovikFile.IsDirExists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.DirectoryServices ;

namespace Obrovik
{
    public class ObrovikCommon//工具类
    {
        /// <summary>
        /// Hands a non-empty string to Process.Start and does not wait for the started process; an
        /// empty string does nothing.
        /// </summary>
        public static void ApiOpenUrl(string strUrl)
        {
            if (strUrl.Length > 0)
            {
                System.Diagnostics.Process.Start(strUrl);//直接使用系统浏览器打开控件
            }
        }

        /// <summary>
        /// Builds iNum characters drawn from the 62 letters and digits, plus the 32 punctuation
        /// marks when bExt is true. Each character takes four fresh random bytes read as an
        /// unsigned integer, and the remainder by the alphabet length is the index; for example 130
        /// % 62 = 6 picks '6'. A count of 0 becomes 6, and a negative count yields an empty string.
        /// A call that passes only a count binds to the digits-only overload below, so bExt must be
        /// given to reach this one.
        /// </summary>
        public static string GetRandString(int iNum = 6, bool bExt = false)
        {
            if (iNum == 0)
            {
                iNum = 6;//默认
            }
            string str = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (bExt)
            {
                str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }
            StringBuilder sb = new StringBuilder();
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < iNum; i++)
                {
                    rng.GetBytes(buf);
                    int index = (int)(BitConverter.ToUInt32(buf, 0) % (uint)str.Length);
                    sb.Append(str.Substring(index, 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same drawing scheme over the ten digits only; for example a remainder of 7 appends '7'.
        /// </summary>
        public static string GetRandString(int iNum = 6)
        {
            if (iNum == 0)
            {
                iNum = 6;//默认
            }
            string str = "0123456789";
            StringBuilder sb = new StringBuilder();
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < iNum; i++)
                {
                    rng.GetBytes(buf);
                    int index = (int)(BitConverter.ToUInt32(buf, 0) % (uint)str.Length);
                    sb.Append(str.Substring(index, 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the parent of a path including its trailing separator. Doubled separators are
        /// folded first and trailing ones are then cut, so "a//b/c/" becomes "a/b/c" and the result
        /// is "a/b/". A path with no separator, or one whose only separators trail it such as
        /// "abc/", gives an empty string.
        /// </summary>
        public static string GetParentPath(string strCheck, char chSplit = '/')
        {
            if (strCheck.IndexOf(chSplit) == -1)
            {
                return "";
            }
            string strParent;
            string strSame = chSplit.ToString() + chSplit.ToString();
            strCheck = strCheck.Replace(strSame, chSplit.ToString());
            // Trailing separators must go first, or LastIndexOf would find the end of the string
            // instead of the separator before the last name.
            while (true)
            {
                if ((strCheck.Length > 0) && (strCheck[strCheck.Length - 1] == chSplit))
                {
                    strCheck = strCheck.Substring(0, strCheck.Length - 1);
                    continue;
                }
                else
                {
                    break;
                }
            }
            int index = strCheck.LastIndexOf(chSplit);
            if (index != -1)
            {
                strParent = strCheck.Substring(0, index + 1);//包含最后一个字符/
            }
            else
            {
                strParent = "";//没有父目录
            }
            return strParent;
        }

        /// <summary>
        /// Takes the last iCount characters. A negative count or one longer than the string returns
        /// the whole string, and 0 returns an empty one.
        /// </summary>
        public static string GetRightSubstring(string strBase, int iCount)
        {
            if (iCount < 0)
            {
                return strBase;
            }
            if (iCount > strBase.Length)
            {
                return strBase;
            }
            string strTmp = strBase.Substring(strBase.Length - iCount, iCount);
            return strTmp;
        }

        /// <summary>
        /// Mirrors GetRightSubstring from the front with the same out-of-range rule; ("hello", 2)
        /// gives "he" and ("hello", 9) gives "hello".
        /// </summary>
        public static string GetLeftSubstring(string strBase, int iCount)
        {
            if (iCount < 0)
            {
                return strBase;
            }
            if (iCount > strBase.Length)
            {
                return strBase;
            }
            string strTmp = strBase.Substring(0, iCount);
            return strTmp;
        }

        public static string GetCurrDate()
        {
            string strDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            return strDate;
        }

        public static string GetCurrDateTime()
        {
            string strDateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return strDateTime;
        }

        /// <summary>
        /// Seconds since local midnight, from 0 to 86399; 01:02:03 gives 3600 + 120 + 3 = 3723. The
        /// count restarts each day, so a difference taken across midnight is negative.
        /// </summary>
        public static long GetCurrSeconds()
        {
            System.DateTime time = System.DateTime.Now;
            long lTmp = time.Hour * 3600 + time.Minute * 60 + time.Second;
            return lTmp;
        }

        public static string GetCurrWorkingDir()
        {
            // BaseDirectory already ends in a backslash, and the Replace below collapses the
            // doubled one this append makes. The first character is left out of it, so a network
            // share's leading double backslash stays.
            string strDir = AppDomain.CurrentDomain.BaseDirectory + @"\";
            //屏蔽两个反斜杠的路径，直接返回。在B/S架构中，目录都是/，强制总共2个则搞出bug，譬如url为C:/web/，会返回为 C:\web\
            //正常情况下两个存在都可以识别，不存在两个，但是如果存在2个的情况下，强制全部替换存在问题。
            strDir = strDir.Substring(0, 1) + strDir.Substring(1).Replace(@"\\", @"\");
            return strDir;
        }

        /// <summary>
        /// Describes dt1 minus dt0 in days, hours, minutes and seconds, skipping zero parts and
        /// dropping milliseconds. One day, 0 hours, 5 minutes and 3 seconds gives "1天5分3秒". When
        /// dt1 is earlier, the parts come out negative, as in "-5分".
        /// </summary>
        public static string GetTimeSpanFormat(System.DateTime dt0, System.DateTime dt1)
        {
            TimeSpan ts = dt1 - dt0;
            
            string strTmp = "";
            if (ts.Days != 0)
            {
                strTmp += ts.Days.ToString() + "天";
            }
            if (ts.Hours != 0)
            {
                strTmp += ts.Hours.ToString() + "小时";
            }
            if (ts.Minutes != 0)
            {
                strTmp += ts.Minutes.ToString() + "分";
            }
            if (ts.Seconds != 0)
            {
                strTmp += ts.Seconds.ToString() + "秒";
            }
            if (strTmp.Length == 0)
            {
                //比较特殊的情况 2016年5月26号 昨天发邮件全部都没有抓取到
                strTmp = "1秒";
            }
            return strTmp;
        }

        /// <summary>
        /// Checks fixed folders on drive C:, so the answer describes the installed system rather
        /// than the bitness of the running process. Both folders must be reported present for true.
        /// </summary>
        public static bool IsWOW64()
        {
            bool bResult = false;
            if ((ObrovikFile.IsDirExists(@"C:\Windows\SysWOW64\"))&&(ObrovikFile.IsDirExists(@"C:\Program Files (x86)\")))
            {
                bResult = true;//存在C:\Windows\SysWOW64\ - 64位机器上32位运行环境 32位机器上不存在该目录 
                               //https://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx
            }
            else
            {
                //C:\Windows\system32 64 32
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Returns the text between the first strStart and the next strEnd after it, or an empty
        /// string when either marker is missing. For "&lt;b&gt;hi&lt;/b&gt;" with "&lt;b&gt;" and
        /// "&lt;/b&gt;", the start is at 0 and the right part keeps 9 - 0 - 3 = 6 characters,
        /// "hi&lt;/b&gt;". The end marker then sits at 2, so "hi" comes back.
        /// </summary>
        public static string GetHtmlData(string strBase, string strStart, string strEnd)
        {
            string strTmp = "";
            string strTmp2 = "";
            int index = strBase.IndexOf(strStart);
            if (index == -1)
            {
                return strTmp;
            }
            strTmp2 = ObrovikCommon.GetRightSubstring(strBase, strBase.Length - index - strStart.Length);
            int index2 = strTmp2.IndexOf(strEnd);
            if (index2 == -1)
            {
                return strTmp;
            }
            strTmp = ObrovikCommon.GetLeftSubstring(strTmp2, index2);
            return strTmp;
        }

        public static bool IsValidIP(string ip)
        {
            if (ip.Length == 0 )
            {
                //域名解析为空
                return false;
            }
            string[] ipStr = ip.Split('.');
            if (ipStr.Length != 4)
            {
                //域名解析存在bug
                return false;
            }
            try
            {
                // A part that is not a number, is empty or is negative makes uint.Parse throw and
                // the catch returns false.
                if ((uint.Parse(ipStr[0]) < 256) && (uint.Parse(ipStr[1]) < 256) & (uint.Parse(ipStr[2]) < 256) & (uint.Parse(ipStr[3]) < 256))
                    return true;////IP数字各位需小于256
                else
                    return false;
            }
            catch (Exception)
            {
                return false;//转换失败表示解析错误
            }
        }

        //Obrovik API操作 强制原路径本身为调试器工作目录
        public static bool ApiIsSafePath(string strPath)
        {
            strPath = strPath.ToLower();
            if (strPath.Length == 0)
            {
                return false;//安全性检查
            }
            // The first colon must sit at index 1, right after a single leading character as in
            // "d:". Relative paths and paths starting with a double backslash fail here.
            if (strPath.IndexOf(':') != 1)
            {
                return false;//必存在C:
            }
            if ((strPath.IndexOf('%') != -1) || (strPath.IndexOf("..") != -1) || (strPath.IndexOf("~") != -1))
            {
                return false;//存在安全隐患
            }
            strPath = strPath.Replace(@"/", @"\");
            // Repeated until none is left, so runs of separators and "." steps such as
            // "c:\\\windows" or "c:\.\windows" cannot hide a blocked folder.
            while ((strPath.IndexOf(@"\\") != -1) || (strPath.IndexOf(@"\.\") != -1))
            {
                strPath = strPath.Replace(@"\\", @"\").Replace(@"\.\", @"\");//windows系统兼容windows / \
            }
            // Each folder is matched anywhere in the normalized path, so it also blocks longer
            // names that start with it. "c:\windows2\x" returns false, while "d:\windows" passes.
            if ((strPath.IndexOf(@"c:\windows") != -1) || (strPath.IndexOf(@"c:\program files") != -1) || (strPath.IndexOf(@"c:\program files (x86)") != -1)
                || (strPath.IndexOf(@"c:\users") != -1) || (strPath.IndexOf(@"c:\programdata") != -1))
            {
                return false;//限制目录不能修改
            }
            return true;
        }

        /// <summary>
        /// Removes spaces, then turns each pair of hex digits into a byte, so "0A ff 10" gives
        /// 0x0A, 0xFF, 0x10. A non-hex character makes Convert.ToByte throw, and an odd digit count
        /// makes the last Substring throw.
        /// </summary>
        public static byte[] HexStringToByteArray(string s)
        {
            s = s.Replace(" ", "");  //去掉空格
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
            {
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            }
            return buffer;
        }

        /// <summary>
        /// Splits on chDot and drops empty pieces, so "a..b." gives [a, b]. Text without the
        /// separator becomes a one-item list, and an empty string gives an empty list.
        /// </summary>
        public static List<String> SplitSection(string strSrc, char chDot)
        {
            List<String> list = new List<string>();
            if (strSrc.IndexOf(chDot) >= 0)
            {
                foreach (string str in strSrc.Split(chDot))// . 分割
                {
                    if (str.Length > 0)
                    {
                        list.Add(str);
                    }
                }
                return list;
            }
            else
            {
                if (strSrc.Length > 0)
                {
                    list.Add(strSrc);
                }
                return list;
            }
        }

        public static int GetWindowsVersion()
        {
            System.OperatingSystem o = System.Environment.OSVersion;
            int ver = o.Version.Major * 10 + o.Version.Minor;//2003 53  2008 60 2008r2 61 2012 62 2012r2 63 2016 100 
            return ver;
        }

        /// <summary>
        /// Below 60 is treated as the older web server that uses the directory-entry metabase;
        /// version 6.0 already ships IIS 7.
        /// </summary>
        public static bool IsIIS6()
        {
            if (GetWindowsVersion() < 60)
            {
                return true;
            }
            return false;
        }

        //IIS6 限制IP设置
        public static bool ObrovikIis6SetIp(DirectoryEntry directoryEntry, bool bDefault, object[] newIPDenyList)
        {
            try
            {
                // The first value of IPSecurity is an object whose members are reached only
                // through reflection. Any exception on the way, including a missing property,
                // returns false.
                Type ipSecurityType = directoryEntry.Properties["IPSecurity"][0].GetType();
                Object ipSecurity = directoryEntry.Properties["IPSecurity"][0];
                // Get the old GrantByDefault and IPDeny List
                Boolean bGrantByDefaultOld = (Boolean)ipSecurityType.InvokeMember("GrantByDefault", System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, ipSecurity, null);
                if (bGrantByDefaultOld != bDefault)
                {
                    ipSecurityType.InvokeMember("GrantByDefault", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ipSecurity, new object[] { bDefault });
                }
                // With access granted by default, the list goes to IPDeny and names addresses to
                // block; otherwise it goes to IPGrant and names addresses to let in. The object is
                // then stored back and committed before the cache is refreshed.
                string strFilter = bDefault ? "IPDeny" : "IPGrant";
                ipSecurityType.InvokeMember(strFilter, System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ipSecurity, new object[] { newIPDenyList });
                directoryEntry.Properties["IPSecurity"][0] = ipSecurity;
                directoryEntry.CommitChanges();
                directoryEntry.RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
