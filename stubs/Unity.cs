// Stands in for Unity 2's Microsoft.Practices.Unity names; hands on to the served Unity 5 package.
using System;
using System.Reflection;
using Unity.Builder;
using Unity.Extension;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Strategies;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// The Unity container under its Prism 5 name.
    /// </summary>
    public interface IUnityContainer : global::Unity.IUnityContainer
    {
    }

    /// <summary>
    /// A Unity container that can resolve itself and fills [Dependency] properties.
    /// </summary>
    public class UnityContainer : global::Unity.UnityContainer, IUnityContainer
    {
        public UnityContainer()
        {
            AddExtension(new DependencyPropertyExtension());
            global::Unity.UnityContainerExtensions.RegisterInstance<IUnityContainer>(this, this, new ExternallyControlledLifetimeManager());
        }
    }

    /// <summary>
    /// One instance per container.
    /// </summary>
    public class ContainerControlledLifetimeManager : global::Unity.Lifetime.ContainerControlledLifetimeManager
    {
    }

    /// <summary>
    /// Picks the constructor to call.
    /// </summary>
    public class InjectionConstructor : global::Unity.Injection.InjectionConstructor
    {
        public InjectionConstructor(params object[] parameterValues) : base(parameterValues)
        {
        }
    }

    /// <summary>
    /// Marks a property the container fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyAttribute : Attribute
    {
    }

    /// <summary>
    /// The registration and resolve forms the code calls.
    /// </summary>
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType<TFrom, TTo>(null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, ITypeLifetimeManager lifetimeManager,
            params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);
            return container;
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType<T, T>(null, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, ITypeLifetimeManager lifetimeManager,
            params InjectionMember[] injectionMembers)
        {
            return container.RegisterType<T, T>(lifetimeManager, injectionMembers);
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return (T)container.Resolve(typeof(T), null);
        }
    }

    /// <summary>
    /// Fills the properties marked [Dependency] of each object the container builds.
    /// </summary>
    internal class DependencyPropertyExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Context.Strategies.Add(new DependencyPropertyStrategy(), UnityBuildStage.Initialization);
        }

        /// <summary>
        /// Sets the [Dependency] properties of a built object.
        /// </summary>
        private class DependencyPropertyStrategy : BuilderStrategy
        {
            public override void PostBuildUp(ref BuilderContext context)
            {
                if (context.Existing == null)
                {
                    return;
                }
                foreach (var property in context.Existing.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanWrite && property.IsDefined(typeof(DependencyAttribute), true))
                    {
                        property.SetValue(context.Existing, context.Resolve(property.PropertyType, null));
                    }
                }
            }
        }
    }
}
