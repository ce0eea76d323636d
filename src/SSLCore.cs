/*
 * Manages HTTPS bindings on port 443 for named sites through a ServerManager passed in by the
 * caller. A new binding is built from an optional host name and a 40-digit certificate hash as
 * "*:443:host" against the MY store. On version 6.2 and later, SNI is chosen when a host is given.
 * No method here commits, so changes stay in the ServerManager until its owner commits them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Web.Administration;

namespace Obrovik
{
    public class SSLCore
    {
        /// <summary>
        /// Only the second constructor sets this, and every method reads sites through it.
        /// </summary>
        private ServerManager iisManager = null;

        public SSLCore()
        {
            //api2.16 兼容WCF 保证服务器为独立调用功能
        }

        public SSLCore(ServerManager iisManager)
        {
            //api2.16 兼容WCF
            this.iisManager = iisManager;
        }

        public string CreateSSL(string siteName, string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }
            System.Version vs = System.Environment.OSVersion.Version;
            int ver = vs.Major * 10 + vs.Minor;//2003 53  2008 60 2008r2 61 2012 62 2012r2 63 2016 100 
            //创建ssl
            //strDomain格式存在问题 f:http://www.iis.net/configreference/system.applicationhost/sites/site/bindings/binding
            //If Binding Information contains an IP or a hostname the certificate will be bound against that IP or hostname. If no IP/hostname is specified then certificates will be bound against all IPs.
            string strHostname = strDomain;
            strHostname = strHostname.ToLower();
            if (strHostname.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, strDomain.Length - 8);
            }
            else if (strHostname.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, strDomain.Length - 7);
            }
            string strTip = "";
            try
            {
                byte[] hashbyte = ObrovikCommon.HexStringToByteArray(strCertHash);
                //delete xisting ssl
                for (int i = 0; i < iisManager.Sites[siteName].Bindings.Count; i++)
                {
                    Binding b = iisManager.Sites[siteName].Bindings[i];
                    if (b.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(b);
                        // A removal shifts later bindings down, so the index steps back to check
                        // the one that moved into this slot.
                        i--;
                    }
                }

                ///strDomain可以为空 表示绑定所有地址 //添加好以后需要默认关闭 sni支持 因为低版本系统不支持
                string strData = string.Format(@"*:{0}:{1}", 443, strDomain);
                // The 40 hex digits become a 20-byte hash that names a certificate in the MY
                // store. An empty domain yields "*:443:", which covers every host name.
                iisManager.Sites[siteName].Bindings.Add(strData, hashbyte, "MY");
                //还原之前站点 尽可能还原之前站点 此时为最后一个
                Binding objBinding = iisManager.Sites[siteName].Bindings[iisManager.Sites[siteName].Bindings.Count - 1];
                if (objBinding.Attributes.Count > 5)
                {
                    //默认情况下 start on 为false 之前web用户之前绑定SSL都是关闭的！！
                    objBinding.Attributes[2].Value = 1;//先所有地址生效
                }
                // An sslFlags value of 1 requests Server Name Indication, which needs a host name,
                // so an empty domain gets 0.
                if (ver >= 62)//2012开始支持SNI
                {
                    //SNI问题 https://technet.microsoft.com/en-us/library/cc753007(v=ws.11).aspx
                    if (strDomain.Length > 0)
                    {
                        objBinding.SetAttributeValue("sslFlags", 1);//部分站点支持SNI复合

                    }
                    else
                    {
                        objBinding.SetAttributeValue("sslFlags", 0);//部分站点支持SNI复合
                    }
                }
            }
            catch (System.Exception err)
            {
               strTip =  "SSL开启失败：" + err.ToString();
            }
            return strTip;
        }

        /// <summary>
        /// Same steps as CreateSSL, except that existing 443 bindings stay and nothing is caught. A
        /// bad hash, an unknown site or a rejected binding throws to the caller, and success
        /// returns an empty string.
        /// </summary>
        public string SiteAddSSL(string siteName, string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }
            System.Version vs = System.Environment.OSVersion.Version;
            int ver = vs.Major * 10 + vs.Minor;//2003 53  2008 60 2008r2 61 2012 62 2012r2 63 2016 100 
            string strHostname = strDomain;
            strHostname = strHostname.ToLower();
            if (strHostname.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, strDomain.Length - 8);
            }
            else if (strHostname.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, strDomain.Length - 7);
            }
            byte[] hashbyte = ObrovikCommon.HexStringToByteArray(strCertHash);
            string strTip = "";

            string strData = string.Format(@"*:{0}:{1}", 443, strDomain);
            iisManager.Sites[siteName].Bindings.Add(strData, hashbyte, "MY");

            Binding objBinding = iisManager.Sites[siteName].Bindings[iisManager.Sites[siteName].Bindings.Count - 1];
            if (objBinding.Attributes.Count > 5)
            {
                //默认情况下 start on 为false 之前web用户之前绑定SSL都是关闭的！！
                objBinding.Attributes[2].Value = 1;//先所有地址生效
            }
            if (ver >= 62)//2012开始支持SNI
            {
                //SNI问题 https://technet.microsoft.com/en-us/library/cc753007(v=ws.11).aspx
                if (strDomain.Length > 0)
                {
                    objBinding.SetAttributeValue("sslFlags", 1);//部分站点支持SNI复合

                }
                else
                {
                    objBinding.SetAttributeValue("sslFlags", 0);//部分站点支持SNI复合
                }
            }
            return strTip;
        }

        /// <summary>
        /// Removing inside foreach would break the enumeration. So each pass removes one 443
        /// binding, leaves the loop and starts over until a pass finds none; two such bindings take
        /// three passes. Returns whether any binding was removed.
        /// </summary>
        public bool SiteDeleteSSL(string siteName)
        {
            bool bExist = false;
            bool bRemoved = true;
            while (bRemoved)
            {
                bRemoved = false;
                foreach (Binding b in iisManager.Sites[siteName].Bindings)
                {
                    if (b.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(b);
                        bExist = true;
                        bRemoved = true;
                        break;
                    }
                }
            }
            return bExist;
        }

        /// <summary>
        /// True as soon as any binding uses port 443, whatever its IP, host or protocol.
        /// </summary>
        public bool SiteSslExist(string siteName)
        {
            bool bExist = false;
            foreach (Binding b in iisManager.Sites[siteName].Bindings)
            {
                if (b.EndPoint.Port == 443)
                {
                    bExist = true;
                    break;
                }
            }
            return bExist;
        }
    }
}
