/*
 * Records every static field of three program assemblies the first time the class is used, and
 * Reset writes those values back between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tests
{
    // The program keeps much state in static fields (a Unity process plays one session); tests put them back between runs.
    static class StaticState
    {
        static readonly List<(FieldInfo field, object value, object[] items)> initial = new List<(FieldInfo, object, object[])>();

        static StaticState()
        {
            foreach (var asm in new[] { typeof(GalvoVo.PlatformManager).Assembly, typeof(AssetManager).Assembly, typeof(iTween).Assembly })
                foreach (var type in asm.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Constants, fields whose names contain '<', and fields that cannot be
                        // read are skipped.
                        if (f.IsLiteral || f.Name.Contains("<")) continue;
                        object value;
                        try { value = f.GetValue(null); } catch { continue; }
                        // Unity objects are recorded as null, so Reset nulls those fields. Only
                        // non-array lists keep a copy of their items.
                        initial.Add((f, value is UnityEngine.Object ? null : value, value is System.Collections.IList list && !(value is Array) ? list.Cast<object>().ToArray() : null));
                    }
        }

        public static void Reset()
        {
            foreach (var (f, value, items) in initial)
            {
                // Any value with a parameterless Clear is emptied in place, readonly or not.
                // Dictionaries and sets stay empty, because only lists have items to restore.
                var clear = value?.GetType().GetMethod("Clear", Type.EmptyTypes);
                if (clear != null && !(value is Array)) clear.Invoke(value, null);
                if (items != null) foreach (object item in items) ((System.Collections.IList)value).Add(item); // a list's first items come back
                // Readonly fields keep their object, and only its contents were restored above.
                if (!f.IsInitOnly) f.SetValue(null, value);
            }
        }
    }
}
