using System;
using System.ComponentModel;
using System.Resources;

namespace FennoLin.VMux.Core.Converter
{
    /// <summary>
    /// A description read from the resources of resourceType under the given key.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly ResourceManager _resourceManager;
        private readonly string _resourceKey;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description => _resourceManager.GetString(_resourceKey);
    }
}
