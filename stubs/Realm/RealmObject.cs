// Stand-in for Realm's object model (not served here): the base class of stored objects, the
// attributes the cache models carry and the default schema.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Realms.Schema;

namespace Realms
{
    /// <summary>
    /// A stored object: its get-only IList&lt;T&gt; properties are filled with lists at construction.
    /// </summary>
    public abstract class RealmObject
    {
        protected RealmObject()
        {
            foreach (var property in ListProperties(GetType()))
            {
                var list = Activator.CreateInstance(typeof(List<>).MakeGenericType(property.PropertyType.GetGenericArguments()));
                GetType().GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(this, list);
            }
        }

        [JsonIgnore]
        public ObjectSchema ObjectSchema => new ObjectSchema(GetType().Name);

        internal static IEnumerable<PropertyInfo> ListProperties(Type type) => type.GetProperties()
            .Where(p => p.SetMethod == null && p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>));

        internal static IEnumerable<PropertyInfo> LinkProperties(Type type) => type.GetProperties()
            .Where(p => p.SetMethod != null && typeof(RealmObject).IsAssignableFrom(p.PropertyType));

        internal static PropertyInfo PrimaryKey(Type type) => type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// Keeps a member from the linker; without a linker here it only marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }

        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }
}

namespace Realms.Schema
{
    public sealed class ObjectSchema
    {
        public ObjectSchema(string name) => Name = name;

        public string Name { get; }
    }

    /// <summary>
    /// Once default types are given, only objects of these types can be added.
    /// </summary>
    public static class RealmSchema
    {
        internal static readonly HashSet<Type> DefaultTypes = new HashSet<Type>();

        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            lock (DefaultTypes)
            {
                DefaultTypes.UnionWith(types);
            }
        }
    }
}
