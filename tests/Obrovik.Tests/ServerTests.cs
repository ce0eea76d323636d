/*
 * Covers the server-wide methods: application pools, SSL bindings, ISAPI/CGI restrictions, site
 * passwords, disk quotas and AES text. Most tests first create sites through CreateSite and then
 * read the resulting pools, bindings and location sections from applicationHost.config. The quota
 * test instead writes the Win32_Volume file that the WMI searcher reads, and reads back the quota
 * file left in the working folder. Return types differ by method (strings, longs or booleans), so
 * each assertion compares against the exact boxed type.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Obrovik.Tests
{
    public class ServerTests : ComCallerTest
    {
        /// <summary>
        /// A 40-digit hex certificate hash; the argument check in the SSL test rejects its 8-digit
        /// prefix.
        /// </summary>
        private const string Hash = "00112233445566778899AABBCCDDEEFF00112233";

        [Fact]
        public void PoolsAreListedFoundAndSet()
        {
            CreateSite("s1", "p1");
            CreateSite("s2", "p2");
            // Pool names come back joined by |, and IsAppExist answers with a long, 1 or 0.
            Assert.Equal("p1|p2", Call("OBROVIK_PoolList"));
            Assert.Equal(1L, Call("OBROVIK_IsAppExist", "p2"));
            Assert.Equal(0L, Call("OBROVIK_IsAppExist", "nosuch"));

            // Here the flags must be the word true in any case: "TRUE" turns 32-bit on and "true"
            // picks Classic. In the next call, "1" and "classic" give false and Integrated.
            Assert.Equal("", Call("OBROVIK_PoolSet", "p1", "v2.0", "TRUE", "true"));
            XElement pool = Pool("p1");
            Assert.Equal("v2.0", (string)pool.Attribute("managedRuntimeVersion"));
            Assert.Equal("Classic", (string)pool.Attribute("managedPipelineMode"));
            Assert.Equal("true", (string)pool.Attribute("enable32BitAppOnWin64"));
            Call("OBROVIK_PoolSet", "p1", "v4.0", "1", "classic");
            Assert.Equal("Integrated", (string)Pool("p1").Attribute("managedPipelineMode"));
            Assert.Equal("false", (string)Pool("p1").Attribute("enable32BitAppOnWin64"));

            // This method reads its flag the other way round: "1" enables 32-bit and "True"
            // disables it.
            Assert.Equal("", Call("OBROVIK_PoolEnable32bit", "p2", "1"));
            Assert.Equal("true", (string)Pool("p2").Attribute("enable32BitAppOnWin64"));
            Call("OBROVIK_PoolEnable32bit", "p2", "True");
            Assert.Equal("false", (string)Pool("p2").Attribute("enable32BitAppOnWin64"));

            // A missing pool and an empty pool name give different error texts.
            Assert.Equal("程序池不存在", Call("OBROVIK_PoolSet", "nosuch", "v4.0", "true", "true"));
            Assert.Equal("参数错误", Call("OBROVIK_PoolEnable32bit", "", "1"));
        }

        [Fact]
        public void SslBindingsAreCreatedAddedFoundAndDeleted()
        {
            CreateSite("s1");
            Assert.Equal(false, Call("OBROVIK_SiteSslExist", "s1"));
            // The first call keeps the http binding and adds an https one on 443 for the URL's
            // host. The second call has no URL and adds a hostless "*:443:", giving three bindings
            // in this order.
            Assert.Equal("", Call("OBROVIK_SiteAddSSL", "s1", "http://a.com", Hash));
            Assert.Equal("", Call("OBROVIK_SiteAddSSL", "s1", "", Hash));
            Assert.Equal(new[] { "*:80:a.com", "*:443:a.com", "*:443:" }, Bindings("s1"));
            XElement https = Site("s1").Descendants("binding").ElementAt(1);
            Assert.Equal("https", (string)https.Attribute("protocol"));
            Assert.Equal(Hash, (string)https.Attribute("certificateHash"));
            Assert.Equal("MY", (string)https.Attribute("certificateStoreName"));
            Assert.Equal(true, Call("OBROVIK_SiteSslExist", "s1"));

            // Creating SSL, unlike adding it, replaces every earlier https binding with one for
            // b.com, while the http binding stays.
            Assert.Equal("", Call("OBROVIK_SiteCreateSSL", "s1", "https://b.com", Hash));
            Assert.Equal(new[] { "*:80:a.com", "*:443:b.com" }, Bindings("s1"));

            Assert.Equal("", Call("OBROVIK_SiteDeleteSSL", "s1"));
            Assert.Equal(new[] { "*:80:a.com" }, Bindings("s1"));
            Assert.Equal(false, Call("OBROVIK_SiteSslExist", "s1"));
        }

        [Fact]
        public void SslChecksItsArgumentsAndReportsAMissingSite()
        {
            CreateSite("s1");
            // An 8-digit hash is rejected up front with the argument error. A well-formed call on
            // a missing site fails later with a prefixed message, and asking about SSL on a
            // missing site reads as false.
            Assert.Equal("参数错误。", Call("OBROVIK_SiteCreateSSL", "s1", "", "00112233"));
            Assert.Equal("参数错误。", Call("OBROVIK_SiteAddSSL", "", "", Hash));
            Assert.StartsWith("SSL开启失败：", (string)Call("OBROVIK_SiteCreateSSL", "nosuch", "", Hash));
            Assert.Equal(false, Call("OBROVIK_SiteSslExist", "nosuch"));
        }

        [Fact]
        public void IsapiCgiRestrictionsAreReadAndSwitched()
        {
            // The v2.0 entry is disallowed with a lowercase 'false' and the Framework64 v4.0 entry
            // allowed with 'True', so reading the allowed value ignores case.
            WriteConfig("<system.webServer><security><isapiCgiRestriction>"
                + @"<add path='C:\Windows\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll' allowed='false' description='ASP.NET v2.0.50727' />"
                + @"<add path='C:\Windows\Microsoft.NET\Framework64\v4.0.30319\aspnet_isapi.dll' allowed='True' description='ASP.NET v4.0.30319' />"
                + "</isapiCgiRestriction></security></system.webServer>");
            Assert.Equal(0L, Call("OBROVIK_GetDotNet1"));
            Assert.Equal(0L, Call("OBROVIK_GetDotNet2"));
            Assert.Equal(1L, Call("OBROVIK_GetDotNet4"));

            // The path fragment is matched as a substring without case: "FRAMEWORK\v2.0" hits only
            // the v2.0 entry, while "aspnet_isapi.dll" hits both and disables both. A fragment
            // with no match returns 0.
            Assert.Equal(1L, Call("OBROVIK_SetIsapiCgiFunction", @"FRAMEWORK\v2.0", "true"));
            Assert.Equal(1L, Call("OBROVIK_GetDotNet2"));
            Assert.Equal(1L, Call("OBROVIK_SetIsapiCgiFunction", "aspnet_isapi.dll", "false"));
            Assert.Equal(0L, Call("OBROVIK_GetDotNet2"));
            Assert.Equal(0L, Call("OBROVIK_GetDotNet4"));
            Assert.Equal(0L, Call("OBROVIK_SetIsapiCgiFunction", "v1.1", "true"));
        }

        [Fact]
        public void SitePasswordsChangeTheAccountAndTheAnonymousUser()
        {
            CreateSite("s1");
            // The account is matched without case: "FTP_S1" updates the ftp_s1 line in place,
            // keeping its position and its lower-case name. The anonymous user takes the name as
            // passed.
            File.WriteAllText("accounts", "other:x\nftp_s1:old\n");
            Assert.Equal("", Call("OBROVIK_SiteSetFtpPassword", "s1", "FTP_S1", "新pass"));
            Assert.Equal("other:x\nftp_s1:新pass\n", File.ReadAllText("accounts"));
            XElement anonymous = Section("s1", "system.webServer/security/authentication/anonymousAuthentication");
            Assert.Equal("FTP_S1", (string)anonymous.Attribute("userName"));
            Assert.Equal("新pass", (string)anonymous.Attribute("password"));

            // The web password changes only the anonymous user's password and leaves the accounts
            // file as it was.
            Assert.Equal("", Call("OBROVIK_SiteSetWebPassword", "s1", "web_s1", "w"));
            Assert.Equal("w", (string)Section("s1", "system.webServer/security/authentication/anonymousAuthentication").Attribute("password"));
            Assert.Equal("other:x\nftp_s1:新pass\n", File.ReadAllText("accounts"));

            Assert.Equal("网站不存在", Call("OBROVIK_SiteSetFtpPassword", "nosuch", "other", "y"));
            Assert.Equal("参数错误", Call("OBROVIK_SiteSetWebPassword", "s1", "web_s1", ""));
        }

        [Fact]
        public void QuotaIsReadFromWmiAndSetThroughFsutil()
        {
            // Each line is a volume name and its quota flag, split at the last space, in the form
            // the WMI searcher parses.
            File.WriteAllText("Win32_Volume", "C:\\ True\nD:\\ False\n");
            // Drive letters match without case and with or without the colon; a drive not in the
            // list reads as "0".
            Assert.Equal("1", Call("OBROVIK_QuotaDiskIsEnabled", "c:"));
            Assert.Equal("0", Call("OBROVIK_QuotaDiskIsEnabled", "D"));
            Assert.Equal("0", Call("OBROVIK_QuotaDiskIsEnabled", "E"));

            // Megabytes become bytes: 500 × 1048576 = 524288000, used as both values. Both -1 and
            // 0 become 0xffffffffffffffff. The drive is written as given, with a colon and without
            // the trailing backslash.
            Assert.Equal("", Call("OBROVIK_QuotaSetSizeOfUser", "d:\\", "web user", "500"));
            Assert.Equal("", Call("OBROVIK_QuotaSetSizeOfUser", "c", "u1", "-1"));
            Assert.Equal(new[] { "d:\tweb user\t524288000\t524288000", "c:\tu1\t0xffffffffffffffff\t0xffffffffffffffff" }, File.ReadAllLines("quota"));
            // Setting a user again removes the old line and appends a new one, so the d entry
            // moves after c.
            Call("OBROVIK_QuotaSetSizeOfUser", "d", "web user", "0");
            Assert.Equal("d:\tweb user\t0xffffffffffffffff\t0xffffffffffffffff", File.ReadAllLines("quota")[1]);
            // Drive and user match without case, so this replaces the same entry, now written in
            // the new casing; 250 × 1048576 = 262144000.
            Call("OBROVIK_QuotaSetSizeOfUser", "D", "WEB USER", "250");
            Assert.Equal(new[] { "c:\tu1\t0xffffffffffffffff\t0xffffffffffffffff", "D:\tWEB USER\t262144000\t262144000" }, File.ReadAllLines("quota"));

            // A user name containing & or a drive that is not a letter is rejected with the
            // argument error.
            Assert.Equal("参数错误", Call("OBROVIK_QuotaSetSizeOfUser", "c", "u1&del", "1"));
            Assert.Equal("参数错误", Call("OBROVIK_QuotaSetSizeOfUser", "1", "u1", "1"));
        }

        [Fact]
        public void AesTextComesBackOnlyWithItsKey()
        {
            // Covers both multi-byte Chinese text and plain ASCII.
            foreach (string strText in new[] { "网站 管理", "plain ASCII text" })
            {
                string strCipher = (string)Call("OBROVIK_AesEncrypt", strText, "key1");
                Assert.NotEqual(strText, strCipher);
                Assert.Equal(strText, Call("OBROVIK_AesDecrypt", strCipher, "key1"));
                // A wrong key gives an empty string rather than an exception, as do empty input
                // and text that isn't Base64.
                Assert.Equal("", Call("OBROVIK_AesDecrypt", strCipher, "key2"));
            }
            Assert.Equal("", Call("OBROVIK_AesEncrypt", "", "key1"));
            Assert.Equal("", Call("OBROVIK_AesDecrypt", "not base64!", "key1"));
        }
    }
}
