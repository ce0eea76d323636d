/*
 * Reads and sets disk quotas on local volumes. One method asks WMI whether quotas are on for a
 * drive letter; the other builds an fsutil quota command for one user and runs it through
 * CmdCore.OBROVIK_RunShell. Both report through strings rather than booleans.
 */
using System;

namespace Obrovik
{
    public static class QuotaDiskCore
    {
        /// <summary>
        /// Returns "1" only when the first Win32_Volume whose Name starts with the same letter, in
        /// either case, reports QuotasEnabled as True. No match, an empty name or a
        /// ManagementException gives "0". Only the first character of strDiskName is used, so "d",
        /// "D:" and "d:\data" all check the same volume.
        /// </summary>
        public static string QuotaDiskIsEnabled(string strDiskName)
        {
            if (strDiskName.Length == 0)
            {
                return "0";
            }
            string strDisk = "0";
            try
            {
                string strVolName = "";
                string strEnabled = "";
                char chDisk = Char.ToLower(strDiskName[0]);
                char chCheck;
                using System.Management.ManagementObjectSearcher driveSearcher =
                new System.Management.ManagementObjectSearcher(
                    @"root\CIMV2", "SELECT * FROM Win32_Volume"
                   );
                foreach (System.Management.ManagementObject logicalDrive in driveSearcher.Get())
                {
                    /*****
                    Attributes:
                    FileSystem,DriveLetter,Name,QuotasEnabled,Capacity,
                    *****/
                    strVolName = (string)logicalDrive["Name"];
                    if (strVolName.Length > 0)
                    {
                        chCheck = Char.ToLower(strVolName[0]);
                        if (chDisk == chCheck)
                        {
                            // Formatting turns the boolean into "True" or "False", and a null
                            // value becomes an empty string that counts as disabled.
                            strEnabled = String.Format("{0}", logicalDrive["QuotasEnabled"]);
                            if (strEnabled == "True")
                            {
                                strDisk = "1";
                            }
                            else
                            {
                                strDisk = "0";
                            }
                            break;
                        }
                    }
                }
            }
            catch (System.Management.ManagementException)
            {
                strDisk = "0";

            }
            return strDisk;
        }

        /// <summary>
        /// Sets one user's quota with the same value as both warning threshold and limit. A user
        /// name holding shell metacharacters or line breaks, or a volume not starting with a
        /// letter, returns "参数错误" before anything runs.
        /// </summary>
        public static string QuotaSetSizeOfUser(string strVolume, string strUserName, string strSizeMB)
        {
            if ((strVolume.Length == 0)||(strUserName.Length == 0))
            {
                return "参数错误";
            }
            if ((strUserName.IndexOfAny(new char[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) != -1) || !Char.IsLetter(strVolume[0]))
            {
                return "参数错误";
            }
            string strCmd = "";
            Int64 iSize = 0;
            // "-1", an empty string and "0" all mean no limit, and fsutil then gets
            // 0xffffffffffffffff for both values.
            if ((strSizeMB == "-1")||(strSizeMB == ""))
            {
                iSize = -1;
            }
            else if (strSizeMB == "0")
            {
                iSize = -1;//赋予0则等于无限大
            }
            else
            {
                // Non-numeric text throws here and the exception is not caught. The megabytes
                // become the bytes that fsutil takes, for both the threshold and the limit.
                iSize = Convert.ToInt64(strSizeMB) * 1024 * 1024;
                if (iSize == 0)
                {
                    iSize = -1;
                }
            }
            // Only the drive letter is kept, so "d", "d:" and "d:\" all become "d:".
            string strCurrVolume = strVolume.Substring(0, 1) + ":";
            //fsutil quota modify c: 5 5 test
            //当value等于18446744073709551615（0xffffffffffffffff）时表示取消磁盘配额。
            //Int64 iSize目前最大
            //不限制环境下 系统分区的分区已使用操作 限制总空间 0x7fffffffffffffff 0xffffffffffffffff 10T
            //注意 4G会把文件截断为4G  2147483647 = 8*1024*1024*1024/4 - 1 
            //DMR限制大小以0很简单 使用最大值应该也是可以包含的  0xffffffffffffffff
            if (iSize == -1)
            {
                //完全无限制
                strCmd = String.Format("fsutil quota modify {0} 0xffffffffffffffff 0xffffffffffffffff \"{1}\"", strCurrVolume, strUserName);
            }
            else
            {
                // For "5" MB, user1 on "d", this gives: fsutil quota modify d: 5242880 5242880
                // "user1".
                strCmd = String.Format("fsutil quota modify {0} {1} {2} \"{3}\"", strCurrVolume, iSize, iSize, strUserName);
            }

            return CmdCore.OBROVIK_RunShell(strCmd);
        }
    }
}
