/*
 * Creates, removes and inspects per-user FTP directories, and reads or changes an FTP site's port,
 * in two parallel sets. The IIS7 methods edit the applicationHost configuration through a
 * ServerManager opened on "localhost" for each call; the IIS6 methods edit the metabase through
 * DirectoryEntry paths under MSFTPSVC. A user's directory is a virtual directory under the site
 * root named after the user, and creating it also passes the user and password to
 * UserCore.UserSetPassword. Each public method catches exceptions and returns their message as
 * text, so callers always get a string.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Microsoft.Web.Administration;

namespace Obrovik
{
    public class FtpCore
    {
        public FtpCore()
        { }

        /// <summary>
        /// FTP站点的ftp绑定，站点不存在或没有ftp绑定时为null
        /// </summary>
        private static Binding FtpGetBinding(Site s)
        {
            // A null site, from a name that matched nothing, falls through to null. One test in
            // each caller therefore covers both a missing site and a site without an ftp binding.
            if (s != null)
            {
                // Only the first ftp binding is returned when a site has several.
                foreach (Binding b in s.Bindings)
                {
                    if (b.Protocol == "ftp")
                    {
                        return b;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 创建(或修改)FTP目录：设置账号密码，虚拟目录/用户指向路径，并允许该用户读写
        /// </summary>
        public string FtpCreateVdirIIS7(string strFtpUser, string strFtpPass, string strFtpPath, string strFtpSite)
        {
            try
            {
                // The using block disposes the manager on every path. Changes not yet committed
                // when an early return or exception leaves the block are not written.
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    Site s = iisManager.Sites[strFtpSite];
                    if (FtpGetBinding(s) == null)
                    {
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    UserCore.UserSetPassword(strFtpUser, strFtpPass);
                    // User directories live in the site's root application at "/" plus the user
                    // name: user "bob" gets "/bob".
                    VirtualDirectoryCollection vdirs = s.Applications["/"].VirtualDirectories;
                    VirtualDirectory vdir = vdirs["/" + strFtpUser];
                    // An existing directory is repointed rather than added again, so a second call
                    // for the same user only updates its path.
                    if (vdir == null)
                    {
                        vdirs.Add("/" + strFtpUser, strFtpPath);
                    }
                    else
                    {
                        vdir.PhysicalPath = strFtpPath;
                    }
                    Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
                    // The location path is "site/user", for example "Ftp1/bob", so the rule
                    // applies to that user's directory alone.
                    ConfigurationSection authorizationSection = applicationHostConfiguration.GetSection("system.ftpServer/security/authorization", strFtpSite + "/" + strFtpUser);
                    ConfigurationElementCollection authorizationCollection = authorizationSection.GetCollection();
                    // Clearing first makes the single allow rule below the whole list, dropping
                    // any rule added earlier for this location.
                    authorizationCollection.Clear();
                    ConfigurationElement newElement = authorizationCollection.CreateElement("add");
                    newElement["accessType"] = "Allow";
                    newElement["users"] = strFtpUser;
                    newElement["permissions"] = "Read, Write";
                    authorizationCollection.Add(newElement);
                    // One commit writes the directory, its path and its rule together.
                    iisManager.CommitChanges();
                }
                return "";
            }
            catch (Exception ex)
            {
                return "创建FTP目录异常：" + ex.Message.ToString();
            }
        }

        /// <summary>
        /// FTP目录的IP限制，规则同网站的IP安全设置
        /// </summary>
        public string FtpSetIpSecurityIIS7(string strFtpUser, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            try
            {
                string strReturn = "";
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    if (FtpGetBinding(iisManager.Sites[strFtpSite]) == null)
                    {
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
                    // The ipSecurity section under the same "site/user" location goes to
                    // IISCore.SITE_SetIpSecurity. Its returned text becomes this method's result,
                    // and the commit below runs whatever that text is.
                    strReturn = IISCore.SITE_SetIpSecurity(applicationHostConfiguration.GetSection("system.ftpServer/security/ipSecurity", strFtpSite + "/" + strFtpUser), strIpContent, strIpAllowAll);
                    iisManager.CommitChanges();
                }
                return strReturn;
            }
            catch (Exception ex)
            {
                return "设置FTP IP策略异常：" + ex.Message.ToString();
            }
        }

        public string FtpDeleteVdirIIS7(string strFtpUser, string strFtpSite)
        {
            try
            {
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    Site s = iisManager.Sites[strFtpSite];
                    if (FtpGetBinding(s) == null)
                    {
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    VirtualDirectoryCollection vdirs = s.Applications["/"].VirtualDirectories;
                    VirtualDirectory vdir = vdirs["/" + strFtpUser];
                    // A directory that is not there is not an error: nothing is committed and ""
                    // is returned.
                    if (vdir != null)
                    {
                        vdirs.Remove(vdir);
                        iisManager.CommitChanges();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "删除FTP目录异常：" + ex.Message.ToString();
            }
        }

        /// <summary>
        /// 存在返回"1"，不存在返回"0"
        /// </summary>
        public string FtpExistsVdirIIS7(string strFtpUser, string strFtpSite)
        {
            try
            {
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    Site s = iisManager.Sites[strFtpSite];
                    if (FtpGetBinding(s) == null)
                    {
                        // A missing site gives message text, not "0", so callers see three kinds
                        // of result.
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    return s.Applications["/"].VirtualDirectories["/" + strFtpUser] == null ? "0" : "1";
                }
            }
            catch (Exception ex)
            {
                return "查询FTP目录异常：" + ex.Message.ToString();
            }
        }

        public string FtpGetPortIIS7(string strFtpSite)
        {
            try
            {
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    Binding b = FtpGetBinding(iisManager.Sites[strFtpSite]);
                    if (b == null)
                    {
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    // The port comes from the binding's end point, which is parsed from its
                    // "ip:port:host" text.
                    return b.EndPoint.Port.ToString();
                }
            }
            catch (Exception ex)
            {
                return "获取FTP端口异常：" + ex.Message.ToString();
            }
        }

        /// <summary>
        /// 改写ftp绑定"ip:port:host"中的端口
        /// </summary>
        public string FtpSetPortIIS7(string strFtpSite, string strPort)
        {
            try
            {
                // The port is parsed before the configuration is opened, so non-numeric text goes
                // to the catch with nothing opened; null text becomes port 0.
                int iPort = Convert.ToInt32(strPort);
                using (ServerManager iisManager = ServerManager.OpenRemote("localhost"))
                {
                    Binding b = FtpGetBinding(iisManager.Sites[strFtpSite]);
                    if (b == null)
                    {
                        return "FTP站点" + strFtpSite + "不存在";
                    }
                    string strInfo = b.BindingInformation;
                    // Searching from the end finds the colons around the port even when the
                    // address itself holds colons. For "*:21:" with port 2121, iHostIndex is 4 and
                    // iPortIndex is 1, giving "*:" + "2121" + ":".
                    int iHostIndex = strInfo.LastIndexOf(':');
                    int iPortIndex = strInfo.LastIndexOf(':', iHostIndex - 1);
                    b.BindingInformation = strInfo.Substring(0, iPortIndex + 1) + iPort.ToString() + strInfo.Substring(iHostIndex);
                    iisManager.CommitChanges();
                }
                return "";
            }
            catch (Exception ex)
            {
                return "设置FTP端口异常：" + ex.Message.ToString();
            }
        }

        #region IIS6 metabase

        /// <summary>
        /// Matching ignores case, so "Bob" finds a child named "bob". The result is null when no
        /// child matches.
        /// </summary>
        private static DirectoryEntry FtpFindVdirIIS6(DirectoryEntry root, string strFtpUser)
        {
            foreach (DirectoryEntry child in root.Children)
            {
                if (string.Equals(child.Name, strFtpUser, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }

        public string FtpCreateVdirIIS6(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            try
            {
                UserCore.UserSetPassword(strFtpUser, strFtpPass);
                using (DirectoryEntry root = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root"))
                {
                    // An existing child is reused, so a second call updates it instead of adding
                    // another.
                    DirectoryEntry vdir = FtpFindVdirIIS6(root, strFtpUser) ?? root.Children.Add(strFtpUser, "IIsFtpVirtualDir");
                    vdir.Properties["Path"].Value = strFtpPath;
                    vdir.Properties["AccessRead"].Value = true;
                    vdir.Properties["AccessWrite"].Value = true;
                    // The directory is committed before the IP list is written, so it stays even
                    // if the IP step throws.
                    vdir.CommitChanges();
                    // IIS6的IP列表项为"ip, mask"
                    List<object> listIp = new List<object>();
                    foreach (string strIp in ObrovikCommon.SplitSection(strIpContent.Replace(" ", "").Replace("，", "|").Replace(",", "|"), '|'))
                    {
                        listIp.Add(strIp.IndexOf(':') == -1 ? strIp + ", 255.255.255.255" : strIp.Replace(":", ", "));
                    }
                    // Only the exact texts "true" and "1" mean allow-all; any other text,
                    // including "True", is false.
                    ObrovikCommon.ObrovikIis6SetIp(vdir, strIpAllowAll == "true" || strIpAllowAll == "1", listIp.ToArray());
                }
                return "";
            }
            catch (Exception ex)
            {
                return "创建FTP目录异常：" + ex.Message.ToString();
            }
        }

        public string FtpDeleteVdirIIS6(string strFtpUser, string strFtpSite)
        {
            try
            {
                using (DirectoryEntry root = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root"))
                {
                    DirectoryEntry vdir = FtpFindVdirIIS6(root, strFtpUser);
                    if (vdir != null)
                    {
                        // The removal is committed on the parent entry, which holds the child
                        // list.
                        root.Children.Remove(vdir);
                        root.CommitChanges();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "删除FTP目录异常：" + ex.Message.ToString();
            }
        }

        public string FtpExistsVdirIIS6(string strFtpUser, string strFtpSite)
        {
            try
            {
                using (DirectoryEntry root = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root"))
                {
                    // A site path that cannot be opened throws here and comes back as message
                    // text, not "0".
                    return FtpFindVdirIIS6(root, strFtpUser) == null ? "0" : "1";
                }
            }
            catch (Exception ex)
            {
                return "查询FTP目录异常：" + ex.Message.ToString();
            }
        }

        /// <summary>
        /// ServerBindings为"ip:port:host"
        /// </summary>
        public string FtpGetPortIIS6(string strFtpSite)
        {
            try
            {
                using (DirectoryEntry site = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite))
                {
                    // Only the first ServerBindings entry is read. ":21:" splits into "", "21" and
                    // "", so index 1 is the port.
                    return site.Properties["ServerBindings"][0].ToString().Split(':')[1];
                }
            }
            catch (Exception ex)
            {
                return "获取FTP端口异常：" + ex.Message.ToString();
            }
        }

        public string FtpSetPortIIS6(string strFtpSite, string strPort)
        {
            try
            {
                int iPort = Convert.ToInt32(strPort);
                using (DirectoryEntry site = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite))
                {
                    // The first binding's address and host are kept and only its port replaced.
                    // Assigning Value sets the whole ServerBindings list to this one entry.
                    string[] arBinding = site.Properties["ServerBindings"][0].ToString().Split(':');
                    site.Properties["ServerBindings"].Value = arBinding[0] + ":" + iPort.ToString() + ":" + arBinding[2];
                    site.CommitChanges();
                }
                return "";
            }
            catch (Exception ex)
            {
                return "设置FTP端口异常：" + ex.Message.ToString();
            }
        }

        #endregion
    }
}
