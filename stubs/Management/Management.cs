// Stand-in for System.Management (WMI), which throws NotImplementedException under Mono:
// the one class Functionality.GetSystemKey asks for, Win32_Processor, with a ProcessorId
// read from this machine (/etc/machine-id, else the machine name).
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementClass
    {
        string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection result = new ManagementObjectCollection();
            if (path == "Win32_Processor")
            {
                ManagementObject processor = new ManagementObject();
                processor["ProcessorId"] = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                result.Add(processor);
            }
            return result;
        }
    }
}
