// Stand-in for System.Management (WMI), which works on Windows only; the NuGet package throws
// PlatformNotSupportedException elsewhere. It holds only what src/QuotaDiskCore.cs calls, and
// answers "SELECT * FROM Win32_Volume" from the file "Win32_Volume" in the current directory:
// one volume a line, its Name and its QuotasEnabled (True or False), e.g. "C:\ True".
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                {
                    throw new ManagementException("Not found: " + propertyName);
                }
                return value;
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private const string VolumeQuery = "SELECT * FROM Win32_Volume";
        private readonly string query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// The volumes listed in "Win32_Volume" (none when the file is absent).
        /// </summary>
        public List<ManagementObject> Get()
        {
            if (!string.Equals(query.Trim(), VolumeQuery, StringComparison.OrdinalIgnoreCase))
            {
                throw new ManagementException("Invalid query: " + query);
            }
            List<ManagementObject> volumes = new List<ManagementObject>();
            if (!File.Exists("Win32_Volume"))
            {
                return volumes;
            }
            foreach (string line in File.ReadAllLines("Win32_Volume"))
            {
                int split = line.TrimEnd().LastIndexOf(' ');
                if (split <= 0)
                {
                    continue;
                }
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["Name"] = line.Substring(0, split);
                properties["QuotasEnabled"] = bool.Parse(line.Substring(split + 1));
                volumes.Add(new ManagementObject(properties));
            }
            return volumes;
        }

        public void Dispose()
        {
        }
    }
}
