/*
 * Makes Json.NET serialize and deserialize every instance property and field of a type, whatever
 * its access level. GetSerializableMembers supplies public and non-public members. CreateProperty
 * then makes fields readable and writable, and lets a property be written whenever HasSetter finds
 * a setter of any visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public class IncludePrivateStateContractResolver : DefaultContractResolver
{
  protected override List<MemberInfo> GetSerializableMembers(Type objectType)
  {
    const BindingFlags bindingFlags = BindingFlags.Public |BindingFlags.NonPublic|BindingFlags.Instance;
    var properties = objectType.GetProperties(bindingFlags).Cast<MemberInfo>();
    var fields = objectType.GetFields(bindingFlags).Cast<MemberInfo>();

    // Union drops a member that appears in both sequences, so each member is listed once.
    return properties.Union(fields).ToList();
  }

  protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
  {
    var prop = base.CreateProperty(member, memberSerialization);

    if (!prop.Writable)
    {
      var propertyInfo = member as PropertyInfo;
      if (propertyInfo != null)
      {
        // A property declared as Count { get; private set; } finds set_Count here and becomes
        // writable.
        prop.Writable = propertyInfo.HasSetter();       
      }

      var fieldInfo = member as FieldInfo;
      if (fieldInfo != null)
      {
        prop.Writable = true;
      }
    }

    if (!prop.Readable)
    {
      var fieldInfo = member as FieldInfo;
      if (fieldInfo != null)
      {
        prop.Readable = true;
      }
    }

    return prop;
  }
}

public static class TypeExtensions
{
  public static bool HasSetter(this PropertyInfo property)
  {
    // The lookup matches accessor names on the declaring type, so public and non-public setters
    // both count.
    return property.DeclaringType.GetMethods(BindingFlags.Public |BindingFlags.NonPublic|BindingFlags.Instance).Any(m => m.Name == "set_" + property.Name);
  }

  public static bool HasGetter(this PropertyInfo property)
  {
    return property.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Any(m => m.Name == "get_" + property.Name);
  }
}
