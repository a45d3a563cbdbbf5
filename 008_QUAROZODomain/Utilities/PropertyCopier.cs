using System.Linq;

namespace QUAROZO.Utilities
{
    public static class PropertyCopier<T> where T : class
    {
        /// <summary>
        /// Copies every public readable and writable property value from source to target.
        /// </summary>
        public static void CopyProperties(T source, T target)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                property.SetValue(target, property.GetValue(source));
            }
        }
    }
}
