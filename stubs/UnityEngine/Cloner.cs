// Stand-in for Object.Instantiate: copies an object tree the way Unity serializes and rebuilds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (var pair in map.Where(pair => pair.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy.activeSelfValue = false;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(component => component is not Transform))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.activeSelfValue = child.gameObject.activeSelf;
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                     BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || !IsSerializable(field.FieldType) ||
                        !field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                        continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            // Any struct passes this check, while Unity copies a struct field only if it is a
            // primitive, an enum, one of its own built-in structs or marked Serializable.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
                   type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy, whereas Unity's serializer fills a null
                // field of a plain serializable class with a new instance.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var copy) ? copy : obj;
                case string _:
                case ValueType _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
                default:
                    // The copy takes the runtime type of the value, so a subclass survives,
                    // whereas Unity rebuilds a plain serializable field as its declared type.
                    var instance = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, instance, map);
                    return instance;
            }
        }
    }
}
