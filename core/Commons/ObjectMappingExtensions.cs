using System.Linq;
using Abp.Dependency;
using Abp.ObjectMapping;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Commons
{
    public static class ObjectMappingExtensions
    {
        /// <summary>
        /// Maps the source onto an existing destination with the application's object mapper.
        /// </summary>
        public static TDestination Map<TSource, TDestination>(this TSource source, TDestination destination)
        {
            return IocManager.Instance.Resolve<IObjectMapper>().Map(source, destination);
        }

        /// <summary>
        /// Copies the source's readable properties onto the destination's writable properties of the
        /// same name and a compatible type.
        /// </summary>
        public static void MapPropertiesTo<TDestination>(this object source, TDestination destination)
        {
            var targets = typeof(TDestination).GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name);
            foreach (var property in source.GetType().GetProperties().Where(p => p.CanRead))
            {
                if (targets.TryGetValue(property.Name, out var target) && target.PropertyType.IsAssignableFrom(property.PropertyType))
                    target.SetValue(destination, property.GetValue(source));
            }
        }

        /// <summary>
        /// The search configuration in the form of its definition.
        /// </summary>
        public static T GetAsDefinition<T>(this SearchConfiguration searchConfiguration)
        {
            return searchConfiguration is T definition ? definition : IocManager.Instance.Resolve<IObjectMapper>().Map<T>(searchConfiguration);
        }
    }
}
