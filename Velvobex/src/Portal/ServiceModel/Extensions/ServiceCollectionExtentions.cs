/*
 * Registers concrete implementations found in the given assemblies with the dependency-injection
 * container, either against a plain service type or against an open generic interface. Each type
 * can optionally also be registered as itself, and every descriptor uses the one lifetime passed
 * in.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Velvobex.Portal.ServiceModel.Extensions;

public static class ServiceCollectionExtentions
{
    /// <summary>
    /// Interfaces count as abstract, so only concrete classes assignable to T are added. Several
    /// matches produce several T descriptors: resolving IEnumerable&lt;T&gt; returns all of them,
    /// while resolving T alone gives the last one registered.
    /// </summary>
    public static void AddAllTypes<T>(this IServiceCollection services, Assembly[] assemblies,
        bool additionalRegisterTypesByThemself = false,
        ServiceLifetime lifetime = ServiceLifetime.Transient)
    {
        var allTypes = assemblies
            .SelectMany(a => a.DefinedTypes
                .Where(x => !x.IsAbstract && typeof(T).IsAssignableFrom(x)));

        foreach (var type in allTypes)
        {
            services.Add(new ServiceDescriptor(typeof(T), type, lifetime));

            if (additionalRegisterTypesByThemself)
                services.Add(new ServiceDescriptor(type, type, lifetime));
        }
    }

    public static void AddAllGenericTypes(this IServiceCollection services, Type t, Assembly[] assemblies,
        bool additionalRegisterTypesByThemself = false,
        ServiceLifetime lifetime = ServiceLifetime.Transient)
    {
        // As in AddAllTypes, abstract implementers are skipped because the container cannot
        // construct them.
        var allTypes = assemblies
            .SelectMany(a => a.DefinedTypes
                .Where(x => !x.IsAbstract && x.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == t)));

        foreach (var type in allTypes)
        {
            // An open generic class such as Repo<X> is registered against the open interface. A
            // closed class implementing IRepo<A> and IRepo<B> gets one descriptor for each closed
            // interface.
            if (type.IsGenericTypeDefinition)
                services.Add(new ServiceDescriptor(t, type, lifetime));
            else
                foreach (var i in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == t))
                    services.Add(new ServiceDescriptor(i, type, lifetime));

            if (additionalRegisterTypesByThemself)
                services.Add(new ServiceDescriptor(type, type, lifetime));
        }
    }
}
