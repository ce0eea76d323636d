/*
 * Gives every test class its own working folder and a way to call the COM-facing methods by name,
 * then read back the applicationHost.config those calls write. The static constructor puts
 * stubs/bin ahead of the rest of PATH once per process. Each instance moves the current directory
 * into a new temporary folder, and Dispose moves back and deletes it. The XML helpers reload the
 * config on every access, so a read sees the file as the last call left it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obrovik.Tests
{
    /// <summary>
    /// Each test runs alone in a fresh temporary folder, where the stand-ins keep their state,
    /// with stubs/bin on PATH, and calls WebManager late-bound as the COM caller does
    /// (example/Program.cs).
    /// </summary>
    public abstract class ComCallerTest : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the switch. Tests run one at a time because the working directory and PATH are
        /// shared by the whole process.
        /// </summary>
        private readonly string strOldDir = Directory.GetCurrentDirectory();
        private readonly string strDir = Directory.CreateTempSubdirectory("obrovik").FullName;

        static ComCallerTest()
        {
            string strRepo = AppContext.BaseDirectory;
            // Walks up from the build output until it reaches a folder that contains stubs/bin.
            while (!Directory.Exists(Path.Combine(strRepo, "stubs", "bin")))
            {
                strRepo = Path.GetDirectoryName(strRepo);
            }
            // Prepending means executables in stubs/bin are found before any with the same name
            // elsewhere on PATH.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(strRepo, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        protected ComCallerTest()
        {
            Directory.SetCurrentDirectory(strDir);
        }

        public void Dispose()
        {
            // Restores the old directory first, so the temporary folder is no longer the working
            // directory when it is deleted with everything in it.
            Directory.SetCurrentDirectory(strOldDir);
            Directory.Delete(strDir, true);
        }

        protected static object Call(string strMethod, params string[] args)
        {
            return Example.Program.Call(strMethod, args);
        }

        protected static XElement Config
        {
            get { return XDocument.Load("applicationHost.config").Root; }
        }

        protected static XElement Site(string strName)
        {
            // Returns null when no site has that name; more than one match throws.
            return Config.Descendants("site").SingleOrDefault(e => (string)e.Attribute("name") == strName);
        }

        protected static XElement Pool(string strName)
        {
            return Config.Descendants("applicationPools").Elements("add").SingleOrDefault(e => (string)e.Attribute("name") == strName);
        }

        /// <summary>
        /// The element at the slash-separated path under &lt;location path="strLocation"&gt;.
        /// </summary>
        protected static XElement Section(string strLocation, string strPath)
        {
            // Single throws unless exactly one location has that path. Each later step takes the
            // first child with that name: "system.webServer/handlers" goes from the location to
            // system.webServer, then to handlers.
            XElement e = Config.Elements("location").Single(l => (string)l.Attribute("path") == strLocation);
            foreach (string strName in strPath.Split('/'))
            {
                e = e.Element(strName);
            }
            return e;
        }

        protected static string[] Bindings(string strSite)
        {
            return Site(strSite).Descendants("binding").Select(b => (string)b.Attribute("bindingInformation")).ToArray();
        }

        protected static string CreateSite(string strName, string strPool = "pool1", string strDomains = "a.com")
        {
            // Fills the full argument list with fixed values, so tests vary only the name, pool
            // and domains; the physical path becomes D:\web\ plus the name.
            return (string)Call("OBROVIK_SiteCreate", strName, "u1", "p1", @"D:\web\" + strName, @"D:\web", "asp", "", "v4.0", strPool, "0", "0", strDomains, "index.html", "", "", "0", "0", "", "", "1");
        }

        /// <summary>
        /// What an IIS installation brings: config written into the test's applicationHost.config.
        /// </summary>
        protected static void WriteConfig(string strXml)
        {
            File.WriteAllText("applicationHost.config", "<configuration>" + strXml + "</configuration>");
        }
    }
}
