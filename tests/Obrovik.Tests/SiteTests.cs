/*
 * Drives the site methods the COM caller uses and checks their effect in applicationHost.config.
 * It covers creation with every setting, editing, re-creation under a fixed IIS id, listing,
 * state, deletion, renaming and bindings. It also covers per-site sections: default documents,
 * error pages, redirects, limits, IP rules and handler mappings. Success is usually an empty
 * string or an "ok:<info>…</info>" envelope and failure a message or "err:<info>…</info>", so
 * tests compare exact texts. Created sites get ids from 6000 upward.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Obrovik.Tests
{
    public class SiteTests : ComCallerTest
    {
        [Fact]
        public void GetVersionEndsInTheVersion()
        {
            // Only the end is fixed; whatever comes before "V4.1.0" may vary.
            Assert.Matches(@"V4\.1\.0$", (string)Call("GetVersion"));
        }

        [Fact]
        public void CreateAdminMakesPoolStartedSiteHandlersAndDocuments()
        {
            // The id argument is used as given (7 here) and returned inside the info envelope.
            Assert.Equal("ok:<info><iisid>7</iisid></info>", Call("OBROVIK_SiteCreateAdmin", "admin", "u", "p", @"D:\admin", "adminpool", "7"));

            XElement site = Site("admin");
            Assert.Equal("7", (string)site.Attribute("id"));
            Assert.Equal(1L, Call("OBROVIK_SiteGetState", "admin"));
            Assert.Equal(new[] { "*:6588:127.0.0.1" }, Bindings("admin"));
            // A trailing backslash is added to the physical path.
            Assert.Equal(@"D:\admin\", (string)site.Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal("adminpool", (string)site.Element("application").Attribute("applicationPool"));
            XElement pool = Pool("adminpool");
            // The admin pool runs Classic with 32-bit on; the handlers for .asa and .asp and the
            // three default documents appear in this order.
            Assert.Equal("Classic", (string)pool.Attribute("managedPipelineMode"));
            Assert.Equal("true", (string)pool.Attribute("enable32BitAppOnWin64"));
            Assert.Equal(new[] { "*.asa", "*.asp" }, Section("admin", "system.webServer/handlers").Elements().Select(e => (string)e.Attribute("path")));
            Assert.Equal(new[] { "index.html", "index.htm", "index.asp" }, Section("admin", "system.webServer/defaultDocument/files").Elements().Select(e => (string)e.Attribute("value")));
        }

        [Fact]
        public void CreateAdminRejectsMissingArgumentsAndUnsafePathsBeforeTouchingIis()
        {
            Assert.Equal("参数错误", Call("OBROVIK_SiteCreateAdmin", "", "u", "p", @"D:\admin", "adminpool", "7"));
            // Each variant of a system path counts as unsafe: plain C:\Windows, one with a "."
            // segment, and one with repeated backslashes before Users. So "." segments and doubled
            // separators don't get past the check.
            Assert.Equal("不安全的路径", Call("OBROVIK_SiteCreateAdmin", "admin", "u", "p", @"C:\Windows\admin", "adminpool", "7"));
            Assert.Equal("不安全的路径", Call("OBROVIK_SiteCreateAdmin", "admin", "u", "p", @"C:\.\Windows\admin", "adminpool", "7"));
            Assert.Equal("不安全的路径", Call("OBROVIK_SiteCreateAdmin", "admin", "u", "p", @"C:\\\Users\admin", "adminpool", "7"));
            // Rejection comes before anything is written, so the config file never appears.
            Assert.False(File.Exists("applicationHost.config"));
        }

        [Fact]
        public void CreateAppliesEverySetting()
        {
            // The existing account line gets the password passed to the create call.
            File.WriteAllText("accounts", "u1:old\n");
            // Domains are split on commas with optional spaces and an optional :port: "b.com:8080"
            // becomes binding *:8080:b.com, and a.com takes port 80.
            Assert.Equal("ok:<info><iisid>6000</iisid></info>", Call("OBROVIK_SiteCreate", "s1", "u1", "newpass", @"D:\web\s1", @"D:\web", "asp", "", "v4.0", "pool1", "classic", "1",
                "a.com, b.com:8080", "index.htm", "http://x.com", "404.htm", "100", "2", "", "1.2.3.4", "0"));

            XElement site = Site("s1");
            Assert.Equal(1L, Call("OBROVIK_SiteGetState", "s1"));
            Assert.Equal(new[] { "*:80:a.com", "*:8080:b.com" }, Bindings("s1"));
            Assert.Equal("100", (string)site.Element("limits").Attribute("maxConnections"));
            // Bandwidth is given in megabytes: 2 × 1048576 = 2097152.
            Assert.Equal("2097152", (string)site.Element("limits").Attribute("maxBandwidth"));
            // The log directory is the fifth argument, D:\web, plus \log.
            Assert.Equal(@"D:\web\log", (string)site.Element("logFile").Attribute("directory"));
            XElement pool = Pool("pool1");
            Assert.Equal("v4.0", (string)pool.Attribute("managedRuntimeVersion"));
            Assert.Equal("Classic", (string)pool.Attribute("managedPipelineMode"));
            Assert.Equal("true", (string)pool.Attribute("enable32BitAppOnWin64"));
            // The given index.htm comes first, followed by start.html.
            Assert.Equal(new[] { "index.htm", "start.html" }, Section("s1", "system.webServer/defaultDocument/files").Elements().Select(e => (string)e.Attribute("value")));
            // The 404 page is joined to the site's physical path, and the redirect gets the
            // Permanent status.
            Assert.Equal(@"D:\web\s1\404.htm", (string)Section("s1", "system.webServer/httpErrors").Element("error").Attribute("path"));
            Assert.Equal("Permanent", (string)Section("s1", "system.webServer/httpRedirect").Attribute("httpResponseStatus"));
            XElement ip = Section("s1", "system.webServer/security/ipSecurity");
            // The IP list becomes an allow list, and addresses not on it are refused.
            Assert.Equal("false", (string)ip.Attribute("allowUnlisted"));
            Assert.Equal("true", (string)ip.Element("add").Attribute("allowed"));
            Assert.Equal("newpass", (string)Section("s1", "system.webServer/security/authentication/anonymousAuthentication").Attribute("password"));
            Assert.Equal("u1:newpass\n", File.ReadAllText("accounts"));
        }

        [Fact]
        public void CreateTakesTheNextFreeIdAndRejectsBadInput()
        {
            CreateSite("s1");
            // The first site took 6000, so the next free id is 6001.
            Assert.Equal("ok:<info><iisid>6001</iisid></info>", CreateSite("s2"));
            // An empty domain list is an argument error, ".." in a path counts as unsafe, and
            // reusing a name fails with an err envelope.
            Assert.Equal("参数错误", CreateSite("s3", "pool1", ""));
            Assert.Equal("不安全的路径", Call("OBROVIK_SiteCreate", "s3", "u1", "p1", @"d:\web\..\x", "", "", "", "", "pool1", "0", "0", "a.com", "", "", "", "0", "0", "", "", "1"));
            Assert.StartsWith("err:<info>创建网站s1失败", CreateSite("s1"));
        }

        [Fact]
        public void EditChangesAnExistingSiteAndReportsAMissingOne()
        {
            CreateSite("s1");
            // Edit answers with an empty info envelope and rewrites bindings, path and pool; the
            // "0" pipeline flag gives Integrated.
            Assert.Equal("ok:<info></info>", Call("OBROVIK_SiteEdit", "s1", "u1", "p1", @"D:\web\new", "", "asp", "", "v2.0", "pool1", "0", "0", "c.com", "default.htm", "", "", "0", "0", "", "", "1"));
            Assert.Equal(new[] { "*:80:c.com" }, Bindings("s1"));
            Assert.Equal(@"D:\web\new", (string)Site("s1").Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal("v2.0", (string)Pool("pool1").Attribute("managedRuntimeVersion"));
            Assert.Equal("Integrated", (string)Pool("pool1").Attribute("managedPipelineMode"));

            Assert.Equal("err:<info>失败：网站nosuch不存在</info>", Call("OBROVIK_SiteEdit", "nosuch", "u1", "p1", @"D:\web\x", "", "", "", "", "pool1", "0", "0", "c.com", "", "", "", "0", "0", "", "", "1"));
        }

        [Fact]
        public void EditAddsThePhpHandlerOnlyWhenItsExecutableExists()
        {
            CreateSite("s1");
            string[] args = { "s1", "u1", "p1", @"D:\web\s1", "", "php", "php-cgi.exe", "", "pool1", "0", "0", "a.com", "", "", "", "0", "0", "", "", "1" };
            // The php handler needs php-cgi.exe to exist, here relative to the temporary working
            // folder, so this first edit leaves the handlers section empty.
            Call("OBROVIK_SiteEdit", args);
            Assert.Empty(Section("s1", "system.webServer/handlers").Elements());

            // An empty file is enough for the second edit to add *.php with that processor.
            File.WriteAllText("php-cgi.exe", "");
            Call("OBROVIK_SiteEdit", args);
            XElement handler = Section("s1", "system.webServer/handlers").Elements().Single();
            Assert.Equal("*.php", (string)handler.Attribute("path"));
            Assert.Equal("php-cgi.exe", (string)handler.Attribute("scriptProcessor"));
        }

        [Fact]
        public void ReCreateKeepsTheIisId()
        {
            CreateSite("s1");
            CreateSite("s2");
            // Re-creation keeps the given id 6000 even though s2 already holds 6001; it replaces
            // the bindings and leaves the site started.
            Assert.Equal("ok:<info><iisid>6000</iisid></info>", Call("OBROVIK_SiteReCreate", "s1", "6000", "u1", "p1", @"D:\web\again", "", "", "", "", "pool1", "0", "0", "b.com", "", "", "", "0", "0", "", "", "1"));
            Assert.Equal("6000", (string)Site("s1").Attribute("id"));
            Assert.Equal(new[] { "*:80:b.com" }, Bindings("s1"));
            Assert.Equal(1L, Call("OBROVIK_SiteGetState", "s1"));
        }

        [Fact]
        public void SubSiteReCreateMakesTheFolderAndPointsTheSiteAtIt()
        {
            // Sub-site re-creation also creates the folder and stores its path with a trailing
            // backslash.
            Assert.Equal("ok:<info><iisid>6100</iisid></info>", Call("OBROVIK_SubSiteReCreate", "sub", "6100", "u1", "p1", @"D:\web\sub", "", "", "", "", "pool1", "0", "0", "sub.a.com", "index.htm", "", "", "0", "0", "", "", "1"));
            Assert.True(Directory.Exists(@"D:\web\sub\"));
            Assert.Equal(@"D:\web\sub\", (string)Site("sub").Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal(new[] { "index.htm" }, Section("sub", "system.webServer/defaultDocument/files").Elements().Select(e => (string)e.Attribute("value")));
        }

        [Fact]
        public void ListGivesAllOrRunningSites()
        {
            CreateSite("s1");
            CreateSite("s2");
            // A stopped site drops out of the "1" list but stays in the "0" list; names are joined
            // with | and have no trailing separator.
            Call("OBROVIK_SiteSetState", "s1", "stop");
            Assert.Equal("s1|s2", Call("OBROVIK_SiteList", "0"));
            Assert.Equal("s2", Call("OBROVIK_SiteList", "1"));
        }

        [Fact]
        public void SetStateStopsAndStartsAndGetStateReadsIt()
        {
            CreateSite("s1");
            // State words match without case and after trimming, and no state argument means
            // start. Stopping also sets serverAutoStart to false, and a missing site reads as 0.
            Assert.Equal("", Call("OBROVIK_SiteSetState", "s1", "Stop"));
            Assert.Equal(0L, Call("OBROVIK_SiteGetState", "s1"));
            Assert.Equal("false", (string)Site("s1").Attribute("serverAutoStart"));
            Call("OBROVIK_SiteSetState", "s1");
            Assert.Equal(1L, Call("OBROVIK_SiteGetState", "s1"));
            Call("OBROVIK_SiteSetState", "s1", "stop ");
            Assert.Equal(0L, Call("OBROVIK_SiteGetState", "s1"));
            Assert.Equal(0L, Call("OBROVIK_SiteGetState", "nosuch"));
            Assert.Equal("参数错误", Call("OBROVIK_SiteSetState", ""));
        }

        [Fact]
        public void ExistTellsWhetherASiteIsThere()
        {
            CreateSite("s1");
            // The two existence methods differ in return type: IsSiteExist gives a long 1 or 0,
            // SiteExist a bool, and an empty name gives false.
            Assert.Equal(1L, Call("OBROVIK_IsSiteExist", "s1"));
            Assert.Equal(0L, Call("OBROVIK_IsSiteExist", "nosuch"));
            Assert.Equal(true, Call("OBROVIK_SiteExist", "s1"));
            Assert.Equal(false, Call("OBROVIK_SiteExist", ""));
        }

        [Fact]
        public void DeleteRemovesTheSiteAndAPoolThatNoSiteUses()
        {
            // s1 and s2 share a pool, so deleting s1 keeps it, while solo loses its only site and
            // is removed with it. SiteDelete leaves the pool kept in place even though nothing
            // uses it.
            CreateSite("s1", "shared");
            CreateSite("s2", "shared");
            CreateSite("s3", "solo");
            CreateSite("s4", "kept");
            Assert.Equal("", Call("OBROVIK_HostDelete", "s1", "u1", "", @"D:\web\s1", "shared"));
            Assert.Null(Site("s1"));
            Assert.NotNull(Pool("shared"));
            Assert.Equal("", Call("OBROVIK_SubSiteDelete", "s3", "solo"));
            Assert.Null(Site("s3"));
            Assert.Null(Pool("solo"));
            Assert.Equal("", Call("OBROVIK_SiteDelete", "s4"));
            Assert.Null(Site("s4"));
            Assert.NotNull(Pool("kept"));
            // A system path refuses the whole delete, so s2 stays.
            Assert.Equal("不安全的路径", Call("OBROVIK_HostDelete", "s2", "u1", "", @"C:\Users\x", "shared"));
            Assert.NotNull(Site("s2"));
        }

        [Fact]
        public void ChangeNameRenamesTheSite()
        {
            CreateSite("s1");
            // After renaming, the old name is gone: renaming it again reports the missing site,
            // and an empty new name is an argument error.
            Assert.Equal("", Call("OBROVIK_SiteChangeName", "s1", "s9"));
            Assert.NotNull(Site("s9"));
            Assert.Null(Site("s1"));
            Assert.Equal("网站不存在：s1", Call("OBROVIK_SiteChangeName", "s1", "s8"));
            Assert.Equal("参数错误", Call("OBROVIK_SiteChangeName", "s9", ""));
        }

        [Fact]
        public void SetDomainReplacesBindingsAndGetNameByDomainFindsTheSite()
        {
            CreateSite("s1");
            // A full-width comma also separates domains.
            Assert.Equal("", Call("OBROVIK_SiteSetDomain", "s1", "a.com，b.com:81"));
            Assert.Equal(new[] { "*:80:a.com", "*:81:b.com" }, Bindings("s1"));
            // The extended form takes |-separated entries tagged <dm>, <ip> and <pt>; a missing ip
            // becomes * and a missing port 80.
            Assert.Equal("", Call("OBROVIK_SiteSetDomainEx", "s1", "<dm>c.com</dm><ip>10.0.0.1</ip><pt>82</pt>|<dm>d.com</dm>"));
            Assert.Equal(new[] { "10.0.0.1:82:c.com", "*:80:d.com" }, Bindings("s1"));
            // Lookup ignores host case, may carry a port, and ends the result with |. With "1"
            // only started sites count, so after "0" stops s1 the answer is empty.
            Assert.Equal("s1|", Call("OBROVIK_SiteGetNameByDomain", "C.com:82", "0"));
            Assert.Equal("s1|", Call("OBROVIK_SiteGetNameByDomain", "d.com", "1"));
            Call("OBROVIK_SiteSetState", "s1", "0");
            Assert.Equal("", Call("OBROVIK_SiteGetNameByDomain", "d.com", "1"));
            Assert.Equal("网站nosuch不存在", Call("OBROVIK_SiteSetDomain", "nosuch", "a.com"));
        }

        [Fact]
        public void PathAndNameAreFoundByIisId()
        {
            CreateSite("s1");
            // The id is compared as text, so "06000" finds nothing.
            Assert.Equal(@"D:\web\s1", Call("OBROVIK_SiteGetWebPathByIISID", "6000"));
            Assert.Equal("s1", Call("OBROVIK_SiteGetSiteNameByIISID", "6000"));
            Assert.Equal("", Call("OBROVIK_SiteGetSiteNameByIISID", "06000"));
        }

        [Fact]
        public void SetDefaultDocReplacesTheList()
        {
            CreateSite("s1");
            // The full-width comma splits here too, surrounding spaces are trimmed, and the new
            // list replaces the old one.
            Assert.Equal("", Call("OBROVIK_SiteSetDefaultDoc", "s1", "a.htm， b.htm"));
            Assert.Equal(new[] { "a.htm", "b.htm" }, Section("s1", "system.webServer/defaultDocument/files").Elements().Select(e => (string)e.Attribute("value")));
            Assert.Equal("网站不存在", Call("OBROVIK_SiteSetDefaultDoc", "nosuch", "a.htm"));
        }

        [Fact]
        public void Set404SetsThePageAndEmptyRestoresTheDefault()
        {
            CreateSite("s1");
            // A page sets Custom error mode. An empty page restores a single 404 entry for 404.htm
            // under %SystemDrive%\inetpub\custerr.
            Assert.Equal("", Call("OBROVIK_SiteSet404", "s1", "/err.htm"));
            XElement errors = Section("s1", "system.webServer/httpErrors");
            Assert.Equal("Custom", (string)errors.Attribute("errorMode"));
            Assert.Equal("/err.htm", (string)errors.Element("error").Attribute("path"));
            Call("OBROVIK_SiteSet404", "s1", "");
            XElement error = Section("s1", "system.webServer/httpErrors").Elements("error").Single();
            Assert.Equal("404.htm", (string)error.Attribute("path"));
            Assert.Equal(@"%SystemDrive%\inetpub\custerr", (string)error.Attribute("prefixLanguageFilePath"));
            Assert.Equal("网站不存在", Call("OBROVIK_SiteSet404", "nosuch", ""));
        }

        [Fact]
        public void Set301And302RedirectAndEmptyTurnsItOff()
        {
            CreateSite("s1");
            // 301 and 302 write the same redirect, with Permanent or Temporary status; an empty
            // target disables it.
            Assert.Equal("", Call("OBROVIK_SiteSet301", "s1", "http://b.com"));
            XElement redirect = Section("s1", "system.webServer/httpRedirect");
            Assert.Equal("true", (string)redirect.Attribute("enabled"));
            Assert.Equal("http://b.com", (string)redirect.Attribute("destination"));
            Assert.Equal("Permanent", (string)redirect.Attribute("httpResponseStatus"));
            Call("OBROVIK_SiteSet302", "s1", "http://c.com");
            Assert.Equal("Temporary", (string)Section("s1", "system.webServer/httpRedirect").Attribute("httpResponseStatus"));
            Call("OBROVIK_SiteSet302", "s1", "");
            Assert.Equal("false", (string)Section("s1", "system.webServer/httpRedirect").Attribute("enabled"));
            Assert.Equal("网站不存在", Call("OBROVIK_SiteSet301", "nosuch", "http://b.com"));
        }

        [Fact]
        public void SetAppDirAndLogDirectoryMoveTheFolders()
        {
            CreateSite("s1");
            // Doubled backslashes collapse to one, and forward slashes in the log path become
            // backslashes. An empty log path restores %SystemDrive%\inetpub\logs\LogFiles.
            Assert.Equal("", Call("OBROVIK_SiteSetAppDir", "s1", @"E:\\sites\\s1"));
            Assert.Equal(@"E:\sites\s1", (string)Site("s1").Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal("", Call("OBROVIK_SiteSetLogDirectory", "s1", "E:/logs//s1"));
            Assert.Equal(@"E:\logs\s1", (string)Site("s1").Element("logFile").Attribute("directory"));
            Call("OBROVIK_SiteSetLogDirectory", "s1", "");
            Assert.Equal(@"%SystemDrive%\inetpub\logs\LogFiles", (string)Site("s1").Element("logFile").Attribute("directory"));
            Assert.Equal("网站不存在", Call("OBROVIK_SiteSetLogDirectory", "nosuch", "E:/logs"));
        }

        [Fact]
        public void SetLimitStoresConnectionsAndBandwidthAndZeroMeansUnlimited()
        {
            CreateSite("s1");
            // Bandwidth is in megabytes: 3 × 1048576 = 3145728. Zero connections and a non-numeric
            // bandwidth both become 4294967295, the largest 32-bit unsigned value.
            Assert.Equal("", Call("OBROVIK_SiteSetLimit", "s1", "50", "3"));
            Assert.Equal("50", (string)Site("s1").Element("limits").Attribute("maxConnections"));
            Assert.Equal("3145728", (string)Site("s1").Element("limits").Attribute("maxBandwidth"));
            Call("OBROVIK_SiteSetLimit", "s1", "0", "many");
            Assert.Equal("4294967295", (string)Site("s1").Element("limits").Attribute("maxConnections"));
            Assert.Equal("4294967295", (string)Site("s1").Element("limits").Attribute("maxBandwidth"));
        }

        [Fact]
        public void SetIpSecurityBuildsADenyOrAllowList()
        {
            CreateSite("s1");
            Assert.Equal("", Call("OBROVIK_SiteSetIpSecurity", "s1", "1.2.3.4|5.6.7.0:255.255.255.0|bad|9.9.9.9:xx", "1"));
            XElement ip = Section("s1", "system.webServer/security/ipSecurity");
            Assert.Equal("true", (string)ip.Attribute("allowUnlisted"));
            Assert.Equal(new[] { "1.2.3.4/", "5.6.7.0/255.255.255.0", "9.9.9.9/" }, ip.Elements().Select(e => (string)e.Attribute("ipAddress") + "/" + (string)e.Attribute("subnetMask")));
            Assert.All(ip.Elements(), e => Assert.Equal("false", (string)e.Attribute("allowed")));
            Call("OBROVIK_SiteSetIpSecurity", "s1", "1.2.3.4", "0");
            ip = Section("s1", "system.webServer/security/ipSecurity");
            Assert.Equal("false", (string)ip.Attribute("allowUnlisted"));
            Assert.Equal("true", (string)ip.Elements().Single().Attribute("allowed"));
            Assert.Equal("网站nosuch不存在", Call("OBROVIK_SiteSetIpSecurity", "nosuch", "", "1"));
        }

        [Fact]
        public void ScriptMappingsAreAddedAndRemoved()
        {
            CreateSite("s1");
            // Extensions are normalised: "*.cer", "CER" and "cer" all refer to the handler named
            // cer-map, and ".php5" becomes php5-map. Adding twice keeps one entry, and "0" removes
            // it.
            Assert.Equal("", Call("OBROVIK_SiteSetAspMapping", "s1", "*.cer", "1"));
            Assert.Equal("", Call("OBROVIK_SiteSetPhpMapping", "s1", ".php5", "C:\\php\\php-cgi.exe", "true"));
            Assert.Equal("", Call("OBROVIK_SiteSetShtmlMapping", "s1", "shtml", "1"));
            XElement handlers = Section("s1", "system.webServer/handlers");
            // The shtml mapping is placed first and has no script processor.
            XElement shtml = handlers.Elements().First();
            Assert.Equal("shtml-map", (string)shtml.Attribute("name"));
            Assert.Null(shtml.Attribute("scriptProcessor"));
            Assert.Equal("C:\\php\\php-cgi.exe", (string)handlers.Elements().Single(e => (string)e.Attribute("name") == "php5-map").Attribute("scriptProcessor"));
            Assert.Equal("*.cer", (string)handlers.Elements().Single(e => (string)e.Attribute("name") == "cer-map").Attribute("path"));
            Call("OBROVIK_SiteSetAspMapping", "s1", "CER", "1");
            Assert.Single(Section("s1", "system.webServer/handlers").Elements(), e => ((string)e.Attribute("path")).ToLower() == "*.cer");
            Call("OBROVIK_SiteSetAspMapping", "s1", "cer", "0");
            Assert.DoesNotContain(Section("s1", "system.webServer/handlers").Elements(), e => (string)e.Attribute("name") == "cer-map");
            Assert.Equal("网站不存在", Call("OBROVIK_SiteSetAspMapping", "nosuch", "cer", "1"));
            // An empty extension is an argument error.
            Assert.Equal("参数错误", Call("OBROVIK_SiteSetShtmlMapping", "s1", "", "1"));
        }
    }
}
