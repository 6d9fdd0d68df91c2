/*
 * IStringLocalizer that hands every lookup to the factory that created it, passing the stored base
 * name and type along with the requested key.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Net.Http;

using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Extensions
{
    public class RemoteResourceManagerStringLocalizer : IStringLocalizer
    {
        /// <summary>
        /// These three values are set once in the constructor and passed unchanged to the factory
        /// on every lookup.
        /// </summary>
        private readonly string baseName;
        private readonly Type baseType;
        private readonly RemoteResourceManagerStringLocalizerFactory factory;

        public RemoteResourceManagerStringLocalizer(string baseName, RemoteResourceManagerStringLocalizerFactory factory, Type baseType)
        {
            this.baseName = baseName;
            this.factory = factory;
            this.baseType = baseType;
        }

        public LocalizedString this[string name] => new LocalizedString(name, this.factory.GetValue(this.baseName, name, this.baseType));

        /// <summary>
        /// Looks up the same factory value as the one-key indexer; the arguments take no part in
        /// the lookup.
        /// </summary>
        public LocalizedString this[string name, params object[] arguments] => new LocalizedString(name, this.factory.GetValue(this.baseName, name, this.baseType));

        /// <summary>
        /// Returns an empty list whatever includeParentCultures is.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            return new List<LocalizedString>();
        }
    }
}
