/*
 * Wraps a Microsoft.Web.Administration ServerManager to create, edit, query and delete IIS sites
 * by name or by numeric site id. Results come back as strings: an empty string means success, and
 * a short message means a rejected input or a missing site. Most setters look the site up, open a
 * section of the applicationHost configuration scoped to that site and rewrite it, but they only
 * change the in-memory configuration. Nothing is written until SaveChange or SITE_SetState calls
 * CommitChanges. SITE_EditSite and SITE_EditAdminSite chain the individual setters in a fixed
 * order, and the two create methods add the site and then apply similar settings. Most list inputs
 * for domains, documents and IPs accept commas, full-width commas or pipes and are turned into
 * pipe-separated text before splitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System.Security.Principal;

namespace Obrovik
{
    public class IISCore
    {
        /// <summary>
        /// Shared by every instance method. All edits collect in this one manager until
        /// CommitChanges, so the same instance has to be used from the first edit through
        /// SaveChange.
        /// </summary>
        private ServerManager iisManager = null;

        /// <summary>
        /// Leaves iisManager null. SaveChange tolerates that, but the other instance methods
        /// dereference it, so they need the constructor below.
        /// </summary>
        public IISCore()
        { }

        public IISCore(ServerManager iisManager)
        {
            // The caller supplies and owns the manager; nothing in this class disposes it.
            this.iisManager = iisManager;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveChange()
        {
            // Commits every pending change made through this manager in one write, including
            // changes from earlier calls. With no manager it does nothing.
            if (iisManager != null)
            {
                iisManager.CommitChanges();
            }
        }

        /// <summary>
        /// 获取应用程序池下的所有网站，来判断应用程序池是否正在使用
        /// </summary>
        /// <param name="strPoolName"></param>
        /// <returns></returns>
        public string SITE_GetSitesByPoolName(string strPoolName)
        {
            StringBuilder objReturn = new StringBuilder();
            // Only each site's first application is checked, and sites with no applications are
            // skipped.
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                ApplicationCollection applications = iisManager.Sites[num].Applications;
                if (applications.Count > 0)
                {
                    // Pool names are compared in lower case. For example, sites A and B whose
                    // first application uses "Pool1" give "A|B" for "pool1", and no match gives an
                    // empty string.
                    string strCurPoolName = applications[0].ApplicationPoolName.ToLower();
                    if (strCurPoolName == strPoolName.ToLower())
                    {
                        if (objReturn.Length > 0)
                            objReturn.Append("|");
                        objReturn.Append(iisManager.Sites[num].Name);
                    }
                }
            }

            return objReturn.ToString();
        }

        /// <summary>
        /// 用户名+密码在站点中设定
        /// </summary>
        /// <returns></returns>
        public string SITE_SetFtpPassword(string strSiteName, string strUser, string strPass)
        {
            // An empty site name, user or password rejects the call before anything is changed.
            if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0)
            {
                return "参数错误";
            }
            //设置用户密码
            string strReturn = "";
            // The account password is set before the site lookup, so it changes even when the call
            // then returns the missing-site message.
            UserCore.UserSetPassword(strUser, strPass);

            //更改网站配置
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }

            // Writes anonymous authentication at the site's location path, so anonymous requests
            // to the site use this account. The edit stays pending until CommitChanges.
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection anonymousAuthenticationSection = applicationHostConfiguration.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
            anonymousAuthenticationSection["enabled"] = true;
            anonymousAuthenticationSection["userName"] = strUser;
            anonymousAuthenticationSection["password"] = strPass;
            return strReturn;
        }

        /// <summary>
        /// 用户名+密码在站点中设定
        /// </summary>
        /// <returns></returns>
        public string SITE_SetWebPassword(string strSiteName, string strUser, string strPass)
        {
            // Makes the same section edit as SITE_SetFtpPassword, but without the input checks,
            // the account password call or the site lookup.
            string strReturn = "";

            //更改网站配置
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection anonymousAuthenticationSection = applicationHostConfiguration.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
            anonymousAuthenticationSection["enabled"] = true;
            anonymousAuthenticationSection["userName"] = strUser;
            anonymousAuthenticationSection["password"] = strPass;
            return strReturn;
        }

        /// <summary>
        /// 站点映射
        /// </summary>
        public string SITE_SetHandler(string strSiteName, string strScript, string strPhpPath)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Pads and cleans the list so each script name can be found as ",name,". For example,
            // " PHP, asp" becomes ",PHP,asp," and then ",php,asp,", and an input already wrapped
            // in commas such as ",asp," turns ",,asp,," back into ",asp,".
            strScript = "," + strScript + ",";
            strScript = strScript.Replace(" ", "");
            strScript = strScript.Replace(",,", ",");
            strScript = strScript.ToLower();

            string strPath = "";
            // Set when an existing *.asp or *.asa handler is kept, so the ASP pair is not inserted
            // a second time.
            bool flagSetAsp = false;

            //更改网站配置
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }

            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection handlersSection = applicationHostConfiguration.GetSection("system.webServer/handlers", strSiteName);
            // This is the handler list for the site's own location, so the edits below do not
            // touch other sites.
            ConfigurationElementCollection handlersCollection = handlersSection.GetCollection();

            //删除所有的php设置
            for (int i = handlersCollection.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so that RemoveAt does not shift the entries still to
                // be visited. Paths are compared in lower case.
                strPath = (string)handlersCollection[i].GetAttributeValue("path");
                strPath = strPath.ToLower();
                // Every *.php handler is removed whatever was requested, so PHP can only come back
                // through strPhpPath below.
                if (strPath == "*.php")
                {
                    handlersCollection.RemoveAt(i);
                }
                else if (strPath == "*.asp" || strPath == "*.asa")
                {
                    // ASP handlers survive only when "asp" is in the list. A surviving *.asp or
                    // *.asa entry sets the flag.
                    if (strScript.IndexOf(",asp,") == -1)
                    {
                        handlersCollection.RemoveAt(i);
                    }
                    else
                    {
                        flagSetAsp = true;
                    }
                }
            }

            //判断是否需要添加php设置
            if (strScript.IndexOf(",php,") != -1 && strPhpPath.Length > 0 && ObrovikFile.IsFileExists(strPhpPath))
            {
                ConfigurationElement newElement = handlersCollection.CreateElement("add");
                newElement["name"] = "FastCGI";
                newElement["path"] = "*.php";
                newElement["verb"] = "*";
                newElement["modules"] = "FastCgiModule";
                newElement["scriptProcessor"] = strPhpPath;
                newElement["resourceType"] = "File";
                // AddAt(0) puts the mapping ahead of the other handlers, so it is matched first
                // for *.php.
                handlersCollection.AddAt(0, newElement);
            }

            //判断是否添加asp设置
            if (!flagSetAsp && strScript.IndexOf(",asp,") != -1)
            {
                // Both elements are inserted at position 0, so the final order is ASAClassic, then
                // ASPClassic, then the remaining handlers.
                ConfigurationElement newElement = handlersCollection.CreateElement("add");
                newElement["name"] = "ASPClassic";
                newElement["path"] = "*.asp";
                newElement["verb"] = "GET,HEAD,POST,TRACE";
                newElement["modules"] = "IsapiModule";
                newElement["scriptProcessor"] = "%windir%\\system32\\inetsrv\\asp.dll";
                newElement["resourceType"] = "File";
                newElement["requireAccess"] = "Script";
                handlersCollection.AddAt(0, newElement);
                newElement = handlersCollection.CreateElement("add");
                newElement["name"] = "ASAClassic";
                newElement["path"] = "*.asa";
                newElement["verb"] = "GET,HEAD,POST,TRACE";
                newElement["modules"] = "IsapiModule";
                newElement["scriptProcessor"] = "%windir%\\system32\\inetsrv\\asp.dll";
                newElement["resourceType"] = "File";
                newElement["requireAccess"] = "Script";
                handlersCollection.AddAt(0, newElement);
            }
            // Grants read and script access to the site's handlers for every combination of
            // scripts chosen.
            handlersSection["accessPolicy"] = @"Read, Script";
            return string.Empty;
        }

        /// <summary>
        /// 返回最大且在适当范围间的Id
        /// </summary>
        /// <returns></returns>
        private long SITE_GetNewIISID(string strIisid)
        {
            long iIisid = 0;
            try
            {
                // Unparsable text, including an empty string, falls back to 0, and 0 becomes the
                // starting id 6000.
                iIisid = Convert.ToInt64(strIisid);
            }
            catch (Exception)
            {
                iIisid = 0;
            }

            if (iIisid == 0)
            {
                iIisid = 6000;
            }

            bool bInUse = false;
            long lProbe = iIisid;
            // Probes upward one id at a time until no site carries the candidate. For example, a
            // start of 6000 with sites 6000 and 6001 present returns 6002. A site whose Id cannot
            // be read does not block a candidate.
            while (true)
            {
                iIisid = lProbe;
                bInUse = false;
                for (int i = 0; i < iisManager.Sites.Count; i++)
                {
                    try
                    {
                        if (iisManager.Sites[i].Id == iIisid)
                        {
                            bInUse = true;
                            break;
                        }
                    }
                    catch
                    {
                        bInUse = false;
                    }
                }
                if (bInUse)
                {
                    lProbe++;
                }
                else
                {
                    break;
                }
            }
            return iIisid;
        }

        /// <summary>
        /// 设定网站是否启动
        /// </summary>
        public string SITE_SetState(string strSiteName, string strStartFlag = "Start")
        {
            // Flag matching ignores case and surrounding spaces. "0", "false", "stop" and
            // "disable" stop the site; anything else, including an empty string, starts it.
            strStartFlag = strStartFlag.Trim();
            strStartFlag = strStartFlag.ToLower();

            if (strStartFlag == "0" || strStartFlag == "false" || strStartFlag == "stop" || strStartFlag == "disable")
            {
                strStartFlag = "Stop";
            }
            else
            {
                strStartFlag = "Start";
            }

            string strReturn = "";
            //更改网站配置
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }

            if (strStartFlag == "Start")
            {
                // Start is skipped when the site is already started or starting, but
                // serverAutoStart is written either way.
                if (s.State != ObjectState.Started && s.State != ObjectState.Starting)
                {
                    //启动
                    s.Start();
                }
                //iis重启后依旧自动启动
                s["serverAutoStart"] = "true";
                // Commits right away, which also saves any other edits pending on the same
                // manager, unlike the setters that wait for SaveChange.
                iisManager.CommitChanges();
            }
            else
            {
                //停止状态
                if (s.State == ObjectState.Started || s.State == ObjectState.Starting)
                {
                    // Stop runs only from the started or starting states. The serverAutoStart flag
                    // below keeps the site stopped after IIS restarts.
                    s.Stop();
                }
                s["serverAutoStart"] = "false";
                iisManager.CommitChanges();
            }
            return strReturn;
        }

        /// <summary>
        /// 获得网站是否启动
        /// </summary>
        public long SITE_GetState(string strSiteName)
        {
            // Returns 1 for started or starting. Returns 0 for stopped, stopping or any other
            // state, and also for a missing site.
            long lReturn = 0;
            //获取网站配置
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return 0;
            }
            if (s.State == ObjectState.Started || s.State == ObjectState.Starting)
            {
                lReturn = 1;
                return lReturn;
            }
            return lReturn;
        }

        /// <summary>
        /// 设置站点的脚本映射
        /// </summary>
        public string SITE_SetScriptMapping(string strSiteName, string strScriptType, string strScriptProcessor, string strModulesType = "IsapiModule")
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Strips wildcards, dashes and dots, so "*.shtml", ".shtml" and "shtml" all give the
            // handler name "shtml-map" and the path "*.shtml". A dash inside the type is lost too,
            // so "x-y" becomes "xy-map" with path "*.xy".
            strScriptType = strScriptType.Replace("*", "");
            strScriptType = strScriptType.Replace("-", "");
            strScriptType = strScriptType.Replace(".", "");
            string newName = strScriptType + @"-map";
            string newNameLower = newName;
            newNameLower = newNameLower.ToLower();
            strScriptType = "*." + strScriptType;

            //更改网站配置
            string strReturn = "";
            string keyLower = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection handlersSection = applicationHostConfiguration.GetSection("system.webServer/handlers", strSiteName);
            ConfigurationElementCollection handlersCollection = handlersSection.GetCollection();

            //删掉已经存在的节点
            for (int i = handlersCollection.Count - 1; i >= 0; i--)
            {
                // Removes every handler whose name equals the generated name, ignoring case, so
                // repeated calls replace the mapping instead of duplicating it.
                keyLower = ((string)handlersCollection[i].GetAttributeValue("name")).ToLower();
                if (keyLower == newNameLower)
                {
                    handlersCollection.RemoveAt(i);
                }
            }

            //从新增加节点
            if (strScriptProcessor.Length != 0)
            {
                // An empty processor makes the call a pure removal. Otherwise the new mapping is
                // inserted first in the list.
                ConfigurationElement newElement = handlersCollection.CreateElement("add");
                newElement["name"] = newName;
                newElement["path"] = strScriptType;
                newElement["modules"] = strModulesType;
                // ServerSideIncludeModule gets a narrower verb list and no scriptProcessor, so for
                // that module strScriptProcessor only decides whether the mapping is added.
                if ("ServerSideIncludeModule" == strModulesType)
                {
                    newElement["verb"] = "GET,HEAD,POST";
                    newElement["resourceType"] = "File";
                }
                else
                {
                    newElement["verb"] = "*";
                    newElement["resourceType"] = "File";
                    newElement["scriptProcessor"] = strScriptProcessor;
                }
                handlersCollection.AddAt(0, newElement);
            }

            return strReturn;
        }

        /// <summary>
        /// 网站是否存在
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public bool SITE_IsExists(string strSiteName)
        {
            // Looks the site up by name through the Sites indexer, which gives null for an unknown
            // name.
            if (iisManager.Sites[strSiteName] == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 网站是否存在(根据Id判断)
        /// </summary>
        /// <param name="longSiteIISID"></param>
        /// <returns></returns>
        public bool SITE_IsExistsByIISID(long longSiteIISID)
        {
            // Ids are compared as numbers. An exception while reading any site's Id ends the scan
            // with true, which SITE_CreateAdminSite treats as a match.
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                try
                {
                    if (iisManager.Sites[num].Id == longSiteIISID)
                    {
                        return true;
                    }
                }
                catch
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 删除网站
        /// </summary>
        /// <param name="longSiteIISID"></param>
        /// <returns></returns>
        public bool SITE_DeleteSiteByIISID(long longSiteIISID)
        {
            // Removes only the first site with the id and returns true. An exception while reading
            // an Id also returns true, without removing anything. The removal stays pending until
            // CommitChanges.
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                try
                {
                    if (iisManager.Sites[num].Id == longSiteIISID)
                    {
                        Site objSite = iisManager.Sites[num];
                        iisManager.Sites.Remove(objSite);
                        return true;
                    }
                }
                catch
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取网站列表
        /// </summary>
        /// <param name="runType">为1或true时只列出运行中的网站</param>
        /// <returns></returns>
        public string SITE_ListSites(string runType)
        {
            bool bRun = false;
            // Only the exact strings "1" or "true" restrict the list to started or starting sites;
            // "True" lists every site.
            if (runType == "1" || runType == "true")
            {
                bRun = true;
            }

            StringBuilder objReturn = new StringBuilder();
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                if (bRun)
                {
                    // A site whose state cannot be read is left out of the running list instead of
                    // aborting the whole listing.
                    try
                    {
                        if (iisManager.Sites[num].State == ObjectState.Started || iisManager.Sites[num].State == ObjectState.Starting)
                        {
                            if (objReturn.Length > 0)
                                objReturn.Append("|");
                            objReturn.Append(iisManager.Sites[num].Name);
                        }
                    }
                    catch { }
                }
                else
                {
                    // Names are joined with "|", with no trailing separator.
                    if (objReturn.Length > 0)
                        objReturn.Append("|");
                    objReturn.Append(iisManager.Sites[num].Name);
                }
            }
            return objReturn.ToString();
        }

        /// <summary>
        /// 改变网站名称
        /// </summary>
        /// <param name="strOldSiteName"></param>
        /// <returns></returns>
        public string SITE_SetSiteName(string strOldSiteName, string strNewSiteName)
        {
            if (strOldSiteName.Length == 0 || strNewSiteName.Length == 0)
            {
                return "参数错误";
            }
            Site s = iisManager.Sites[strOldSiteName];
            if (s == null)
            {
                return "网站不存在：" + strOldSiteName;
            }
            // Renames the site in the pending configuration. Name-based calls made afterwards must
            // use the new name.
            s.Name = strNewSiteName;
            return "";
        }

        /// <summary>
        /// 设定网站404错误页面
        /// </summary>
        /// <param name="str404"></param>
        /// <returns></returns>
        public string SITE_Set404(string strSiteName, string str404)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Spaces are removed from the page path before use.
            str404 = str404.Replace(" ", "");

            long code = 0;
            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }

            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection section = applicationHostConfiguration.GetSection("system.webServer/httpErrors", strSiteName);
            ConfigurationElementCollection collection = section.GetCollection();

            // errorMode switches to Custom only when a custom page is given. An empty page leaves
            // errorMode as it was and restores the stock 404 entry.
            if (str404.Length != 0)
            {
                section["errorMode"] = "Custom";
            }

            //删掉节点
            for (int i = 0; i < collection.Count; i++)
            {
                // Removes only the first entry with status 404, whatever its sub-status. The break
                // keeps the forward loop from running on after RemoveAt.
                code = Convert.ToInt64(collection[i].GetAttributeValue("statusCode"));
                if (code == 404)
                {
                    collection.RemoveAt(i);
                    break;
                }
            }

            // The replacement entry covers every sub-status (-1) and serves a file. With no page
            // given, it points at 404.htm under the %SystemDrive%\inetpub\custerr language
            // folders.
            ConfigurationElement sendingResponseNewElement = collection.CreateElement("error");
            sendingResponseNewElement["statusCode"] = 404;
            sendingResponseNewElement["subStatusCode"] = @"-1";
            sendingResponseNewElement["responseMode"] = @"File";
            if (str404.Length == 0)
            {
                sendingResponseNewElement["prefixLanguageFilePath"] = @"%SystemDrive%\inetpub\custerr";
                sendingResponseNewElement["path"] = "404.htm";
            }
            else
            {
                sendingResponseNewElement["path"] = str404;
            }
            collection.Add(sendingResponseNewElement);
            return strReturn;
        }

        /// <summary>
        /// 设定网站301跳转
        /// </summary>
        /// <param name="str301"></param>
        /// <returns></returns>
        public string SITE_Set301(string strSiteName, string str301)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Spaces are stripped from the target. An empty target turns redirection off and
            // resets the status to Found.
            str301 = str301.Replace(" ", "");

            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            // This is the same httpRedirect section that SITE_Set302 writes, so whichever of the
            // two runs last decides the site's redirect.
            ConfigurationSection section = applicationHostConfiguration.GetSection("system.webServer/httpRedirect", strSiteName);
            if (str301.Length == 0)
            {
                section["enabled"] = false;
                section["destination"] = "";
                section["exactDestination"] = false;
                section["httpResponseStatus"] = "Found";
            }
            else
            {
                section["enabled"] = true;
                section["destination"] = str301;
                // exactDestination set to true sends every request to the destination as given,
                // without appending the requested path.
                section["exactDestination"] = true;
                section["httpResponseStatus"] = "Permanent";
            }
            return strReturn;
        }

        /// <summary>
        /// 设定网站302跳转
        /// </summary>
        /// <param name="str302"></param>
        /// <returns></returns>
        public string SITE_Set302(string strSiteName, string str302)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Follows the same rules as SITE_Set301 and differs only in the response status
            // written for a non-empty target.
            str302 = str302.Replace(" ", "");
            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection section = applicationHostConfiguration.GetSection("system.webServer/httpRedirect", strSiteName);
            if (str302.Length == 0)
            {
                section["enabled"] = false;
                section["destination"] = "";
                section["exactDestination"] = false;
                section["httpResponseStatus"] = "Found";
            }
            else
            {
                section["enabled"] = true;
                section["destination"] = str302;
                section["exactDestination"] = true;
                section["httpResponseStatus"] = "Temporary";
            }
            return strReturn;
        }

        /// <summary>
        /// 设定网站默认文档
        /// </summary>
        /// <param name="strDefDocument"></param>
        /// <returns></returns>
        public string SITE_SetDefaultDoc(string strSiteName, string strDefDocument)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Commas, full-width commas and pipes all separate documents. For example,
            // "index.html, index.htm，index.asp" becomes "index.html|index.htm|index.asp".
            strDefDocument = strDefDocument.Replace(" ", "");
            strDefDocument = strDefDocument.Replace(",", "|");
            strDefDocument = strDefDocument.Replace("，", "|");
            strDefDocument = strDefDocument.Replace("||", "|");

            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }

            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection defaultDocumentSection = applicationHostConfiguration.GetSection("system.webServer/defaultDocument", strSiteName);
            ConfigurationElementCollection filesCollection = defaultDocumentSection.GetCollection("files");
            // The list is cleared first, so the call replaces the site's default documents rather
            // than adding to them.
            filesCollection.Clear();
            defaultDocumentSection["enabled"] = true;
            List<string> _ar = ObrovikCommon.SplitSection(strDefDocument, '|');
            for (int i = 0; i < _ar.Count; i++)
            {
                // An entry whose creation or add throws is skipped, so the rest of the list is
                // still applied.
                try
                {
                    ConfigurationElement newElement = filesCollection.CreateElement("add");
                    newElement["value"] = _ar[i].Trim();
                    filesCollection.Add(newElement);
                }
                catch (Exception)
                {
                }
            }
            return strReturn;
        }

        /// <summary>
        /// 设定网站web路径
        /// </summary>
        /// <param name="strRootPath"></param>
        /// <returns></returns>
        public string SITE_SetWebAppDir(string strSiteName, string strRootPath)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Collapses doubled backslashes, so "D:\sites\\a" becomes "D:\sites\a".
            strRootPath = strRootPath.Replace(@"\\", @"\");

            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            // Changes only the first application's first virtual directory.
            s.Applications[0].VirtualDirectories[0].PhysicalPath = strRootPath;
            return strReturn;
        }

        /// <summary>
        /// 添加网站绑定域名
        /// </summary>
        /// <param name="strDomain"></param>
        /// <returns></returns>
        public string SITE_SetHttpDomain(string strSiteName, string strDomain)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }

            // Uses the same clean-up as the default documents. An input that is empty afterwards
            // is refused before any binding is touched.
            strDomain = strDomain.Replace(" ", "");
            strDomain = strDomain.Replace(",", "|");
            strDomain = strDomain.Replace("，", "|");
            strDomain = strDomain.Replace("||", "|");
            if (strDomain.Length == 0)
            {
                return "域名不能为空";
            }

            string strReturn = "";
            string strData = "";
            string strPort = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站" + strSiteName + "不存在";
            }
            // Every existing binding, including any non-http one, is removed before the list is
            // added back. The input must therefore name every domain the site should keep.
            iisManager.Sites[strSiteName].Bindings.Clear();
            string strBinding = "";
            List<string> _ar = ObrovikCommon.SplitSection(strDomain, '|');
            for (int i = 0; i < _ar.Count; i++)
            {
                strData = _ar[i].Trim();
                // Without a colon, the domain listens on all addresses at port 80, so "a.com"
                // gives "*:80:a.com".
                if (strData.IndexOf(':') == -1)
                {
                    //默认所有IP，开通80端口
                    strBinding = "*:80:" + strData;
                }
                else
                {
                    // The arguments are the counts of characters after and before the first colon.
                    // For "b.com:8080" (length 10, colon at index 5) they are 4 and 5, and the
                    // binding becomes "*:8080:b.com".
                    strPort = ObrovikCommon.GetRightSubstring(strData, strData.Length - strData.IndexOf(':') - 1);
                    strData = ObrovikCommon.GetLeftSubstring(strData, strData.IndexOf(':'));
                    strBinding = "*:" + strPort + ":" + strData;
                }
                // Only http bindings are created.
                iisManager.Sites[strSiteName].Bindings.Add(strBinding, "http");
            }

            return strReturn;
        }

        /// <summary>
        /// 添加网站绑定域名,增加端口/IP绑定域名
        /// </summary>
        /// <param name="strDomain"></param>
        /// <returns></returns>
        public string SITE_SetHttpDomainEx(string strSiteName, string strDomain)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }

            // Unlike SITE_SetHttpDomain, spaces and commas are not cleaned. Entries are split on
            // "|" only, and each one is read through ObrovikCommon.GetHtmlData with the dm, ip and
            // pt tag pairs.
            if (strDomain.Length == 0)
            {
                return "域名不能为空";
            }

            string strReturn = "";
            string strData = "";
            string strPort = "";
            string strIp = "";
            string strDm = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站" + strSiteName + "不存在";
            }
            iisManager.Sites[strSiteName].Bindings.Clear();
            string strBinding = "";
            List<string> domains = ObrovikCommon.SplitSection(strDomain, '|');
            for (int i = 0; i < domains.Count; i++)
            {
                strData = domains[i].Trim();
                strDm = ObrovikCommon.GetHtmlData(strData, "<dm>", "</dm>");
                strIp = ObrovikCommon.GetHtmlData(strData, "<ip>", "</ip>");
                strPort = ObrovikCommon.GetHtmlData(strData, "<pt>", "</pt>");
                // An empty address becomes "*" and an empty port becomes "80". For example, domain
                // a.com with neither gives "*:80:a.com", and with port 8080 gives "*:8080:a.com".
                if (strIp.Length == 0)
                {
                    strIp = "*";
                }
                if (strPort.Length == 0)
                {
                    strPort = "80";
                }
                strBinding = strIp + ":" + strPort + ":" + strDm;
                iisManager.Sites[strSiteName].Bindings.Add(strBinding, "http");
            }

            return strReturn;
        }

        /// <summary>
        /// 获得网站包含的域名，2012-07-06
        /// </summary>
        /// <param name="strDomain"></param>
        /// <returns></returns>
        public string SITE_GetSiteByDomain(string strDomain, string runType)
        {
            // Cleans the query like the setters do and then lower-cases it. Bindings are
            // lower-cased too, so matching ignores case.
            strDomain = strDomain.Replace(" ", "");
            strDomain = strDomain.Replace(",", "|");
            strDomain = strDomain.Replace("，", "|");
            strDomain = strDomain.Replace("||", "|");
            if (strDomain.Length == 0)
            {
                return "";
            }
            strDomain = strDomain.ToLower();

            string strData = "";
            string strPort = "";
            string[] _ar = strDomain.Split(':');
            if (_ar.Length > 1)
            {
                strData = _ar[0];
                strPort = _ar[1];
            }
            else if (_ar.Length > 0)
            {
                strData = _ar[0];
            }
            else
            {
                return "";
            }
            // A host of "*" stands for an empty host header. It matches bindings stored with no
            // host or with "*".
            if (strData == "*")
            {
                strData = "";
            }
            if (strPort == "")
            {
                strPort = "80";
            }

            string strReturn = "";
            string tempBindData = "";
            bool bRun = false;
            // runType is lower-cased first, so "True" also restricts the result to running sites
            // here.
            runType = runType.ToLower();
            if (runType == "1" || runType == "true")
            {
                bRun = true;
            }

            string[] tempAr;
            string tempHost = "";
            string tempPort = "";
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                for (int iBinding = 0; iBinding < iisManager.Sites[num].Bindings.Count; iBinding++)
                {
                    tempBindData = iisManager.Sites[num].Bindings[iBinding].BindingInformation.ToString();
                    tempBindData = tempBindData.ToLower();
                    // Binding information has the form "address:port:host", so index 1 is the port
                    // and index 2 the host. The listening address is not compared.
                    tempAr = tempBindData.Split(':');
                    if (tempAr.Length > 2)
                    {
                        tempHost = tempAr[2];
                        tempPort = tempAr[1];
                        if (tempHost == "*")
                        {
                            tempHost = "";
                        }
                        if (strData == tempHost && strPort == tempPort)
                        {
                            if (bRun)
                            {
                                if (iisManager.Sites[num].State == ObjectState.Started || iisManager.Sites[num].State == ObjectState.Starting)
                                {
                                    // Each matching binding appends the site name followed by "|".
                                    // A site with two matching bindings therefore appears twice,
                                    // and the result ends with a separator.
                                    strReturn += iisManager.Sites[num].Name + "|";
                                }
                            }
                            else
                            {
                                strReturn += iisManager.Sites[num].Name + "|";
                            }
                        }
                    }
                }
            }

            return strReturn;
        }

        /// <summary>
        /// 对IP安全设置
        /// </summary>
        /// <param name="strIpContent"></param>
        /// <returns></returns>
        public string SITE_SetIpSecurity(string strSiteName, string strIpContent, string strIpAllowAll)
        {
            // Resolves the site's ipSecurity section and passes it to the static overload, which
            // accepts any section with that layout.
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站" + strSiteName + "不存在";
            }
            Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
            return SITE_SetIpSecurity(applicationHostConfiguration.GetSection("system.webServer/security/ipSecurity", strSiteName), strIpContent, strIpAllowAll);
        }

        /// <summary>
        /// 按IP列表重写ipSecurity节，网站和FTP目录共用
        /// </summary>
        public static string SITE_SetIpSecurity(ConfigurationSection ipSecuritySection, string strIpContent, string strIpAllowAll)
        {
            string strReturn = "";
            string strAllow = "true";
            // "true" or "1" inverts the list: unlisted addresses are allowed and listed ones are
            // denied. Any other value denies unlisted addresses and allows listed ones.
            if (strIpAllowAll == "true" || strIpAllowAll == "1")
            {
                strIpAllowAll = "true";
                strAllow = "false";
            }
            else
            {
                strIpAllowAll = "false";
                strAllow = "true";
            }

            strIpContent = strIpContent.Replace(" ", "");
            strIpContent = strIpContent.Replace(",", "|");
            strIpContent = strIpContent.Replace("，", "|");
            strIpContent = strIpContent.Replace("||", "|");
            List<string> _ar = ObrovikCommon.SplitSection(strIpContent, '|');
            string strIP = "";
            string strMask = "";
            int iIndex = 0;
            ConfigurationElementCollection ipCollection = ipSecuritySection.GetCollection();
            // Clearing first makes the call a full replacement of the address list.
            ipCollection.Clear();
            for (int i = 0; i < _ar.Count; i++)
            {
                iIndex = _ar[i].IndexOf(':');
                strIP = "";
                strMask = "";
                if (iIndex == -1)
                {
                    strIP = _ar[i];
                }
                else
                {
                    strIP = ObrovikCommon.GetLeftSubstring(_ar[i], iIndex);
                    strMask = ObrovikCommon.GetRightSubstring(_ar[i], _ar[i].Length - iIndex - 1);
                    // A mask is kept only if it contains a dot, is longer than six characters and
                    // passes ObrovikCommon.IsValidIP. Otherwise the entry is added without a mask.
                    if (strMask.IndexOf('.') != -1 && strMask.Length > 6)
                    {
                        if (!ObrovikCommon.IsValidIP(strMask))
                        {
                            strMask = "";
                        }
                    }
                    else
                    {
                        strMask = "";
                    }
                }
                // An address that fails the same three checks is dropped without notice, as is any
                // entry whose add throws.
                if (strIP.IndexOf('.') != -1 && strIP.Length > 6 && ObrovikCommon.IsValidIP(strIP))
                {
                    try
                    {
                        ConfigurationElement newElement = ipCollection.CreateElement("add");
                        newElement["ipAddress"] = strIP;
                        newElement["allowed"] = strAllow;
                        if (strMask.Length != 0)
                        {
                            newElement["subnetMask"] = strMask;
                        }
                        ipCollection.Add(newElement);
                    }
                    catch (Exception)
                    { }
                }
            }
            // allowUnlisted is written even when no entry was added.
            ipCollection["allowUnlisted"] = strIpAllowAll;
            return strReturn;
        }

        /// <summary>
        /// 删除网站
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public string SITE_DeleteSite(string strSiteName)
        {
            // An unknown name returns the same empty string as a successful removal. The removal
            // stays pending until CommitChanges.
            Site objSite = iisManager.Sites[strSiteName];
            if (objSite == null)
            {
                return "";
            }
            iisManager.Sites.Remove(objSite);
            return string.Empty;
        }

        /// <summary>
        /// 设定网站连接数
        /// </summary>
        /// <returns></returns>
        public string SITE_SetSiteLimit(string strSiteName, string strIisLinkNum, string strBandWidth)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            //连接数
            long iIisLinkNum = 0;
            try
            {
                // For the connection count, unparsable text or 0 becomes uint.MaxValue
                // (4294967295), which IIS treats as no limit.
                iIisLinkNum = Convert.ToInt32(strIisLinkNum);
            }
            catch (Exception)
            {
                iIisLinkNum = uint.MaxValue;
            }
            if (iIisLinkNum == 0)
            {
                iIisLinkNum = uint.MaxValue;
            }

            //带宽限制
            long iBandWidth = 0;
            try
            {
                // Bandwidth is given in megabytes, so 2 becomes 2 × 1024 × 1024 = 2097152.
                // Unparsable text or 0 becomes uint.MaxValue. The product is computed as a long,
                // so large inputs do not wrap around.
                iBandWidth = Convert.ToInt32(strBandWidth);
            }
            catch (Exception)
            {
                iBandWidth = 0;//非数字与0相同，不限制
            }
            if (iBandWidth == 0)
            {
                iBandWidth = uint.MaxValue;
            }
            else
            {
                iBandWidth = iBandWidth * 1024 * 1024;
            }

            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            // Limits are written only after the site lookup succeeds, so a missing site changes
            // nothing.
            s.Limits.MaxConnections = iIisLinkNum;
            s.Limits.MaxBandwidth = iBandWidth;
            return strReturn;
        }

        /// <summary>
        /// 设定网站日志位置
        /// </summary>
        /// <returns></returns>
        public string SITE_SetSiteLogDirectory(string strSiteName, string strLogPath)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }

            // Forward slashes become backslashes and doubled backslashes then collapse.
            // "D:/web//log" becomes "D:\web\\log" and then "D:\web\log".
            strLogPath = strLogPath.Replace(@"/", @"\");
            strLogPath = strLogPath.Replace(@"\\", @"\");

            string strReturn = "";
            Site s = iisManager.Sites[strSiteName];
            if (s == null)
            {
                return "网站不存在";
            }
            s.LogFile.Directory = strLogPath;
            return strReturn;
        }

        /// <summary>
        /// 设定MIME值
        /// </summary>
        /// <returns></returns>
        public string MIME_SetKey(string strOldMimeData, string strNewMimeData)
        {
            string strReturn = "";

            return strReturn;
        }

        /// <summary>
        /// 创建网站(后台设定专用)
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public string SITE_CreateAdminSite(string strSiteName, string strUser, string strPass, string strPath, string strPoolName, string strIisid)
        {
            // A trailing backslash is forced, so "C:\admin" and "C:\admin\" both end up as
            // "C:\admin\".
            strPath = strPath + "\\";
            strPath = strPath.Replace(@"\\", @"\");
            string strReturn = "";
            // The id is parsed outside the try block, so a non-numeric or empty id throws out of
            // this method before any site is touched.
            long longIisid = Convert.ToInt64(strIisid);
            // Any site holding the wanted name or the wanted id is removed first, so the new site
            // can take both.
            if (SITE_IsExists(strSiteName))
            {
                SITE_DeleteSite(strSiteName);
            }
            if (SITE_IsExistsByIISID(longIisid))
            {
                SITE_DeleteSiteByIISID(longIisid);
            }
            try
            {
                // Binds all addresses on port 6588 with host header 127.0.0.1. The caller's id is
                // then written over the site's id.
                iisManager.Sites.Add(strSiteName, @"http", "*:6588:127.0.0.1", strPath);
                Site s = iisManager.Sites[strSiteName];
                //更改网站配置
                s.Applications["/"].ApplicationPoolName = strPoolName;

                s["id"] = longIisid;
                s["serverAutoStart"] = "true";


                //开启匿名用户
                Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
                // Enables anonymous authentication with the given account, the same edit as
                // SITE_SetWebPassword.
                ConfigurationSection anonymousAuthenticationSection = applicationHostConfiguration.GetSection("system.webServer/security/authentication/anonymousAuthentication", s.Name);
                anonymousAuthenticationSection["enabled"] = true;
                anonymousAuthenticationSection["userName"] = strUser;
                anonymousAuthenticationSection["password"] = strPass;

                // Success returns the id wrapped in iisid tags. Failure returns the exception
                // message in info tags, so the result is never an empty string.
                strReturn = "<iisid>" + longIisid.ToString() + "</iisid>";
            }
            catch (Exception e)
            {
                strReturn = "<info>创建网站" + strSiteName + "失败：" + e.Message.ToString() + "</info>";
            }

            //修改基本设置
            SITE_SetHandler(strSiteName, ",asp,", "");
            // This call and the handler call above run whether or not creation succeeded. Their
            // results are discarded, and for a missing site they only return a message.
            SITE_SetDefaultDoc(strSiteName, "index.html,index.htm,index.asp");

            return strReturn;
        }

        /// <summary>
        /// 创建网站
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public string SITE_CreateSite(string strSiteName, string strUser, string strPass, string strPath, string strPoolName, string strIisid)
        {
            // Uses the same trailing-backslash rule as SITE_CreateAdminSite.
            strPath = strPath + "\\";
            strPath = strPath.Replace(@"\\", @"\");
            string strReturn = "";
            long lId = 0;

            try
            {
                // Binds all addresses on port 80 with no host header; SITE_SetHttpDomain can
                // replace this later.
                iisManager.Sites.Add(strSiteName, @"http", "*:80:", strPath);
                Site s = iisManager.Sites[strSiteName];
                //更改网站配置
                s.Applications["/"].ApplicationPoolName = strPoolName;

                // The id comes from SITE_GetNewIISID, so a taken or unparsable request moves to
                // the next free number at or above its start.
                lId = SITE_GetNewIISID(strIisid);
                s["id"] = lId;
                s["serverAutoStart"] = "true";

                //开启匿名用户
                Configuration applicationHostConfiguration = iisManager.GetApplicationHostConfiguration();
                ConfigurationSection anonymousAuthenticationSection = applicationHostConfiguration.GetSection("system.webServer/security/authentication/anonymousAuthentication", s.Name);
                anonymousAuthenticationSection["enabled"] = true;
                anonymousAuthenticationSection["userName"] = strUser;
                anonymousAuthenticationSection["password"] = strPass;

                strReturn = "<iisid>" + lId.ToString() + "</iisid>";
            }
            catch (Exception e)
            {
                // Unlike the admin variant, no handlers or default documents are set here.
                strReturn = "<info>创建网站" + strSiteName + "失败：" + e.Message.ToString() + "</info>";
            }

            return strReturn;
        }

        /// <summary>
        /// 修改网站
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public string SITE_EditSite(string strSiteName, string strUser, string strPass, string strPath, string strRootPath,
            string strScript, string strPhpPath, string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit,
            string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace,
            string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
        {
            string strReturn = "";
            // Doubled backslashes collapse before the path is used for the web root and the 404
            // page.
            strPath = strPath.Replace(@"\\", @"\");

            // A missing site is the only error reported. The setters below return their own
            // messages, which are discarded, and an empty user or password makes the credential
            // step do nothing.
            if (!SITE_IsExists(strSiteName))
            {
                strReturn = "err:<info>失败：网站" + strSiteName + "不存在</info>";
                return strReturn;
            }
            //修改FTP密码
            SITE_SetFtpPassword(strSiteName, strUser, strPass);
            //绑定域名
            SITE_SetHttpDomain(strSiteName, strDomains);
            //设置站点映射
            SITE_SetHandler(strSiteName, strScript, strPhpPath);
            //设定默认文档
            SITE_SetDefaultDoc(strSiteName, strDefaultDoc);
            //设定WEB路径
            SITE_SetWebAppDir(strSiteName, strPath);
            //设定404错误
            if (strErr404.Length != 0)
            {
                // A relative error page is placed under the web root: "D:\web\a" and "404.htm"
                // give "D:\web\a\404.htm". An empty value keeps the stock page.
                strErr404 = strPath + "\\" + strErr404;
                strErr404 = strErr404.Replace(@"\\", @"\");
            }
            SITE_Set404(strSiteName, strErr404);
            //设定网站跳转
            SITE_Set301(strSiteName, strRedir301);
            //设定网站连接数
            SITE_SetSiteLimit(strSiteName, strIisLinkNum, strBandWidth);
            //IP安全验证
            strReturn = SITE_SetIpSecurity(strSiteName, strIpContent, strIpAllowAll);
            //设定网站日志文件存放位置
            string strlog = strRootPath + @"\log";
            // The log folder goes under strRootPath, not the web root, so "D:\host\a" gives
            // "D:\host\a\log".
            strlog = strlog.Replace(@"\\", @"\");
            SITE_SetSiteLogDirectory(strSiteName, strlog);

            // Only the IP-security result is returned, and that overload always returns an empty
            // string here. Nothing is committed, so the caller must follow with SaveChange.
            return strReturn;
        }

        /// <summary>
        /// 修改网站(后台设定专用)
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public string SITE_EditAdminSite(string strSiteName, string strUser, string strPass, string strRootPath, string strPoolName, string strDomains)
        {
            string strReturn = "";
            // Collapses doubled backslashes in the web root. Unlike SITE_EditSite, no log, error
            // page, redirect, limit or IP settings are touched.
            strRootPath = strRootPath.Replace(@"\\", @"\");

            if (!SITE_IsExists(strSiteName))
            {
                strReturn = "err:<info>失败：网站" + strSiteName + "不存在</info>";
                return strReturn;
            }

            SITE_SetFtpPassword(strSiteName, strUser, strPass);
            SITE_SetHttpDomain(strSiteName, strDomains);
            // Applies the same fixed handler and default-document setup as SITE_CreateAdminSite,
            // after the credentials and domains.
            SITE_SetHandler(strSiteName, ",asp,", "");
            SITE_SetDefaultDoc(strSiteName, "index.html,index.htm,index.asp");
            SITE_SetWebAppDir(strSiteName, strRootPath);

            return strReturn;
        }

        /// <summary>
        /// 获得物理路径
        /// </summary>
        /// <param name="longSiteIISID"></param>
        /// <returns></returns>
        public string SITE_GetWebPathByIISID(string longSiteIISID)
        {
            string strReturn = "";
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                try
                {
                    // The id arrives as text and is compared with the decimal string of the site's
                    // Id, so "6001" matches but "06001" or " 6001" does not. No match returns an
                    // empty string.
                    if (iisManager.Sites[num].Id.ToString() == longSiteIISID)
                    {
                        // Takes the path of the first application's first virtual directory.
                        strReturn = iisManager.Sites[num].Applications[0].VirtualDirectories[0].PhysicalPath;
                        break;
                    }
                }
                catch
                {
                    // An exception while reading a site stops the scan and returns the empty
                    // result.
                    break;
                }
            }
            return strReturn;
        }

        /// <summary>
        /// 获得网站名称
        /// </summary>
        /// <param name="longSiteIISID"></param>
        /// <returns></returns>
        public string SITE_GetSiteNameByIISID(string longSiteIISID)
        {
            string strReturn = "";
            for (int num = 0; num < iisManager.Sites.Count; num++)
            {
                try
                {
                    // Uses the same text comparison and early stop as SITE_GetWebPathByIISID.
                    if (iisManager.Sites[num].Id.ToString() == longSiteIISID)
                    {
                        strReturn = iisManager.Sites[num].Name;
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
            return strReturn;
        }
    }
}
