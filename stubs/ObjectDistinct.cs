// Stand-in for the host product's web utility ObjectDistinct<T>: compares two objects by the value
// of one named property.
using System.Collections.Generic;
using System.Reflection;

namespace SoldeVex.ZentaRa.Product.HR.WebComponent.Util
{
    public class ObjectDistinct<T> : IEqualityComparer<T>
    {
        private readonly PropertyInfo property;

        public ObjectDistinct(string propertyName)
        {
            property = typeof(T).GetProperty(propertyName);
        }

        public bool Equals(T x, T y)
        {
            return object.Equals(property.GetValue(x), property.GetValue(y));
        }

        public int GetHashCode(T obj)
        {
            object value = property.GetValue(obj);
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
