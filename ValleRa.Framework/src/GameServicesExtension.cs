using System.Linq;

using Microsoft.Xna.Framework;

namespace ValleRa.Framework
{
    /// <summary>
    /// Helper class with extension methods to allow typesafe services
    /// </summary>
    public static class GameServicesExtension
    {
        /// <summary>
        /// Extension method to add a typed service to the services collection.
        /// </summary>
        /// <typeparam name="TService">Typed.</typeparam>
        /// <param name="container">Services container</param>
        /// <param name="service">Service to add.</param>
        public static void AddService<TService>(this GameServiceContainer container, TService service)
        {
            // Keyed by the compile-time type TService, not the runtime type. A service added as an
            // interface must be fetched with that same interface.
            container.AddService(typeof(TService), service);
        }


        /// <summary>
        /// Extension method to get a service with the T type.
        /// </summary>
        /// <typeparam name="TService">Service type to get from the container</typeparam>
        /// <param name="container">Services collection.</param>
        /// <returns>The service that has the same type as TService</returns>
        public static TService GetService<TService>(this GameServiceContainer container)
        {
            // GetService returns null when nothing is registered. A missing reference-type service
            // therefore comes back null, and a missing value type throws on the cast.
            return (TService)container.GetService(typeof(TService));
        }


        /// <summary>
        /// Removes a service from the collection.
        /// </summary>
        /// <typeparam name="TService">Service type to remove.</typeparam>
        /// <param name="container">Services collection</param>
        public static void RemoveService<TService>(this GameServiceContainer container)
        {
            // Removes by the same TService key that AddService uses.
            container.RemoveService(typeof(TService));
        }
    }
}
