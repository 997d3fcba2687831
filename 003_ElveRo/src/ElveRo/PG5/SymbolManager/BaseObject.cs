/*
 * Gives derived classes a shallow, reflection-based Clone. It creates a fresh instance of the
 * runtime type and copies across only its non-public instance fields of simple value kinds. The
 * walk climbs the class chain because GetFields with these flags returns a base class's private
 * fields only when called on that base type itself.
 */
using System;
using System.Reflection;

namespace ElveRo.PG5.SymbolManager
{
    public abstract class BaseObject : ICloneable
    {
        public object Clone()
        {
            // The runtime type needs a public parameterless constructor, or Activator throws and
            // no copy is made; fields not copied below keep whatever that constructor set.
            object obj = System.Activator.CreateInstance(this.GetType());
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;

            // Both types start out equal, so the two chains step in lockstep and each level
            // compares a class with itself.
            for (Type type = this.GetType(),
                object_new_type = obj.GetType();
                type != null && object_new_type != null;
                type = type.BaseType,
                object_new_type = object_new_type.BaseType)
            {
                FieldInfo[] fields = type.GetFields(flags);
                FieldInfo[] objectNew_fields = object_new_type.GetFields(flags);

                foreach (FieldInfo fi in fields)
                {
                    // find matching field in 'new' object
                    FieldInfo objectNew_fi = null;
                    for (int i = 0; i < objectNew_fields.Length; i++)
                    {
                        if (objectNew_fields[i].Name == fi.Name)
                        {
                            objectNew_fi = objectNew_fields[i];
                            break;
                        }
                    }

                    if (objectNew_fi == null)
                        continue;   // can't find a matching field so skip

                    // Reference-type fields other than string are skipped, so the clone neither
                    // shares nor copies lists and nested objects; public fields are not visited at
                    // all.
                    object currentValue = fi.GetValue(this);

                    // if we know this field contains a primitive type, string, decimal, date or time
                    // copy the appropriate value across to the CloneValue object
                    if (null != currentValue && (fi.FieldType.IsPrimitive || fi.FieldType.IsEnum ||
                        fi.FieldType == typeof(string) || fi.FieldType == typeof(decimal)
                        || fi.FieldType == typeof(DateTime) || fi.FieldType == typeof(TimeSpan)))
                    {
                        objectNew_fi.SetValue(obj, currentValue);
                    }
                }
            }
            return obj;
        }
    }
}
