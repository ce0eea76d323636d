// Stand-in for IIS's configuration API, Microsoft.Web.Administration, which needs an IIS
// installation on Windows. It holds only the members that src/ calls, and keeps the configuration
// the way IIS does, in an applicationHost.config XML file: here, the file of that name in the
// current directory. IIS keeps a site's running state in its service; this stand-in has none, so
// it keeps that state in the file too, as the site's "state" attribute. As IIS starts a committed
// site on its own, a site without that attribute reads as started unless its serverAutoStart is
// "false".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting,
        Started,
        Stopping,
        Stopped,
        Unknown
    }

    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }

    public sealed class ServerManager : IDisposable
    {
        private const string ConfigFile = "applicationHost.config";
        private readonly XDocument document;

        private ServerManager(XDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// Loads applicationHost.config from the current directory, or starts an empty
        /// configuration when there is none; the server name is not used.
        /// </summary>
        public static ServerManager OpenRemote(string serverName)
        {
            if (File.Exists(ConfigFile))
            {
                return new ServerManager(XDocument.Load(ConfigFile));
            }
            // A missing file gives an empty configuration with no sites or pools, unlike IIS,
            // which reads the server's existing applicationHost.config.
            return new ServerManager(new XDocument(new XElement("configuration")));
        }

        private XElement ApplicationHost
        {
            get { return ConfigurationElement.Child(document.Root, "system.applicationHost"); }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(ConfigurationElement.Child(ApplicationHost, "sites")); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(ConfigurationElement.Child(ApplicationHost, "applicationPools")); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.Root);
        }

        public void CommitChanges()
        {
            document.Save(ConfigFile);
        }

        public void Dispose()
        {
        }
    }

    public sealed class Configuration
    {
        private readonly XElement root;

        internal Configuration(XElement root)
        {
            this.root = root;
        }

        /// <summary>
        /// The element at the slash-separated path under the root, made when absent.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            // Any path is created on demand in this stub, unlike IIS, which throws for a section
            // name its schema does not declare.
            return new ConfigurationSection(Walk(root, sectionPath));
        }

        /// <summary>
        /// The element at the path under &lt;location path="locationPath"&gt;, both made when absent.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XElement location = root.Elements("location").FirstOrDefault(e => string.Equals((string)e.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase));
            if (location == null)
            {
                location = new XElement("location", new XAttribute("path", locationPath));
                root.Add(location);
            }
            return new ConfigurationSection(Walk(location, sectionPath));
        }

        private static XElement Walk(XElement parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                parent = ConfigurationElement.Child(parent, name);
            }
            return parent;
        }
    }

    public class ConfigurationElement
    {
        internal readonly XElement Element;

        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        /// <summary>
        /// The attribute's text as the file holds it; an absent attribute reads as "".
        /// </summary>
        public object GetAttributeValue(string attributeName)
        {
            // An attribute that is set comes back as its raw text, so booleans and numbers read as
            // strings. IIS instead gives the schema's typed value, or the schema default when the
            // attribute is unset.
            return (string)Element.Attribute(attributeName) ?? "";
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            Element.SetAttributeValue(attributeName, Format(value));
        }

        public ConfigurationAttributeCollection Attributes
        {
            get { return new ConfigurationAttributeCollection(Element); }
        }

        /// <summary>
        /// The element's own child elements as its default collection.
        /// </summary>
        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Child(Element, collectionName));
        }

        internal static string Format(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element) : base(element)
        {
        }
    }

    public sealed class ConfigurationAttribute
    {
        private readonly XAttribute attribute;

        internal ConfigurationAttribute(XAttribute attribute)
        {
            this.attribute = attribute;
        }

        public object Value
        {
            set { attribute.Value = ConfigurationElement.Format(value); }
        }
    }

    public sealed class ConfigurationAttributeCollection
    {
        private readonly XElement element;

        internal ConfigurationAttributeCollection(XElement element)
        {
            this.element = element;
        }

        public int Count
        {
            get { return element.Attributes().Count(); }
        }

        public ConfigurationAttribute this[int index]
        {
            get { return new ConfigurationAttribute(element.Attributes().ElementAt(index)); }
        }
    }

    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XElement element) : base(element)
        {
        }

        public int Count
        {
            get { return Element.Elements().Count(); }
        }

        public ConfigurationElement this[int index]
        {
            get { return new ConfigurationElement(Element.Elements().ElementAt(index)); }
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(new XElement(elementTagName));
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            Element.Add(element.Element);
            return element;
        }

        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            if (index < Count)
            {
                Element.Elements().ElementAt(index).AddBeforeSelf(element.Element);
            }
            else
            {
                Element.Add(element.Element);
            }
            return element;
        }

        public void RemoveAt(int index)
        {
            Element.Elements().ElementAt(index).Remove();
        }

        /// <summary>
        /// Removes every entry; the collection's own attributes stay.
        /// </summary>
        public void Clear()
        {
            Element.RemoveNodes();
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return Element.Elements().Select(e => new ConfigurationElement(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class SiteCollection
    {
        private readonly XElement sites;

        internal SiteCollection(XElement sites)
        {
            this.sites = sites;
        }

        public int Count
        {
            get { return sites.Elements("site").Count(); }
        }

        public Site this[int index]
        {
            get { return new Site(sites.Elements("site").ElementAt(index)); }
        }

        /// <summary>
        /// The site of that name, ignoring case, or null.
        /// </summary>
        public Site this[string name]
        {
            get
            {
                XElement site = sites.Elements("site").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                return site == null ? null : new Site(site);
            }
        }

        /// <summary>
        /// Adds the site with its root application "/", the root virtual directory and one
        /// binding. It gives no id: the callers set one. A name already in use throws, as IIS's
        /// unique key does.
        /// </summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            if (this[name] != null)
            {
                throw new InvalidOperationException("Cannot add duplicate collection entry of type 'site' with unique key attribute 'name' set to '" + name + "'");
            }
            XElement site = new XElement("site", new XAttribute("name", name),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath))),
                new XElement("bindings",
                    new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation))));
            sites.Add(site);
            return new Site(site);
        }

        public void Remove(Site element)
        {
            element.Element.Remove();
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element)
        {
        }

        public string Name
        {
            get { return (string)GetAttributeValue("name"); }
            set { SetAttributeValue("name", value); }
        }

        /// <summary>
        /// The "id" attribute; 0 while none is set.
        /// </summary>
        public long Id
        {
            get
            {
                long lId;
                return long.TryParse((string)GetAttributeValue("id"), out lId) ? lId : 0;
            }
            set { SetAttributeValue("id", value); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(Child(Element, "bindings")); }
        }

        public SiteLimits Limits
        {
            get { return new SiteLimits(Child(Element, "limits")); }
        }

        public SiteLogFile LogFile
        {
            get { return new SiteLogFile(Child(Element, "logFile")); }
        }

        /// <summary>
        /// Read from the file's "state" attribute; a site never started or stopped reads as started
        /// unless its serverAutoStart is "false", as IIS starts such a site on its own.
        /// </summary>
        public ObjectState State
        {
            get
            {
                ObjectState state;
                if (Enum.TryParse((string)GetAttributeValue("state"), out state))
                {
                    return state;
                }
                return (string)GetAttributeValue("serverAutoStart") == "false" ? ObjectState.Stopped : ObjectState.Started;
            }
        }

        public ObjectState Start()
        {
            SetAttributeValue("state", ObjectState.Started);
            return ObjectState.Started;
        }

        public ObjectState Stop()
        {
            SetAttributeValue("state", ObjectState.Stopped);
            return ObjectState.Stopped;
        }
    }

    public sealed class SiteLimits : ConfigurationElement
    {
        internal SiteLimits(XElement element) : base(element)
        {
        }

        public long MaxConnections
        {
            set { SetAttributeValue("maxConnections", value); }
        }

        public long MaxBandwidth
        {
            set { SetAttributeValue("maxBandwidth", value); }
        }
    }

    public sealed class SiteLogFile : ConfigurationElement
    {
        internal SiteLogFile(XElement element) : base(element)
        {
        }

        public string Directory
        {
            set { SetAttributeValue("directory", value); }
        }
    }

    public sealed class ApplicationCollection
    {
        private readonly XElement site;

        internal ApplicationCollection(XElement site)
        {
            this.site = site;
        }

        public int Count
        {
            get { return site.Elements("application").Count(); }
        }

        public Application this[int index]
        {
            get { return new Application(site.Elements("application").ElementAt(index)); }
        }

        public Application this[string path]
        {
            get
            {
                XElement application = site.Elements("application").FirstOrDefault(e => (string)e.Attribute("path") == path);
                return application == null ? null : new Application(application);
            }
        }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(XElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            get { return (string)GetAttributeValue("applicationPool"); }
            set { SetAttributeValue("applicationPool", value); }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(Element); }
        }
    }

    public sealed class VirtualDirectoryCollection
    {
        private readonly XElement application;

        internal VirtualDirectoryCollection(XElement application)
        {
            this.application = application;
        }

        public VirtualDirectory this[int index]
        {
            get { return new VirtualDirectory(application.Elements("virtualDirectory").ElementAt(index)); }
        }

        /// <summary>
        /// The virtual directory at that path, ignoring case, or null.
        /// </summary>
        public VirtualDirectory this[string path]
        {
            get
            {
                XElement directory = application.Elements("virtualDirectory").FirstOrDefault(e => string.Equals((string)e.Attribute("path"), path, StringComparison.OrdinalIgnoreCase));
                return directory == null ? null : new VirtualDirectory(directory);
            }
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            XElement directory = new XElement("virtualDirectory", new XAttribute("path", path), new XAttribute("physicalPath", physicalPath));
            application.Add(directory);
            return new VirtualDirectory(directory);
        }

        public void Remove(VirtualDirectory element)
        {
            element.Element.Remove();
        }
    }

    public sealed class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement element) : base(element)
        {
        }

        public string PhysicalPath
        {
            get { return (string)GetAttributeValue("physicalPath"); }
            set { SetAttributeValue("physicalPath", value); }
        }
    }

    public sealed class BindingCollection : IEnumerable<Binding>
    {
        private readonly XElement bindings;

        internal BindingCollection(XElement bindings)
        {
            this.bindings = bindings;
        }

        public int Count
        {
            get { return bindings.Elements("binding").Count(); }
        }

        public Binding this[int index]
        {
            get { return new Binding(bindings.Elements("binding").ElementAt(index)); }
        }

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            XElement binding = new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation));
            bindings.Add(binding);
            return new Binding(binding);
        }

        /// <summary>
        /// Adds an https binding that uses the certificate with that hash in that store.
        /// </summary>
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            Binding binding = Add(bindingInformation, "https");
            binding.SetAttributeValue("certificateHash", Convert.ToHexString(certificateHash));
            binding.SetAttributeValue("certificateStoreName", certificateStoreName);
            return binding;
        }

        public void Remove(Binding element)
        {
            element.Element.Remove();
        }

        public void Clear()
        {
            bindings.RemoveNodes();
        }

        public IEnumerator<Binding> GetEnumerator()
        {
            return bindings.Elements("binding").Select(e => new Binding(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XElement element) : base(element)
        {
        }

        public string Protocol
        {
            get { return (string)GetAttributeValue("protocol"); }
        }

        public string BindingInformation
        {
            get { return (string)GetAttributeValue("bindingInformation"); }
            set { SetAttributeValue("bindingInformation", value); }
        }

        /// <summary>
        /// The address and port of "ip:port:host"; "*" is any address.
        /// </summary>
        public IPEndPoint EndPoint
        {
            get
            {
                string strInfo = BindingInformation;
                int iHost = strInfo.LastIndexOf(':');
                int iPort = strInfo.LastIndexOf(':', iHost - 1);
                string strIp = strInfo.Substring(0, iPort).Trim('[', ']');
                IPAddress ip = strIp == "*" ? IPAddress.Any : IPAddress.Parse(strIp);
                return new IPEndPoint(ip, int.Parse(strInfo.Substring(iPort + 1, iHost - iPort - 1)));
            }
        }
    }

    public sealed class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly XElement pools;

        internal ApplicationPoolCollection(XElement pools)
        {
            this.pools = pools;
        }

        /// <summary>
        /// The pool of that name, ignoring case, or null.
        /// </summary>
        public ApplicationPool this[string name]
        {
            get
            {
                XElement pool = pools.Elements("add").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                return pool == null ? null : new ApplicationPool(pool);
            }
        }

        public ApplicationPool Add(string name)
        {
            // This stub adds a second pool with a name already in use, unlike SiteCollection.Add
            // above and unlike IIS, which rejects a duplicate name.
            XElement pool = new XElement("add", new XAttribute("name", name));
            pools.Add(pool);
            return new ApplicationPool(pool);
        }

        public void Remove(ApplicationPool element)
        {
            element.Element.Remove();
        }

        public IEnumerator<ApplicationPool> GetEnumerator()
        {
            return pools.Elements("add").Select(e => new ApplicationPool(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        public string Name
        {
            get { return (string)GetAttributeValue("name"); }
        }

        public string ManagedRuntimeVersion
        {
            set { SetAttributeValue("managedRuntimeVersion", value); }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            set { SetAttributeValue("managedPipelineMode", value); }
        }

        public bool Enable32BitAppOnWin64
        {
            set { SetAttributeValue("enable32BitAppOnWin64", value); }
        }

        public bool AutoStart
        {
            set { SetAttributeValue("autoStart", value); }
        }
    }
}
