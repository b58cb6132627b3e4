// A stand-in for the Windows WMI service as System.Management reaches it, for GetHardwareInfo.
// Under Mono every System.Management query throws NotImplementedException; this assembly answers
// the Win32_ classes that GetHardwareInfo asks for from this machine's own files (Win32Classes.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _className;

        /// <summary>
        /// A WQL query, "SELECT * FROM Win32_X" or "SELECT Property FROM Win32_X".
        /// </summary>
        public ManagementObjectSearcher(string queryString)
        {
            var words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _className = words[Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase)) + 1];
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(_className);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(string className)
        {
            _objects = Win32Classes.GetInstances(className).Select(p => new ManagementObject(p)).ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly string _path;
        private IDictionary<string, object> _properties;

        internal ManagementObject(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// An object path such as win32_logicaldisk.deviceid="C:"; Get reads it.
        /// </summary>
        public ManagementObject(string path)
        {
            _path = path;
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(_properties); }
        }

        /// <summary>
        /// Finds the instance the path names by its key; throws "Not found" as WMI does when none has it.
        /// </summary>
        public void Get()
        {
            var className = _path.Substring(0, _path.IndexOf('.'));
            var key = _path.Substring(_path.IndexOf('.') + 1).Split('=');
            _properties = Win32Classes.GetInstances(className)
                                      .FirstOrDefault(p => string.Equals(p[key[0]] as string, key[1].Trim('"'), StringComparison.OrdinalIgnoreCase));
            if (_properties == null)
            {
                throw new InvalidOperationException("Not found");
            }
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string _className;

        public ManagementClass(string path) : base(path)
        {
            _className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(_className);
        }
    }

    public class PropertyDataCollection
    {
        private readonly IDictionary<string, object> _values;

        internal PropertyDataCollection(IDictionary<string, object> values)
        {
            _values = values;
        }

        /// <summary>
        /// A property the class does not have throws "Not found", as in WMI; one this machine lacks is null.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                if (!_values.ContainsKey(propertyName))
                {
                    throw new InvalidOperationException("Not found");
                }
                return new PropertyData(_values[propertyName]);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
