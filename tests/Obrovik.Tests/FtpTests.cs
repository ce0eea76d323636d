/*
 * Exercises the FTP methods against a config that already holds one FTP site, FTP_OBROVIK, with id
 * 2, its root at D:\ftproot and a single ftp binding on port 21. A user's folder is checked as the
 * virtual directory "/" plus the user under that site. Access rules are read from the location
 * FTP_OBROVIK/user.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Obrovik.Tests
{
    public class FtpTests : ComCallerTest
    {
        /// <summary>
        /// Runs after the base constructor has switched into the temporary folder, so the config is
        /// written there.
        /// </summary>
        public FtpTests()
        {
            WriteConfig("<system.applicationHost><sites><site name='FTP_OBROVIK' id='2'><application path='/'><virtualDirectory path='/' physicalPath='D:\\ftproot' /></application>"
                + "<bindings><binding protocol='ftp' bindingInformation='*:21:' /></bindings></site></sites></system.applicationHost>");
        }

        private static XElement Folder(string strUser)
        {
            return Site("FTP_OBROVIK").Descendants("virtualDirectory").SingleOrDefault(e => (string)e.Attribute("path") == "/" + strUser);
        }

        [Fact]
        public void FoldersAreCreatedEditedFoundAndDeleted()
        {
            // Seeds an existing account, so the test shows that creating the folder overwrites
            // that password and leaves a single line.
            System.IO.File.WriteAllText("accounts", "ftp1:old\n");
            Assert.Equal("", Call("OBROVIK_FtpCreateVdir", "ftp1", "pw", @"D:\web\s1", "1.2.3.4", "0", "FTP_OBROVIK"));
            Assert.Equal(@"D:\web\s1", (string)Folder("ftp1").Attribute("physicalPath"));
            Assert.Equal("ftp1:pw\n", System.IO.File.ReadAllText("accounts"));
            XElement allow = Section("FTP_OBROVIK/ftp1", "system.ftpServer/security/authorization").Elements().Single();
            Assert.Equal("ftp1", (string)allow.Attribute("users"));
            Assert.Equal("Read, Write", (string)allow.Attribute("permissions"));
            XElement ip = Section("FTP_OBROVIK/ftp1", "system.ftpServer/security/ipSecurity");
            Assert.Equal("false", (string)ip.Attribute("allowUnlisted"));
            Assert.Equal("1.2.3.4", (string)ip.Elements().Single().Attribute("ipAddress"));
            Assert.Equal("1", Call("OBROVIK_FtpExistsVdir", "ftp1", "FTP_OBROVIK"));

            // Editing replaces rather than appends: the authorization rule stays single, and the
            // two pipe-separated addresses give exactly two ipSecurity entries.
            Assert.Equal("", Call("OBROVIK_FtpEditVdir", "ftp1", "pw", @"D:\web\s2", "5.6.7.8|9.9.9.9", "1", "FTP_OBROVIK"));
            Assert.Equal(@"D:\web\s2", (string)Folder("ftp1").Attribute("physicalPath"));
            Assert.Single(Section("FTP_OBROVIK/ftp1", "system.ftpServer/security/authorization").Elements());
            Assert.Equal(2, Section("FTP_OBROVIK/ftp1", "system.ftpServer/security/ipSecurity").Elements().Count());

            Assert.Equal("", Call("OBROVIK_FtpDeleteVdir", "ftp1", "FTP_OBROVIK"));
            Assert.Null(Folder("ftp1"));
            Assert.Equal("0", Call("OBROVIK_FtpExistsVdir", "ftp1", "FTP_OBROVIK"));
        }

        [Fact]
        public void AnEmptySiteNameMeansTheDefaultFtpSite()
        {
            // With an empty site name, both create and exists act on FTP_OBROVIK, the only FTP
            // site in the config.
            Assert.Equal("", Call("OBROVIK_FtpCreateVdir", "ftp2", "pw", @"D:\web\s2", "", "1", ""));
            Assert.NotNull(Folder("ftp2"));
            Assert.Equal("1", Call("OBROVIK_FtpExistsVdir", "ftp2", ""));
        }

        [Fact]
        public void FtpChecksTheUserAndTheSite()
        {
            Assert.Equal("参数错误", Call("OBROVIK_FtpCreateVdir", "", "pw", @"D:\web\s1", "", "1", ""));
            Assert.Equal("参数错误", Call("OBROVIK_FtpDeleteVdir", "", ""));
            // The exists check answers "0" for an empty user instead of the argument error that
            // create and delete return.
            Assert.Equal("0", Call("OBROVIK_FtpExistsVdir", "", ""));
            Assert.Equal("FTP站点nosuch不存在", Call("OBROVIK_FtpCreateVdir", "ftp1", "pw", @"D:\web\s1", "", "1", "nosuch"));
            Assert.Equal("FTP站点nosuch不存在", Call("OBROVIK_FtpGetPort", "nosuch"));
        }

        [Fact]
        public void ThePortIsReadAndChanged()
        {
            // The port is the middle field of the binding "*:21:"; setting 2121 rewrites that
            // field only.
            Assert.Equal("21", Call("OBROVIK_FtpGetPort", ""));
            Assert.Equal("", Call("OBROVIK_FtpSetPort", "FTP_OBROVIK", "2121"));
            Assert.Equal(new[] { "*:2121:" }, Bindings("FTP_OBROVIK"));
            Assert.Equal("2121", Call("OBROVIK_FtpGetPort", "FTP_OBROVIK"));
            // A non-numeric port yields an error text with this prefix instead of throwing.
            Assert.StartsWith("设置FTP端口异常：", (string)Call("OBROVIK_FtpSetPort", "FTP_OBROVIK", "abc"));
        }
    }
}
