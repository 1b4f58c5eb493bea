#region Using Directives
using System;
#endregion

namespace GALRALIX.X3E.CatManager
{
    /// <summary>
    /// Used to register for events (as there's no way to declare events through X3 :( )
    /// </summary>
    internal static class EventThrower
    {
        /// <summary>
        /// Event raised when a catalog is created
        /// </summary>
        public static event Action<string> catalogCreated;

        /// <summary>
        /// Event raised when a catalog is deleted
        /// </summary>
        public static event Action<string> catalogDeleted;

        /// <summary>
        /// Throws the <see cref="catalogCreated"/> event.
        /// </summary>
        /// <param name="name"></param>
        public static void OnCatalogCreated(string name)
        {
            // An event with no subscribers is null, so invoking it unchecked would throw a
            // NullReferenceException.
            if (catalogCreated != null)
            {
                catalogCreated(name);
            }
        }

        /// <summary>
        /// Throws the <see cref="catalogDeleted"/> event.
        /// </summary>
        /// <param name="name"></param>
        public static void OnCatalogDeleted(string name)
        {
            // Same null check as for catalogCreated; without it, deleting a catalog nobody listens
            // for would throw.
            if (catalogDeleted != null)
            {
                catalogDeleted(name);
            }
        }
    }
}
