using System;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// Holds the one instance of T, made on first use through T's parameterless (also private)
    /// constructor.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance => _instance.Value;
    }
}
