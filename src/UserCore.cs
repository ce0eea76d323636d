/*
 * Sets a local account's password through the Win32 NetUserSetInfo call at level 1003, whose
 * structure carries only a pointer to the new password.
 */
using System;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.Security;

namespace Obrovik
{
    public static class UserCore
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct USER_INFO_1003
        {
            public IntPtr usri1003_password;
        }

        [DllImport("Netapi32.dll", EntryPoint = "NetUserSetInfo")]
        public static extern int NetUserSetInfo(
        [MarshalAs(UnmanagedType.LPWStr)] string servername,
        [MarshalAs(UnmanagedType.LPWStr)] string username,
        int level,
        ref USER_INFO_1003 buf,
        int error);

        /// <summary>
        /// The password is copied into unmanaged memory for the call and zeroed as it is freed
        /// right after. A null server name targets the local computer. Only a return of 0 gives
        /// true, and any other code is dropped.
        /// </summary>
        public static bool UserSetPassword(string strUser,string strPass)
        {
            SecureString secure = new SecureString();
            foreach (char c in strPass)
            {
                secure.AppendChar(c);
            }
            USER_INFO_1003 pi = new USER_INFO_1003();
            pi.usri1003_password = Marshal.SecureStringToGlobalAllocUnicode(secure);
            int error = NetUserSetInfo(null, strUser, 1003, ref pi, 0);
            Marshal.ZeroFreeGlobalAllocUnicode(pi.usri1003_password);
            if (error == 0)
            {
                //error=2221 找不到指定的用户名
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
