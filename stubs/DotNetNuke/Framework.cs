// Stand-in for the DotNetNuke host (DNN cannot be had here): Framework and its providers.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace DotNetNuke.Framework
{
    public static class Reflection
    {
        public static object CreateObject(string objectProviderType, string objectNamespace, string objectAssemblyName)
        {
            throw new NotImplementedException();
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
    public class ProviderConfiguration
    {
        public string DefaultProvider { get; private set; }
        public Hashtable Providers { get; } = new Hashtable();

        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            throw new NotImplementedException();
        }
    }

    public class Provider
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public NameValueCollection Attributes { get; } = new NameValueCollection();
    }
}
