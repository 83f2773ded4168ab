// Stand-in for the DotNetNuke host (DNN cannot be had here): Framework and its providers.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using DotNetNuke.Data;

namespace DotNetNuke.Framework
{
    public static class Reflection
    {
        /// <summary>
        /// Builds the default provider of a provider section: type "namespace.name" in assembly
        /// "assembly.name", where name is the section's defaultProvider.
        /// </summary>
        public static object CreateObject(string objectProviderType, string objectNamespace, string objectAssemblyName)
        {
            string name = Providers.ProviderConfiguration.GetProviderConfiguration(objectProviderType).DefaultProvider;
            Type type = Type.GetType(objectNamespace + "." + name + ", " + objectAssemblyName + "." + name, true);
            return Activator.CreateInstance(type);
        }
    }

    public abstract class ServiceLocator<TContract, TSelf> where TSelf : TContract, new()
    {
        public static TContract Instance
        {
            get { return new TSelf(); }
        }
    }
}

namespace DotNetNuke.Framework.Providers
{
    /// <summary>A provider section of web.config's dotnetnuke group: data, members, roles, profiles.</summary>
    public class ProviderConfiguration
    {
        public string DefaultProvider { get; private set; }
        public Hashtable Providers { get; } = new Hashtable();

        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            XmlNode section = WebConfig.Document.SelectSingleNode("/configuration/dotnetnuke/" + strProvider);
            var configuration = new ProviderConfiguration { DefaultProvider = section.Attributes["defaultProvider"].Value };
            foreach (XmlNode add in section.SelectNodes("providers/add"))
            {
                var provider = new Provider { Name = add.Attributes["name"].Value, Type = add.Attributes["type"].Value };
                foreach (XmlAttribute attribute in add.Attributes)
                    provider.Attributes.Add(attribute.Name, attribute.Value);
                configuration.Providers[provider.Name] = provider;
            }
            return configuration;
        }
    }

    public class Provider
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public NameValueCollection Attributes { get; } = new NameValueCollection();
    }
}
