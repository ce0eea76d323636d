/*
 * Manages a local IIS server through COM: sites, application pools, SSL bindings, FTP virtual
 * directories, script mappings, disk quotas, plus AES string helpers. Each public method checks
 * its string arguments, opens its own ServerManager on localhost, hands the work to IISCore,
 * ApplicationPoolCore, SSLCore, FtpCore, QuotaDiskCore or EncryptCore, commits and disposes. Calls
 * share no state except the IIS configuration itself. Failures come back as returned strings, with
 * most catch blocks turning an exception into a labelled message. The site-building methods chain
 * private helpers that each commit on their own, join their messages, and wrap the total in an ok:
 * or err: envelope chosen by searching for failure words.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Web.Administration;
using System.DirectoryServices;


namespace Obrovik
{
    /// <summary>
    /// Outer class that only holds the nested COM interface and the WebManager implementation; it
    /// keeps no fields or state of its own.
    /// </summary>
    public class Obrovik
    {
        /// <summary>
        /// COM contract implemented by WebManager; the fixed GUID is the interface identity COM
        /// clients bind to, and as a dual interface its member order is part of that contract.
        /// Several public WebManager methods, such as OBROVIK_SiteDelete, OBROVIK_SiteSetLimit,
        /// OBROVIK_SetIsapiCgiFunction and OBROVIK_SiteSetDomainEx, are not declared here.
        /// </summary>
        [System.Runtime.InteropServices.Guid("599812FB-B832-48A1-ACEA-F28601BF0E7E")]
        [System.Runtime.InteropServices.ComVisible(true)]
        public interface IWebManager
        {
            string GetVersion();
            /// <summary>
            /// Builds a site plus its pool with 32-bit and classic mode switched on; site name,
            /// user, password and root path must be non-empty.
            /// </summary>
            string OBROVIK_SiteCreateAdmin(string strSiteName, string strUser, string strPass, string strRootPath, string strPoolName, string strIisid);
            /// <summary>
            /// Returns an "ok:&lt;info&gt;...&lt;/info&gt;" or "err:&lt;info&gt;...&lt;/info&gt;"
            /// envelope on a full run, or a bare validation message; only strIsSubSite equal to
            /// "true" skips adding start.html to the default documents.
            /// </summary>
            string OBROVIK_SiteCreate(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404,string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false");
            string OBROVIK_SiteEdit(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false");
            /// <summary>
            /// Deletes the named site first, then rebuilds it with the given IIS id, so any
            /// bindings or settings not passed in are lost.
            /// </summary>
            string OBROVIK_SiteReCreate(string strSiteName, string strIisid, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false");
            /// <summary>
            /// Same rebuild as OBROVIK_SiteReCreate, but it also normalises the path, creates the
            /// directory and never adds start.html.
            /// </summary>
            string OBROVIK_SubSiteReCreate(string strSiteName, string strIisid, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404,string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll);
            string OBROVIK_SiteList(string runStatus);
            string OBROVIK_PoolList();
            /// <summary>
            /// Returns the code from SITE_GetState, or 0 when the name is empty, the site is
            /// missing or any exception occurs.
            /// </summary>
            long OBROVIK_SiteGetState(string siteName);
            string OBROVIK_SiteSetState(string strSiteName, string strStartFlag = "Start");
            /// <summary>
            /// Returns 1 or 0 as a long rather than a bool; 0 also covers empty input and
            /// exceptions.
            /// </summary>
            long OBROVIK_IsSiteExist(string siteName);
            /// <summary>
            /// Checks the application pool collection, not site applications.
            /// </summary>
            long OBROVIK_IsAppExist(string appName);
            /// <summary>
            /// strCertHash must be exactly 40 characters or the call returns a validation message
            /// without touching IIS.
            /// </summary>
            string OBROVIK_SiteCreateSSL(string siteName, string strDomain, string strCertHash);
            string OBROVIK_SiteAddSSL(string siteName, string strDomain, string strCertHash);
            string OBROVIK_SiteDeleteSSL(string siteName);
            bool OBROVIK_SiteSslExist(string siteName);
            bool OBROVIK_SiteExist(string siteName);


            /// <summary>
            /// Returns "0" for an empty drive name without calling QuotaDiskCore.
            /// </summary>
            string OBROVIK_QuotaDiskIsEnabled(string strDiskName);


            /// <summary>
            /// An empty strFtpSite selects the default FTP site name; IIS 6 and later versions take
            /// different code paths.
            /// </summary>
            string OBROVIK_FtpCreateVdir(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite);
            string OBROVIK_FtpEditVdir(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite);
            string OBROVIK_FtpDeleteVdir(string strFtpUser,string strFtpSite);
            string OBROVIK_FtpExistsVdir(string strFtpUser,string strFtpSite);
            string OBROVIK_FtpGetPort(string strFtpSite);
            string OBROVIK_FtpSetPort(string strFtpSite, string strPort);


            /// <summary>
            /// Empty or null input is returned unchanged by the encrypt side only.
            /// </summary>
            string OBROVIK_AesEncrypt(string str, string key);
            string OBROVIK_AesDecrypt(string str, string key);

            /// <summary>
            /// Each returns 1 when the matching ASP.NET entry in isapiCgiRestriction is allowed,
            /// otherwise 0.
            /// </summary>
            long OBROVIK_GetDotNet1();
            long OBROVIK_GetDotNet2();
            long OBROVIK_GetDotNet4();
            /// <summary>
            /// strAddFlag "0" or "false" (any case) removes the mapping; any other value adds it.
            /// </summary>
            string OBROVIK_SiteSetAspMapping(string strSiteName, string strScriptType, string strAddFlag);
            string OBROVIK_SiteSetPhpMapping(string strSiteName, string strScriptType, string strPhpPath, string strAddFlag);
            string OBROVIK_SiteSetShtmlMapping(string strSiteName, string strScriptType, string strAddFlag);
       

            string OBROVIK_SiteSetLogDirectory(string strSiteName, string strLogPath);
            
            string OBROVIK_SiteChangeName(string strOldSiteName, string strNewSiteName);
            /// <summary>
            /// strDelFile defaults to "0".
            /// </summary>
            string OBROVIK_HostDelete(string strSiteName, string strUser, string strFtpSite, string strSitePath, string strPoolName, string strDelFile = "0");
            string OBROVIK_SubSiteDelete(string strSiteName, string strPoolName);
            string OBROVIK_SiteSetDomain(string strSiteName, string strDomain);

            string OBROVIK_SiteSetDefaultDoc(string strSiteName, string strDefaultDoc);
            string OBROVIK_SiteSet404(string strSiteName, string str404);
            string OBROVIK_SiteSet301(string strSiteName, string str301);

            /// <summary>
            /// Only "true" or "1", with exact case, enables 32-bit mode.
            /// </summary>
            string OBROVIK_PoolEnable32bit(string strPoolName, string strFlag);
          
            string OBROVIK_SiteSetIpSecurity(string strSiteName, string strIpContent, string strIpAllowAll);

            /// <summary>
            /// Only "true" (any case) turns on classic mode or 32-bit mode here; "1" does not.
            /// </summary>
            string OBROVIK_PoolSet(string strPoolName, string strAspxVer, string strPoolClassicMode, string strPool32Bit);
            string OBROVIK_SiteSetFtpPassword(string strSiteName, string strUser, string strPass);
            string OBROVIK_SiteSetWebPassword(string strSiteName, string strUser, string strPass);
        }

        public Obrovik()
        {
        }

        /// <summary>
        /// Concrete COM class, creatable by this ProgId; every method reopens the IIS
        /// configuration, so an instance carries nothing between calls.
        /// </summary>
        [System.Runtime.InteropServices.ProgId("Obrovik.WebManager")]
        [System.Runtime.InteropServices.ComVisible(true)]
        [System.Runtime.InteropServices.Guid("B3D31C14-1F3D-4A78-A60E-79CE2E4E7407")]
        public class WebManager : IWebManager
        {
            public string GetVersion()
            {
                // Fixed label string returned without any IIS access.
                return "蓝舟主机大师V4.1.0";
            }

            public string OBROVIK_SiteList(string runStatus)
            {
                try
                {
                    // OpenRemote on "localhost" edits the local server configuration; the using
                    // block disposes the ServerManager on every path, including returns from
                    // inside it.
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // runStatus is passed through unchecked; the list format is whatever
                        // SITE_ListSites produces.
                        return iisSys.SITE_ListSites(runStatus);

                    }

                }
                catch (Exception ex)
                {
                    // Exceptions are not thrown to the COM caller; they become a labelled message
                    // carrying the exception text.
                    return "列表网站异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_PoolList()
            {
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        ApplicationPoolCore poolSys = new ApplicationPoolCore(svrMgr);
                        // Returns the pool listing string from POOL_ListAppPools unchanged.
                        return poolSys.POOL_ListAppPools();
                    }

                }
                catch (Exception ex)
                {
                    return "列表程序池异常：" + ex.Message.ToString();
                }

            }

            public string OBROVIK_SiteCreateAdmin(string strSiteName, string strUser, string strPass, string strRootPath, string strPoolName, string strIisid)
            {
                // strPoolName and strIisid are not checked here; an empty pool name instead makes
                // ObrovikPoolCreate return the parameter-error text, which sends the result into
                // the err branch below.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strRootPath.Length == 0)
                {
                    return "参数错误";
                }

                // The root path is checked before any pool or site is touched, so a rejected path
                // leaves IIS unchanged.
                if (ObrovikCommon.ApiIsSafePath(strRootPath) == false)
                {
                    return "不安全的路径";
                }

                string strError = "";
                // The pool is created before the site so the site can reference it; each helper
                // commits its own ServerManager, so later helpers reopen the configuration and see
                // earlier changes.
                strError += ObrovikPoolCreate(strPoolName);
                strError += ObrovikCreateAdminSite(strSiteName, strUser, strPass, strRootPath, strPoolName, strIisid);
                // Arguments "1" and "Classic" trace through ObrovikSetSitePool to 32-bit on and
                // classic mode on ("classic" matches after ToLower); the empty string is passed as
                // the ASP.NET version.
                strError += ObrovikSetSitePool(strSiteName, strPoolName, "1", "Classic","");
                // Starts the site; the returned message is discarded, so a failed start never
                // changes the envelope.
                OBROVIK_SiteSetState(strSiteName, "Start");
                // Success means none of the three Chinese failure words (failure, error,
                // exception) appears anywhere in the joined helper messages. Example: all helpers
                // return "" and the result is "ok:<info></info>"; a pool exception message yields
                // "err:<info>...</info>".
                if (strError.IndexOf("失败") == -1 && strError.IndexOf("错误") == -1
                    && strError.IndexOf("异常") == -1)
                {
                    //创建成功
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }
                    // IndexOf != 0 is a prefix test: "ok:" is added unless the string already
                    // starts with it.
                    if (strError.IndexOf("ok:") != 0)
                    {
                        strError = "ok:" + strError;
                    }
                }
                else
                {
                    //创建失败
                    if (strError.IndexOf("<info>") == -1)
                    {
                        // Same wrapping rule as the success branch; a message already holding an
                        // info tag is not wrapped again.
                        strError = "<info>" + strError + "</info>";
                    }
                    // The err: prefix is added only when it is not already at the start.
                    if (strError.IndexOf("err:") != 0)
                    {
                        strError = "err:" + strError;
                    }
                }
                // Every backslash becomes a forward slash and every double quote becomes a pipe,
                // e.g. a message naming D:\web\a comes back as D:/web/a.
                strError = strError.Replace("\\", "/");
                strError = strError.Replace("\"", "|");
                return strError;
            }




            public string OBROVIK_SiteCreate(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404,string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
            {
                // Site name, user, password, path and domains are required; the root path may be
                // empty and then falls back to strPath below.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }

                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;
                }

                // Both paths are checked after the root-path fallback, so an empty root is
                // validated as the site path.
                if (ObrovikCommon.ApiIsSafePath(strPath) == false || ObrovikCommon.ApiIsSafePath(strRootPath) == false)
                {
                    return "不安全的路径";
                }

                string strError = "";
                strError += ObrovikPoolCreate(strPoolName);
                // An empty IIS id is passed, leaving the choice of id to SITE_CreateSite.
                strError += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, "");

                // Non-subsites get start.html appended as a comma-separated entry: "index.html"
                // becomes "index.html,start.html", and "" becomes ",start.html". Any value already
                // containing the text start.html, even as part of a longer name, is left alone.
                if (strIsSubSite != "true")
                {
                    if (strDefaultDoc.IndexOf("start.html") == -1)
                    {
                        strDefaultDoc = strDefaultDoc + ",start.html";
                    }
                }

                // Remaining settings are applied by a separate ServerManager after creation has
                // been committed; its message is appended for the envelope check.
                strError += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode,strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404,strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                // Pool assignment and pool settings run last, after the edit, so they decide the
                // site's final pool.
                strError += ObrovikSetSitePool(strSiteName, strPoolName, strPool32Bit, strPoolClassicMode,strAspxVer);
                // Start attempt whose result is ignored, as in OBROVIK_SiteCreateAdmin.
                OBROVIK_SiteSetState(strSiteName, "Start");


                // Same ok:/err: envelope rules as OBROVIK_SiteCreateAdmin, applied to the joined
                // create, edit and pool messages.
                if (strError.IndexOf("失败") == -1 && strError.IndexOf("错误") == -1
                    && strError.IndexOf("异常") == -1)
                {
                    //创建成功
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }
                    if (strError.IndexOf("ok:") != 0)
                    {
                        strError = "ok:" + strError;
                    }


                }
                else
                {
                    //创建失败
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }

                    if (strError.IndexOf("err:") != 0)
                    {
                        strError = "err:" + strError;
                    }
                }

                // Backslashes and double quotes are rewritten exactly as in the other
                // site-building methods.
                strError = strError.Replace("\\", "/");
                strError = strError.Replace("\"", "|");
                return strError;
            }

            public string OBROVIK_SiteEdit(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode,string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404,string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
            {
                // Validation and root-path fallback match OBROVIK_SiteCreate; no site is created,
                // and start.html is not added here.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;
                }

                if (ObrovikCommon.ApiIsSafePath(strPath) == false || ObrovikCommon.ApiIsSafePath(strRootPath) == false)
                {
                    return "不安全的路径";
                }

                string strError = "";
                // Makes sure the pool exists, but its message is not appended, so an empty pool
                // name or a pool exception does not show up in this envelope.
                ObrovikPoolCreate(strPoolName);

                // The edit and then the pool assignment are the only messages that decide ok: or
                // err: here.
                strError += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404,strIisLinkNum, strBandWidth, strSpace,  strIpContent, strIpAllowAll, strIsSubSite);
                strError += ObrovikSetSitePool(strSiteName, strPoolName, strPool32Bit, strPoolClassicMode, strAspxVer);

                if (strError.IndexOf("失败") == -1 && strError.IndexOf("错误") == -1
                    && strError.IndexOf("异常") == -1)
                {
                    //创建成功
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }
                    if (strError.IndexOf("ok:") != 0)
                    {
                        strError = "ok:" + strError;
                    }


                }
                else
                {
                    //创建失败
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }

                    if (strError.IndexOf("err:") != 0)
                    {
                        strError = "err:" + strError;
                    }
                }

                strError = strError.Replace("\\", "/");
                strError = strError.Replace("\"", "|");
                return strError;
            }

            public string OBROVIK_SiteReCreate(string strSiteName, string strIisid, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode,string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
            {
                // Same required fields as OBROVIK_SiteCreate; strIisid is not checked.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;
                }

                if (ObrovikCommon.ApiIsSafePath(strPath) == false || ObrovikCommon.ApiIsSafePath(strRootPath) == false)
                {
                    return "不安全的路径";
                }

                // The existing site is deleted and committed before the pool and site are created
                // again, so the name is free when SITE_CreateSite runs. A delete failure adds an
                // exception message and forces err: even if the rebuild succeeds.
                string strError = "";

                // 先删除站点
                strError += OBROVIK_SiteDelete(strSiteName);

                // 然后创建
                strError += ObrovikPoolCreate(strPoolName);
                // strIisid is passed on so the rebuilt site can take that id instead of one chosen
                // by SITE_CreateSite.
                strError += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);

                // Same start.html rule as OBROVIK_SiteCreate, driven by strIsSubSite.
                if (strIsSubSite != "true")
                {
                    if (strDefaultDoc.IndexOf("start.html") == -1)
                    {
                        strDefaultDoc = strDefaultDoc + ",start.html";
                    }
                }

                strError += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404,strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                // Pool settings are applied last, after the edit, as in OBROVIK_SiteCreate.
                strError += ObrovikSetSitePool(strSiteName, strPoolName, strPool32Bit, strPoolClassicMode, strAspxVer);

                // Same ok:/err: envelope as the other builders, now also covering the delete
                // message.
                if (strError.IndexOf("失败") == -1 && strError.IndexOf("错误") == -1
                    && strError.IndexOf("异常") == -1)
                {
                    //创建成功
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }
                    if (strError.IndexOf("ok:") != 0)
                    {
                        strError = "ok:" + strError;
                    }


                }
                else
                {
                    //创建失败
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }

                    if (strError.IndexOf("err:") != 0)
                    {
                        strError = "err:" + strError;
                    }
                }

                strError = strError.Replace("\\", "/");
                strError = strError.Replace("\"", "|");
                return strError;
            }

            public string OBROVIK_SubSiteReCreate(string strSiteName, string strIisid, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode,string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404,string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll)
            {
                // The root path falls back to strPath before the normalisation below, so a
                // defaulted root keeps the path as it arrived.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;
                }

                // The C# literal "\\\\" is two backslash characters, so each doubled separator
                // collapses to one: D:\web\\a becomes D:\web\a.
                strPath = strPath.Replace("\\\\", "\\");
                // A trailing backslash is added when the last character is not one: D:\web\a
                // becomes D:\web\a\.
                if (ObrovikCommon.GetRightSubstring(strPath, 1) != "\\")
                {
                    strPath = strPath + "\\";
                }

                // Both paths are checked only after normalisation of strPath, and before anything
                // is written to disk or IIS.
                if (ObrovikCommon.ApiIsSafePath(strPath) == false || ObrovikCommon.ApiIsSafePath(strRootPath) == false)
                {
                    return "不安全的路径";
                }


                // The site directory is created on disk when missing; this happens even if the IIS
                // steps below later fail.
                if (ObrovikFile.IsDirExists(strPath) == false)
                {
                    ObrovikFile.CreateDirTree(strPath);
                }


                string strError = "";

                // 先删除站点
                strError += OBROVIK_SiteDelete(strSiteName);

                // 然后创建
                strError += ObrovikPoolCreate(strPoolName);
                strError += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);

                // "false" is passed as the subsite flag, and start.html is never appended in this
                // method.
                strError += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404,strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, "false");

                // Pool assignment and settings come last, as in the other builders.
                strError += ObrovikSetSitePool(strSiteName, strPoolName, strPool32Bit, strPoolClassicMode, strAspxVer);

                if (strError.IndexOf("失败") == -1 && strError.IndexOf("错误") == -1
                    && strError.IndexOf("异常") == -1)
                {
                    //创建成功
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }
                    if (strError.IndexOf("ok:") != 0)
                    {
                        strError = "ok:" + strError;
                    }


                }
                else
                {
                    //创建失败
                    if (strError.IndexOf("<info>") == -1)
                    {
                        strError = "<info>" + strError + "</info>";
                    }

                    if (strError.IndexOf("err:") != 0)
                    {
                        strError = "err:" + strError;
                    }
                }

                strError = strError.Replace("\\", "/");
                strError = strError.Replace("\"", "|");
                return strError;
            }

            public long OBROVIK_SiteGetState(string siteName)
            {
                // An empty name returns 0 without opening IIS; a null name would fail on Length
                // before the try.
                if (siteName.Length == 0)
                {
                    return 0;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // A missing site falls through to return 0, the same value used for empty
                        // input and exceptions, so callers cannot tell these apart.
                        if (iisSys.SITE_IsExists(siteName) == true)
                        {
                            return iisSys.SITE_GetState(siteName);
                        }
                    }
                    return 0;
                }
                catch (Exception)
                {
                    return 0;
                }
            }

            public string OBROVIK_SiteSetLimit(string strSiteName, string strIisLinkNum, string strBandWidth)
            {
                // Only the site name is checked; the link count and bandwidth strings go unchanged
                // to SITE_SetSiteLimit.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        if (iisSys.SITE_IsExists(strSiteName) == true)
                        {
                            string strError = iisSys.SITE_SetSiteLimit(strSiteName, strIisLinkNum, strBandWidth);
                            // Changes are saved through IISCore's SaveChange instead of calling
                            // CommitChanges on the ServerManager directly.
                            iisSys.SaveChange();
                            return strError;
                        }
                    }
                    // A missing site returns an empty string, which is the same result as a
                    // successful change with no message.
                    return "";

                }
                catch (Exception ex)
                {
                    return "设置网站限制参数异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// The existence check runs first, so asking to start or stop an unknown site returns
            /// "" without error.
            /// </summary>
            public string OBROVIK_SiteSetState(string strSiteName, string strStartFlag = "Start")
            {
                //strStartFlag:Start,Stop
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }
                
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        if (iisSys.SITE_IsExists(strSiteName) == true)
                        {
                            // strStartFlag is passed through as given; the comment above lists
                            // Start and Stop as the values used.
                            return iisSys.SITE_SetState(strSiteName, strStartFlag);
                        }
                    }
                    return "";

                }
                catch (Exception ex)
                {
                    return "设置网站状态异常：" + ex.Message.ToString();
                }
            }

            public long OBROVIK_IsSiteExist(string siteName)
            {
                long result = 0;
                // Null or empty names return 0, as do exceptions.
                if (string.IsNullOrEmpty(siteName))
                {
                    return result;
                }
                
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // The bool is turned into 1 or 0 for the long COM return type.
                        return (iisSys.SITE_IsExists(siteName) ? 1 : 0);
                    }

                }
                catch (Exception)
                {
                    return result;
                }
            }

            public long OBROVIK_IsAppExist(string appName)
            {
                long result = 0;
                // Despite the name, the check below looks up application pools by this name.
                if (string.IsNullOrEmpty(appName))
                {
                    return result;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);
                        // 1 when the pool exists, 0 otherwise; any exception also gives 0.
                        return appSys.POOL_CheckAppPoolExists(appName) ? 1 : 0;
                    }

                }
                catch (Exception)
                {
                    return result;
                }
            }

            public string OBROVIK_SiteCreateSSL(string siteName, string strDomain, string strCertHash)
            {
                // Length <= 0 acts as an empty check, since string length is never negative.
                if (siteName.Length <= 0)
                {
                    return "参数错误。";
                }
                // 40 characters is the length of a SHA-1 certificate thumbprint written in hex;
                // any other length is rejected before IIS is opened.
                if (strCertHash.Length != 40)
                {
                    return "参数错误。";                
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        SSLCore sslctrl = new SSLCore(svrMgr);
                        strError = sslctrl.CreateSSL(siteName, strDomain, strCertHash);
                        // Changes are committed whatever message CreateSSL returned, so a partly
                        // applied change is saved too.
                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "创建证书异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// Same checks and commit rule as OBROVIK_SiteCreateSSL, but this adds a binding
            /// through SiteAddSSL.
            /// </summary>
            public string OBROVIK_SiteAddSSL(string siteName, string strDomain, string strCertHash)
            {
                if (siteName.Length <= 0)
                {
                    return "参数错误。";
                }
                if (strCertHash.Length != 40)
                {
                    return "参数错误。";
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        SSLCore sslctrl = new SSLCore(svrMgr);
                        strError = sslctrl.SiteAddSSL(siteName, strDomain, strCertHash);
                        
                        // Committed regardless of the message in strError.
                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "添加证书异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteDeleteSSL(string siteName)
            {
                if (siteName.Length <= 0)
                {
                    return "参数错误";
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // When the site is missing nothing is done, and the method still returns
                        // "".
                        if (iisSys.SITE_IsExists(siteName) == true)
                        {
                            SSLCore sslctrl = new SSLCore(svrMgr);
                            // Commits only when SiteDeleteSSL reports that it changed something.
                            if (sslctrl.SiteDeleteSSL(siteName) == true)
                            {
                                svrMgr.CommitChanges();
                            }
                        }
                    }
                    return "";
                }
                catch (Exception ex)
                {
                    return "删除证书异常：" + ex.Message.ToString();
                }
            }

            public bool OBROVIK_SiteSslExist(string siteName)
            {
                // Empty name, missing site and exceptions all return false.
                if (siteName.Length <= 0)
                {
                    return false;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        if (iisSys.SITE_IsExists(siteName) == true)
                        {
                            SSLCore sslctrl = new SSLCore(svrMgr);
                            // Only reached for an existing site; the answer comes from SSLCore.
                            return sslctrl.SiteSslExist(siteName);
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            }

            public bool OBROVIK_SiteExist(string siteName)
            {

                // An empty name returns false without opening IIS.
                if (siteName.Length == 0)
                {
                    return false;
                }
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // Any exception while opening or reading the configuration also yields
                        // false.
                        return iisSys.SITE_IsExists(siteName);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public string OBROVIK_QuotaDiskIsEnabled(string strDiskName)
            {
                // An empty drive name returns "0" instead of the parameter-error text the other
                // methods use.
                if (strDiskName.Length == 0)
                {
                    return "0";
                }
                
                // Runs without a ServerManager; QuotaDiskCore handles the drive directly.
                return QuotaDiskCore.QuotaDiskIsEnabled(strDiskName);
            }

            public string OBROVIK_QuotaSetSizeOfUser(string strVolume, string strUserName, string strSizeMB)
            {
                // Volume and user name must be set; strSizeMB is passed to QuotaDiskCore
                // unchecked.
                if (strVolume.Length == 0 || strUserName.Length == 0)
                {
                    return "参数错误";
                }

                return QuotaDiskCore.QuotaSetSizeOfUser(strVolume, strUserName, strSizeMB);
            }


            public string OBROVIK_FtpCreateVdir(string strFtpUser, string strFtpPass, string strFtpPath,string strIpContent, string strIpAllowAll,string strFtpSite)
            {
                // Only the user is required; password, path and IP settings go unchecked to
                // FtpCore.
                if (strFtpUser.Length == 0)
                {
                    return "参数错误";
                }

                // An empty FTP site argument selects the default name FTP_OBROVIK.
                if (strFtpSite.Length == 0)
                {
                    strFtpSite = "FTP_OBROVIK";
                }



                // IIS 6 and later versions use separate FtpCore methods; the check is repeated in
                // each FTP entry point.
                if (ObrovikCommon.IsIIS6())
                {
                    // The comparison is made on the upper-cased value, so any casing of the
                    // default name is replaced on IIS 6.
                    if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                    {
                        strFtpSite = "97080222";
                    }

                    // On IIS 6 the IP content and allow-all flag go to FtpCore along with the
                    // directory details in a single call.
                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpCreateVdirIIS6(strFtpUser, strFtpPass, strFtpPath, strIpContent, strIpAllowAll, strFtpSite);
                }
                else
                {
                    FtpCore ftpCore = new FtpCore();
                    // On later IIS versions the virtual directory is created first, then the IP
                    // rules are applied in a second call.
                    string strError = ftpCore.FtpCreateVdirIIS7(strFtpUser, strFtpPass, strFtpPath, strFtpSite);
                    // The IP-rule result is discarded; only the creation message is returned.
                    ftpCore.FtpSetIpSecurityIIS7(strFtpUser, strIpContent, strIpAllowAll, strFtpSite);
                    return strError;
                }

            }

            public string OBROVIK_FtpEditVdir(string strFtpUser, string strFtpPass, string strFtpPath,string strIpContent, string strIpAllowAll,string strFtpSite)
            {
                // Editing is the same call as creating, so both go through the same FtpCore
                // methods with the same arguments.
                return OBROVIK_FtpCreateVdir(strFtpUser, strFtpPass, strFtpPath, strIpContent, strIpAllowAll, strFtpSite);
            }

            public string OBROVIK_FtpDeleteVdir(string strFtpUser,string strFtpSite)
            {
                // An empty user returns the parameter-error text; the site name defaults and is
                // remapped on IIS 6 as in OBROVIK_FtpCreateVdir.
                if (strFtpUser.Length == 0)
                {
                    return "参数错误";
                }
                if (strFtpSite.Length == 0)
                {
                    strFtpSite = "FTP_OBROVIK";
                }

                if (ObrovikCommon.IsIIS6())
                {
                    if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                    {
                        strFtpSite = "97080222";
                    }

                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpDeleteVdirIIS6(strFtpUser, strFtpSite);
                }
                else
                {
                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpDeleteVdirIIS7(strFtpUser, strFtpSite);
                }
            }

            public string OBROVIK_FtpExistsVdir(string strFtpUser,string strFtpSite)
            {
                // An empty user returns "0", the same value FtpCore's "does not exist" answer is
                // compared against by callers of this string.
                if (strFtpUser.Length == 0)
                {
                    return "0";
                }

                if (strFtpSite.Length == 0)
                {
                    strFtpSite = "FTP_OBROVIK";
                }

                if (ObrovikCommon.IsIIS6())
                {
                    if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                    {
                        strFtpSite = "97080222";
                    }

                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpExistsVdirIIS6(strFtpUser, strFtpSite);
                }
                else
                {
                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpExistsVdirIIS7(strFtpUser, strFtpSite);
                }
            }

            public string OBROVIK_FtpGetPort(string strFtpSite)
            {
                // The same default name and IIS 6 remapping as the other FTP methods apply.
                if (strFtpSite.Length == 0)
                {
                    strFtpSite = "FTP_OBROVIK";
                }

                if (ObrovikCommon.IsIIS6())
                {
                    if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                    {
                        strFtpSite = "97080222";
                    }

                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpGetPortIIS6(strFtpSite);
                }
                else
                {
                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpGetPortIIS7(strFtpSite);
                }
            }

            /// <summary>
            /// strPort is passed to FtpCore unchecked.
            /// </summary>
            public string OBROVIK_FtpSetPort(string strFtpSite, string strPort)
            {
                if (strFtpSite.Length == 0)
                {
                    strFtpSite = "FTP_OBROVIK";
                }

                if (ObrovikCommon.IsIIS6())
                {
                    if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                    {
                        strFtpSite = "97080222";
                    }

                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpSetPortIIS6(strFtpSite, strPort);
                }
                else
                {
                    FtpCore ftpCore = new FtpCore();
                    return ftpCore.FtpSetPortIIS7(strFtpSite, strPort);
                }
            }

            public string OBROVIK_AesEncrypt(string str, string key)
            {
                // Null or empty input is returned as is, so encrypting "" gives "" rather than a
                // ciphertext.
                if (string.IsNullOrEmpty(str))
                {
                    return str;
                }
                
                return EncryptCore.AesEncrypt(str, key);
            }

            public string OBROVIK_AesDecrypt(string str, string key)
            {
                // No guard here: empty or null input and the key go straight to
                // EncryptCore.AesDecrypt.
                return EncryptCore.AesDecrypt(str, key);
            }
            /// <summary>
            /// Scans the isapiCgiRestriction list in applicationHost.config and returns 1 at the
            /// first entry matching the 1.1 description that is allowed, otherwise 0.
            /// </summary>
            public long OBROVIK_GetDotNet1()
            {
                long result = 0;
                
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        Configuration config = svrMgr.GetApplicationHostConfiguration();
                        ConfigurationSection configSection = config.GetSection(
                            "system.webServer/security/isapiCgiRestriction");

                        ConfigurationElementCollection configCollection = configSection.GetCollection();

                        foreach (ConfigurationElement element in configCollection)
                        {
                            // Both attributes are lowered before comparison, so "True" and
                            // "ASP.NET v1.1.4322" still match.
                            string strAllowed = element["allowed"].ToString();
                            string strDescription = element["description"].ToString();

                            strAllowed = strAllowed.ToLower();
                            strDescription = strDescription.ToLower();


                            // The description must match the whole string exactly after lowering;
                            // an entry with extra text is not counted.
                            if (strDescription == "asp.net v1.1.4322" && strAllowed == "true")
                            {
                                result = 1;
                                return result;
                            }
                        } // end foreach
                    }
                }
                catch
                {
                }

                // Any exception is swallowed by the empty catch, so an unreadable configuration
                // reads as not enabled.
                return result;
            }

            /// <summary>
            /// Sets the allowed flag on every isapiCgiRestriction entry whose lowered path contains
            /// the lowered strPath, then commits; returns 1 if at least one entry matched.
            /// </summary>
            public long OBROVIK_SetIsapiCgiFunction(string strPath ,bool bEnable)
            {
                long result = 0;
                strPath = strPath.ToLower();

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        Configuration config = svrMgr.GetApplicationHostConfiguration();
                        ConfigurationSection configSection = config.GetSection(
                            "system.webServer/security/isapiCgiRestriction");

                        ConfigurationElementCollection configCollection = configSection.GetCollection();


                        foreach (ConfigurationElement element in configCollection)
                        {
                            string strExePath = element["path"].ToString();
                            strExePath = strExePath.ToLower();
                            // This is a substring match, so one call can change several entries:
                            // "v4.0.30319" changes every entry whose path contains that text.
                            if (strExePath.Contains(strPath))
                            {
                                if (bEnable)
                                {
                                    element["allowed"] = "true";
                                }
                                else
                                {
                                    element["allowed"] = "false";
                                }

                                result = 1;
                            }
                        }

                        // Nothing is committed when no entry matched, and the result stays 0.
                        if (result == 1)
                        {
                            svrMgr.CommitChanges();
                        }
                    }

                }
                catch
                {
                }

                // Exceptions are swallowed by the empty catch, so the caller only sees the value
                // of result at that point.
                return result;
            }

            /// <summary>
            /// Same scan as OBROVIK_GetDotNet1, matching the v2.0.50727 description.
            /// </summary>
            public long OBROVIK_GetDotNet2()
            {
                long result = 0;

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        Configuration config = svrMgr.GetApplicationHostConfiguration();
                        ConfigurationSection configSection = config.GetSection(
                            "system.webServer/security/isapiCgiRestriction");

                        ConfigurationElementCollection configCollection = configSection.GetCollection();

                        foreach (ConfigurationElement element in configCollection)
                        {
                            string strAllowed = element["allowed"].ToString();
                            string strDescription = element["description"].ToString();

                            strAllowed = strAllowed.ToLower();
                            strDescription = strDescription.ToLower();


                            // Exact, lowered description match; allowed must also read "true".
                            if (strDescription == "asp.net v2.0.50727" && strAllowed == "true")
                            {
                                result = 1;
                                return result;
                            }
                        }
                    }
                }
                catch
                {
                }

                return result;
            }

            /// <summary>
            /// Same scan again, for the v4.0.30319 description.
            /// </summary>
            public long OBROVIK_GetDotNet4()
            {
                long result = 0;

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {

                        Configuration config = svrMgr.GetApplicationHostConfiguration();
                        ConfigurationSection configSection = config.GetSection(
                            "system.webServer/security/isapiCgiRestriction");

                        ConfigurationElementCollection configCollection = configSection.GetCollection();

                        foreach (ConfigurationElement element in configCollection)
                        {
                            string strAllowed = element["allowed"].ToString();
                            string strDescription = element["description"].ToString();

                            strAllowed = strAllowed.ToLower();
                            strDescription = strDescription.ToLower();


                            // The first allowed match ends the loop and returns 1; exceptions give
                            // 0.
                            if (strDescription == "asp.net v4.0.30319" && strAllowed == "true")
                            {
                                result = 1;
                                return result;
                            }
                        }
                    }
                }
                catch
                {
                }

                return result;
            }

            public string OBROVIK_SiteSetAspMapping(string strSiteName, string strScriptType, string strAddFlag)
            {

                string strError = "";
                // Site name and script extension are required; strAddFlag is lowered below.
                if (strSiteName.Length == 0 || strScriptType.Length == 0)
                {
                    strError = "参数错误";
                    return strError;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisCore = new IISCore(svrMgr);

                        strAddFlag = strAddFlag.ToLower();
                        // "0" or "false" in any case removes the mapping by passing an empty
                        // processor; any other value, including "", adds it.
                        if (strAddFlag == "0" || strAddFlag == "false")
                        {
                            //删除脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, "", "IsapiModule");
                        }
                        else
                        {
                            //添加脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, @"%windir%\system32\inetsrv\asp.dll", "IsapiModule");
                        }

                        // Committed whatever SITE_SetScriptMapping returned.
                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "设置ASP脚本映射异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// Same add/remove rule as the ASP mapping, but it uses FastCgiModule and the caller's
            /// PHP path.
            /// </summary>
            public string OBROVIK_SiteSetPhpMapping(string strSiteName, string strScriptType, string strPhpPath, string strAddFlag)
            {
                string strError = "";
                if (strSiteName.Length == 0 || strScriptType.Length == 0)
                {
                    strError = "参数错误";
                    return strError;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisCore = new IISCore(svrMgr);

                        strAddFlag = strAddFlag.ToLower();
                        if (strAddFlag == "0" || strAddFlag == "false")
                        {
                            //删除脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, "", "FastCgiModule");
                        }
                        else
                        {
                            //添加脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, strPhpPath, "FastCgiModule");
                        }

                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "设置PHP脚本映射异常：" + ex.Message.ToString();
                }
            }
            /// <summary>
            /// Same add/remove rule, using ServerSideIncludeModule; the add branch passes a
            /// non-empty processor string.
            /// </summary>
            public string OBROVIK_SiteSetShtmlMapping(string strSiteName, string strScriptType, string strAddFlag)
            {
                //strAddFlag:1,0,true,false

                string strError = "";
                if (strSiteName.Length == 0 || strScriptType.Length == 0)
                {
                    strError = "参数错误";
                    return strError;
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisCore = new IISCore(svrMgr);

                        strAddFlag = strAddFlag.ToLower();
                        if (strAddFlag == "0" || strAddFlag == "false")
                        {
                            //删除脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, "", "ServerSideIncludeModule");
                        }
                        else
                        {
                            //添加脚本
                            strError = iisCore.SITE_SetScriptMapping(strSiteName, strScriptType, "dummy", "ServerSideIncludeModule");
                        }

                        // Committed whatever the mapping call returned.
                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "设置shtml脚本映射异常：" + ex.Message.ToString();
                }
            }
            public string OBROVIK_SiteSetLogDirectory(string strSiteName, string strLogPath)
            {
                string strError = "";
                if (strSiteName.Length == 0)
                {
                    strError = "参数错误";
                    return strError;
                }

                // An empty log path falls back to the default IIS log folder, written with an
                // unexpanded %SystemDrive% variable.
                if (strLogPath.Length == 0)
                {
                    strLogPath = @"%SystemDrive%\inetpub\logs\LogFiles";
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisCore = new IISCore(svrMgr);
                        
                            // The path is passed to IISCore without the ApiIsSafePath check used
                            // for site paths.
                            strError = iisCore.SITE_SetSiteLogDirectory(strSiteName, strLogPath);

                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "设置日志目录异常：" + ex.Message.ToString();
                }
            }
            public string OBROVIK_SiteChangeName(string strOldSiteName, string strNewSiteName)
            {
                // Both names are required; whether the new name is already taken is left to
                // SITE_SetSiteName.
                if (strOldSiteName.Length == 0 || strNewSiteName.Length == 0)
                {
                    return "参数错误";
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        strError = iisSys.SITE_SetSiteName(strOldSiteName, strNewSiteName);

                        // Committed whatever message SITE_SetSiteName returned.
                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "修改网站名称异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_HostDelete(string strSiteName, string strUser, string strFtpSite, string strSitePath, string strPoolName,string strDelFile = "0")
            {
                // Site name, user, site path and pool name are required; the path is checked with
                // ApiIsSafePath before anything is deleted.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strSitePath.Length == 0 || strPoolName.Length == 0)
                {
                    return "参数错误";
                }

                if (ObrovikCommon.ApiIsSafePath(strSitePath) == false)
                {
                    return "不安全的路径";
                }

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);

                        // The site is deleted first, then the pool check runs on the same
                        // ServerManager before anything is committed.
                        iisSys.SITE_DeleteSite(strSiteName);
                        // The pool is deleted only when SITE_GetSitesByPoolName returns an empty
                        // string for it, so a pool another site still uses is kept.
                        if (string.IsNullOrEmpty(iisSys.SITE_GetSitesByPoolName(strPoolName)))
                            appSys.POOL_Delete(strPoolName);


                        // Site and pool removal are committed together in one CommitChanges.
                        svrMgr.CommitChanges();
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    return "删除异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SubSiteDelete(string strSiteName, string strPoolName)
            {
                // Same delete as OBROVIK_HostDelete, but without the path argument or its safety
                // check.
                if (strSiteName.Length == 0 || strPoolName.Length == 0)
                {
                    return "参数错误";
                }
                

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);

                        // Site first, then the shared-pool check on the same ServerManager before
                        // the single commit.
                        iisSys.SITE_DeleteSite(strSiteName);
                        if (string.IsNullOrEmpty(iisSys.SITE_GetSitesByPoolName(strPoolName)))
                            appSys.POOL_Delete(strPoolName);


                        svrMgr.CommitChanges();
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    return "删除异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// Deletes only the site and leaves its pool; used by both rebuild methods, where its
            /// message joins their envelope.
            /// </summary>
            public string OBROVIK_SiteDelete(string strSiteName)
            {
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }
                
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        
                        iisSys.SITE_DeleteSite(strSiteName);

                        svrMgr.CommitChanges();
                    }

                    // An empty string means success, which adds nothing to a rebuild's envelope.
                    return "";
                }
                catch (Exception ex)
                {
                    return "删除异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSetDomain(string strSiteName, string strDomain)
            {
                // Both the site and the domain are required.
                if (strSiteName.Length == 0 || strDomain.Length == 0)
                {
                    return "参数错误";
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // The domain format is left to SITE_SetHttpDomain; the change is committed
                        // whatever it returns.
                        strError = iisSys.SITE_SetHttpDomain(strSiteName, strDomain);

                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "绑定异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// Same checks and commit as OBROVIK_SiteSetDomain, but goes through
            /// SITE_SetHttpDomainEx.
            /// </summary>
            public string OBROVIK_SiteSetDomainEx(string strSiteName, string strDomain)
            {
                if (strSiteName.Length == 0 || strDomain.Length == 0)
                {
                    return "参数错误";
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        strError = iisSys.SITE_SetHttpDomainEx(strSiteName, strDomain);

                        svrMgr.CommitChanges();
                    }

                    return strError;
                }
                catch (Exception ex)
                {
                    return "绑定异常：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// No input checks; any exception gives "", the same value as no match.
            /// </summary>
            public string OBROVIK_SiteGetNameByDomain(string strDomain,string runType)
            {
                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        strError = iisSys.SITE_GetSiteByDomain(strDomain, runType);

                    }

                    return strError;
                }
                catch (Exception)
                {                    
                }
                return strError;
            }

            /// <summary>
            /// The id arrives as a string and is passed on unchanged; exceptions give "".
            /// </summary>
            public string OBROVIK_SiteGetWebPathByIISID(string longSiteIISID)
            {
                string result = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        result = iisSys.SITE_GetWebPathByIISID(longSiteIISID);

                    }

                    return result;
                }
                catch (Exception)
                {
                }
                return result;
            }

            /// <summary>
            /// Same pattern as the web-path lookup, but returns the site name; exceptions give "".
            /// </summary>
            public string OBROVIK_SiteGetSiteNameByIISID(string longSiteIISID)
            {
                string result = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        result = iisSys.SITE_GetSiteNameByIISID(longSiteIISID);

                    }

                    return result;
                }
                catch (Exception)
                {
                }
                return result;
            }



            public string OBROVIK_SiteSetDefaultDoc(string strSiteName, string strDefaultDoc)
            {

                // Only the site name is required; an empty document list is passed on to
                // SITE_SetDefaultDoc.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }


                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // Unlike the builders, this does not add start.html.
                        str = iisSys.SITE_SetDefaultDoc(strSiteName, strDefaultDoc);
                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置默认站点异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSet404(string strSiteName, string str404)
            {
                // Only the site name is checked; the 404 target goes to IISCore as given.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        str = iisSys.SITE_Set404(strSiteName, str404);

                        // Committed whatever SITE_Set404 returned.
                        svrMgr.CommitChanges();
                    }


                    return str;

                }
                catch (Exception ex)
                {
                    return "设置404页面异常：" + ex.Message.ToString();
                }
            }


            public string OBROVIK_SiteSet301(string strSiteName, string str301)
            {
                // Same pattern as the 404 setter, going through SITE_Set301.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }


                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        str = iisSys.SITE_Set301(strSiteName, str301);

                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置301页面异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSet302(string strSiteName, string str302)
            {
                // Same pattern again, going through SITE_Set302; this method is not part of
                // IWebManager.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }


                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        str = iisSys.SITE_Set302(strSiteName, str302);

                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置302页面异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSetAppDir(string strSiteName, string strAppDir)
            {
                // Only the site name is checked; strAppDir goes to SITE_SetWebAppDir unchanged.
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        str = iisSys.SITE_SetWebAppDir(strSiteName, strAppDir);

                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置运行目录异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_PoolEnable32bit(string strPoolName, string strFlag)
            {
                if (strPoolName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        // Only the exact strings "true" and "1" enable 32-bit mode; "True" or
                        // "yes" disable it.
                        bool bEnable = (strFlag == "true" || strFlag == "1");

                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);
                        str = appSys.POOL_Enable32bit(strPoolName, bEnable);
                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置32位程序池异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSetIpSecurity(string strSiteName, string strIpContent, string strIpAllowAll)
            {
                if (strSiteName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // IP content and the allow-all flag go to IISCore unparsed.
                        str = iisSys.SITE_SetIpSecurity(strSiteName, strIpContent, strIpAllowAll);
                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置IP策略异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_PoolSet(string strPoolName, string strAspxVer, string strPoolClassicMode, string strPool32Bit)
            {
                if (strPoolName.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {

                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);


                        // Only "true" in any case counts, so "1" or "classic" leaves the option
                        // off here, unlike ObrovikSetSitePool.
                        bool bEnable32bit = (strPool32Bit.ToLower() == "true");
                        bool bEnableClassicMode = (strPoolClassicMode.ToLower() == "true");

                        // The ASP.NET version string is passed through unchanged.
                        str = appSys.POOL_Set(strPoolName, strAspxVer, bEnableClassicMode, bEnable32bit);

                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置程序池异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSetFtpPassword(string strSiteName, string strUser, string strPass)
            {
                // Site, user and password are all required.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // The change is committed whatever SITE_SetFtpPassword returned.
                        str = iisSys.SITE_SetFtpPassword(strSiteName, strUser, strPass);
                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "设置FTP密码异常：" + ex.Message.ToString();
                }
            }

            public string OBROVIK_SiteSetWebPassword(string strSiteName, string strUser, string strPass)
            {
                // Same checks as the FTP password setter.
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0)
                {
                    return "参数错误";
                }

                try
                {
                    string str = "";
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        // Committed whatever SITE_SetWebPassword returned.
                        str = iisSys.SITE_SetWebPassword(strSiteName, strUser, strPass);
                        svrMgr.CommitChanges();
                    }

                    return str;

                }
                catch (Exception ex)
                {
                    return "修改网站密码异常：" + ex.Message.ToString();
                }
            }


            #region **********内部过程**********

            /// <summary>
            /// Errors are returned wrapped in an info tag so the public caller does not wrap them
            /// again; a failure message set before the exception is returned in its place.
            /// </summary>
            private string ObrovikCreateAdminSite(string strSiteName, string strUser, string strPass, string strPath,string strPoolName,string strIisid)
            {
                string strError = "";
                // The ServerManager is opened outside the try, so an exception while opening it
                // propagates to OBROVIK_SiteCreateAdmin, which has no catch of its own.
                using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                {
                    IISCore iisSys = new IISCore(svrMgr);
                    try
                    {
                        strError = iisSys.SITE_CreateAdminSite(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);
                        svrMgr.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                        // strError is non-empty here only if SITE_CreateAdminSite returned and
                        // CommitChanges then threw; a returned message with the failure word takes
                        // priority over the exception text.
                        if (strError.IndexOf("失败") != -1)
                        {
                            return strError;
                        }
                        else
                        {
                            return "<info>创建网站失败：" + ex.Message.ToString() + "</info>";
                        }
                    }
                }

                return strError;
            }

            private string ObrovikSiteCreate(string strSiteName, string strUser, string strPass, string strPath,string strPoolName,string strIisid)
            {
                string strError = "";
                // Same structure as ObrovikCreateAdminSite: opening IIS is outside the try, and
                // the creation message takes priority over the exception text.
                using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                {
                    IISCore iisSys = new IISCore(svrMgr);
                    try
                    {
                        // strIisid may be empty, as OBROVIK_SiteCreate passes it, or a fixed id
                        // from the rebuild methods.
                        strError = iisSys.SITE_CreateSite(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);
                        svrMgr.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                        if (strError.IndexOf("失败") != -1)
                        {
                            return strError;
                        }
                        else
                        {
                            return "<info>创建网站失败：" + ex.Message.ToString() + "</info>";
                        }
                    }
                }

                return strError;
            }

            private string ObrovikSiteEdit(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath,string strAspxVer, string strPoolName, string strPoolClassicMode,string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
            {
                string strError = "";
                try
                {
                    // Opens its own ServerManager, so it sees the site that ObrovikSiteCreate
                    // committed earlier.
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        strError = iisSys.SITE_EditSite(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                        svrMgr.CommitChanges();
                    }

                    return strError;

                }
                catch (Exception ex)
                {
                    // The exception text is prefixed with the failure word, so the builders'
                    // envelope turns into err:.
                    return "修改网站失败：" + ex.Message.ToString();
                }
            }

            /// <summary>
            /// Admin-site counterpart of ObrovikSiteEdit, with the same commit and
            /// exception-to-message rule.
            /// </summary>
            private string ObrovikAdminSiteEdit(string strSiteName, string strUser, string strPass, string strRootPath, string strPoolName, string strDomains)
            {
                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        IISCore iisSys = new IISCore(svrMgr);
                        strError = iisSys.SITE_EditAdminSite(strSiteName, strUser, strPass, strRootPath,strPoolName,strDomains);
                        svrMgr.CommitChanges();
                    }

                    return strError;

                }
                catch (Exception ex)
                {
                    return "修改网站失败：" + ex.Message.ToString();
                }
            }

            private string ObrovikSetSitePool(string strSiteName, string strPoolName, string strPool32Bit, string strPoolClassicMode, string strAspxVer)
            {

                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);

                        // The site is looked up by name; when it is missing, the pool assignment
                        // is skipped but the pool is still configured below.
                        Site site = svrMgr.Sites[strSiteName];

                        if(site != null)
                        {
                            // Only the root application "/" is moved to the pool; other
                            // applications keep their pools.
                            site.Applications["/"].ApplicationPoolName = strPoolName;
                        }
                        

                        bool bEnable32bit = false;
                        // "1" or any casing of "true" turns 32-bit mode on.
                        if (strPool32Bit == "1" || strPool32Bit.ToLower() == "true")
                        {
                            bEnable32bit = true;
                        }

                        bool bEnableClassicMode = false;
                        // "true", "classic" in any casing, or "1" turns classic mode on, so
                        // OBROVIK_SiteCreateAdmin's "Classic" counts.
                        if (strPoolClassicMode.ToLower() == "true" || strPoolClassicMode.ToLower() == "classic" || strPoolClassicMode == "1")
                        {
                            bEnableClassicMode = true;
                        }


                        // POOL_Set's message is discarded, so this helper returns "" on any run
                        // without an exception.
                        appSys.POOL_Set(strPoolName, strAspxVer, bEnableClassicMode, bEnable32bit);


                        svrMgr.CommitChanges();
                    }

                    return "";

                }
                catch (Exception ex)
                {
                    // The exception message contains the exception word, which forces the
                    // builders' err: branch.
                    return "设置程序池异常：" + ex.Message.ToString();
                }
            }

            private string ObrovikPoolCreate(string strPoolName)
            {
                // An empty name returns the parameter-error text, which the create builders append
                // and treat as a failure.
                if (strPoolName.Length == 0)
                {
                    return "参数错误";
                }

                string strError = "";
                try
                {
                    using (ServerManager svrMgr = ServerManager.OpenRemote("localhost"))
                    {
                        ApplicationPoolCore appSys = new ApplicationPoolCore(svrMgr);

                        // Commits only when POOL_Create returns an empty string, so a returned
                        // message leaves nothing saved.
                        strError = appSys.POOL_Create(strPoolName, null, true);
                        if (strError == "")
                        {
                            svrMgr.CommitChanges();
                        }
                        // The POOL_Create message is then cleared, so a non-empty message never
                        // reaches the builders' envelope.
                        strError = "";
                    }

                    return strError;

                }
                catch (Exception ex)
                {
                    // Only the exception path returns a message, already wrapped in info tags so
                    // the caller does not wrap it again.
                    return "<info>创建程序池异常：" + ex.Message.ToString() + "</info>";
                }
            }
            #endregion
        }

    }



}
