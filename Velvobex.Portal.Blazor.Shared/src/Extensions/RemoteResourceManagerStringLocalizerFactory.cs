/*
 * Supplies IStringLocalizer instances backed by a translation dictionary loaded from a query
 * result at construction, not by resource files. Create resolves a base name from a type's full
 * name or from a base name and assembly location, and caches one localizer per resulting key.
 * GetValue turns a base name, a type and an entry name into a translation key and returns the
 * stored text. When the key is unknown, it posts a create command over the JSON client and records
 * the fallback locally. Key prefixes from StringLocalizerKeyAttribute are cached in a static map
 * shared by all factory instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Translation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Extensions
{
    public class RemoteResourceManagerStringLocalizerFactory : IStringLocalizerFactory
    {
        /// <summary>
        /// Filled only when a type's attribute has a non-blank Key, so types without one go through
        /// reflection again on every lookup.
        /// </summary>
        private static Dictionary<Type, string> TranslationKeyOverrides = new Dictionary<Type, string>();
        private readonly JsonHttpClient _client;
        private readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// The constructor replaces this initializer; entries are keyed by TranslationModel.Key and
        /// grow as GetValue adds untranslated keys.
        /// </summary>
        private readonly Dictionary<string, TranslationModel> _translations = new Dictionary<string, TranslationModel>();
        public Dictionary<string, TranslationModel> Translations => _translations;

        /// <summary>
        /// Keyed by the type's full name for Create(Type) and by a "B=...,L=..." string for
        /// Create(string, string).
        /// </summary>
        private readonly ConcurrentDictionary<string, RemoteResourceManagerStringLocalizer> _localizerCache =
            new ConcurrentDictionary<string, RemoteResourceManagerStringLocalizer>();

        public RemoteResourceManagerStringLocalizerFactory(ILoggerFactory loggerFactory,
            JsonHttpClient client,
            QueryList<TranslationModel> translations
        )
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            _client = client;
            _loggerFactory = loggerFactory;
            // ToDictionary throws ArgumentException if two results share a Key, so the query must
            // return unique keys.
            _translations = translations.Results.ToDictionary(t => t.Key);
        }

        internal string GetValue(string baseName, string name, Type baseType)
        {
            var isTranslated = false;

            // Example: "Title|Welcome" gives name "Title" and fallback text "Welcome"; without a
            // '|' the name itself is the fallback text.
            var value = name;
            if (name.Contains("|"))
            {
                value = name.Substring(name.IndexOf('|') + 1);
                name = name.Substring(0, name.IndexOf('|'));
            }

            var key = GetTranslationKey(baseType, baseName, name);

            if (_translations.ContainsKey(key))
            {
                value = _translations[key].Value;
                isTranslated = true;
            }

            if (!isTranslated)
            {
                // The post is not awaited, and the local Add below records the key, so later calls
                // for it find a value and do not post again.
                _ = _client.PostAsync(new CreateTranslationCommand { Key = key, Value = value });
                _translations.Add(key, new TranslationModel() { Id = Guid.Empty, Key = key, Value = value });
            }

            // A stored translation with a null Value yields an empty string.
            return value ?? "";
        }


        public string GetTranslationKey(Type baseType, string baseName, string name)
        {
            // A name containing '_' is taken as a complete key and bypasses every prefix.
            if (name.Contains("_"))
            {
                return name;
            }

            if (TranslationKeyOverrides.ContainsKey(baseType))
            {
                return TranslationKeyOverrides[baseType] + "_" + name;
            }

            // Example: a type marked with Key "Home" and name "Title" gives "Home_Title"; without
            // the attribute, baseName "Velvobex.App.Pages.Home" gives
            // "Velvobex.App.Pages.Home_Title".
            var attribute = baseType.GetCustomAttribute<StringLocalizerKeyAttribute>();
            if (attribute != null && !string.IsNullOrWhiteSpace(attribute.Key))
            {
                TranslationKeyOverrides.Add(baseType, attribute.Key);
                return attribute.Key + "_" + name;
            }

            return baseName + "_" + name;
        }

        public IStringLocalizer Create(Type resourceSource)
        {
            if (resourceSource == null)
            {
                throw new ArgumentNullException(nameof(resourceSource));
            }

            var typeInfo = resourceSource.GetTypeInfo();
            var baseName = GetResourcePrefix(typeInfo);
            var assembly = typeInfo.Assembly;

            // GetOrAdd may run the delegate more than once under contention, but only one
            // localizer is stored per key.
            return _localizerCache.GetOrAdd(baseName,
                _ => CreateRemoteResourceManagerStringLocalizer(assembly, baseName, resourceSource));
        }

        public IStringLocalizer Create(string baseName, string location)
        {
            if (baseName == null)
            {
                throw new ArgumentNullException(nameof(baseName));
            }

            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            return _localizerCache.GetOrAdd($"B={baseName},L={location}", _ =>
            {
                var assembly = Assembly.Load(new AssemblyName(location));
                // This rewrites the captured baseName inside the delegate, while the cache key
                // keeps the base name and location as passed in.
                baseName = GetResourcePrefix(baseName, location);
                return CreateRemoteResourceManagerStringLocalizer(assembly, baseName, null);
            });
        }

        protected virtual string GetResourcePrefix(TypeInfo typeInfo, string baseNamespace)
        {
            if (typeInfo == null)
            {
                throw new ArgumentNullException(nameof(typeInfo));
            }

            if (string.IsNullOrEmpty(baseNamespace))
            {
                throw new ArgumentNullException(nameof(baseNamespace));
            }

            // Only the type's full name is used; baseNamespace is checked but does not affect the
            // result.
            return typeInfo.FullName;
        }

        protected virtual string GetResourcePrefix(TypeInfo typeInfo)
        {
            if (typeInfo == null)
            {
                throw new ArgumentNullException(nameof(typeInfo));
            }

            return GetResourcePrefix(typeInfo, GetRootNamespace(typeInfo.Assembly));
        }

        protected virtual string GetResourcePrefix(string baseResourceName, string baseNamespace)
        {
            if (string.IsNullOrEmpty(baseResourceName))
            {
                throw new ArgumentNullException(nameof(baseResourceName));
            }

            if (string.IsNullOrEmpty(baseNamespace))
            {
                throw new ArgumentNullException(nameof(baseNamespace));
            }

            // Location is loaded as an assembly name, so Assembly.Load throws if it does not name
            // a loadable assembly.
            var assembly = Assembly.Load(new AssemblyName(baseNamespace));
            // "Velvobex.App.Pages.Home" with location "Velvobex.App" becomes root namespace +
            // "Pages.Home"; a name outside that prefix is appended whole.
            baseResourceName = GetRootNamespace(assembly) + TrimPrefix(baseResourceName, baseNamespace + ".");
            return baseResourceName;
        }

        /// <summary>
        /// The assembly argument is not passed on; the localizer receives this factory and the
        /// type, which is null when built from the string overload.
        /// </summary>
        protected virtual RemoteResourceManagerStringLocalizer CreateRemoteResourceManagerStringLocalizer(
            Assembly assembly,
            string baseName, Type baseType)
            => new RemoteResourceManagerStringLocalizer(baseName, this, baseType);

        /// <summary>
        /// Joins location, resourceLocation and baseName, with the "location." prefix removed from
        /// baseName when present.
        /// </summary>
        protected virtual string GetResourcePrefix(string location, string baseName, string resourceLocation)
            => location + "." + resourceLocation + TrimPrefix(baseName, location + ".");

        protected virtual ResourceLocationAttribute? GetResourceLocationAttribute(Assembly assembly)
            => assembly.GetCustomAttribute<ResourceLocationAttribute>();

        protected virtual RootNamespaceAttribute? GetRootNamespaceAttribute(Assembly assembly)
            => assembly.GetCustomAttribute<RootNamespaceAttribute>();

        /// <summary>
        /// Prefers the RootNamespaceAttribute value and otherwise uses the assembly's simple name
        /// taken from its full display name.
        /// </summary>
        private string GetRootNamespace(Assembly assembly)
            => GetRootNamespaceAttribute(assembly)?.RootNamespace
                ?? new AssemblyName(assembly.FullName).Name;

        private static string TrimPrefix(string name, string prefix)
        {
            // The comparison is ordinal, so culture settings never change which names match.
            if (name.StartsWith(prefix, StringComparison.Ordinal))
            {
                return name.Substring(prefix.Length);
            }

            return name;
        }
    }
}
