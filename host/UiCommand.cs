// The host's console command for the pointer: `ui View.Member [args]` calls a public method of the
// first active component of that type, or sets a property or field, as a clicked button or an
// edited field does, and prints what the method returns (a task's result or error once it has
// ended); `ui View` prints that component's public properties and fields. A GameObject,
// component or interface argument is found by its object's name, an item of a list the view shows
// by its index, a point as x,y,z.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Foundation;
using Simple;
using UnityEngine;
using Object = UnityEngine.Object;

public static class UiCommand
{
    public const string Description = "Clicks or edits the UI. Usage: ui View.Member [args] | ui View";

    public static string Run(SimpleContainer args)
    {
        List<string> words = new List<string>();
        foreach (SimpleObject o in args)
        {
            if (o.isInt())
                words.Add(o.iData.ToString(CultureInfo.InvariantCulture));
            else if (o.isFloat())
                words.Add(o.fData.ToString(CultureInfo.InvariantCulture));
            else if (o.isString())
                words.Add(o.sData);
        }
        if (words.Count == 0)
            return Description;
        string[] target = words[0].Split(new[] { '.' }, 2);
        Component view = Object.FindObjectsOfType(typeof(Component)).Cast<Component>().FirstOrDefault(c => c.GetType().Name == target[0]);
        if (view == null)
            return "No active " + target[0];
        if (target.Length == 1)
            return Describe(view);
        try
        {
            return Apply(view, target[1], words.Skip(1).ToArray());
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
            return "Failed: " + e.InnerException.Message;
        }
        catch (Exception e)
        {
            return "Failed: " + e.Message;
        }
    }

    private static string Apply(Component view, string member, string[] values)
    {
        Type type = view.GetType();
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == member && m.GetParameters().Count(p => !p.IsOptional) <= values.Length && m.GetParameters().Length >= values.Length)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method != null)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] converted = parameters.Select((p, i) => i < values.Length ? Convert(values[i], p.ParameterType, view) : p.DefaultValue).ToArray();
            object result = method.Invoke(view, converted);
            if (result is UnityTask task && view is MonoBehaviour owner)
            {
                owner.StartCoroutine(Report(task, type.Name + "." + member));
                return type.Name + "." + member + " started";
            }
            if (result is System.Collections.IEnumerator routine && view is MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            return type.Name + "." + member + (method.ReturnType == typeof(void) || result is System.Collections.IEnumerator ? " done" : " = " + (result is System.Collections.IEnumerable && !(result is string) ? Show(result) : Item(result)));
        }
        if (values.Length != 1)
            return "No method " + type.Name + "." + member + " taking " + values.Length + " arguments";
        PropertyInfo property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
        if (property != null && property.CanWrite)
        {
            property.SetValue(view, Convert(values[0], property.PropertyType, view));
            return type.Name + "." + member + " = " + property.GetValue(view);
        }
        FieldInfo field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
        if (field != null)
        {
            field.SetValue(view, Convert(values[0], field.FieldType, view));
            return type.Name + "." + member + " = " + field.GetValue(view);
        }
        return "No member " + type.Name + "." + member;
    }

    /// <summary>Prints a task's result, each item of an array on a line, or its error, once it has ended.</summary>
    private static System.Collections.IEnumerator Report(UnityTask task, string call)
    {
        yield return task;
        if (task.Error)
            Screen.Print(call + " failed: " + task.Message);
        else if (task.ResultObject is Array items)
            Screen.Print(call + ":" + string.Concat(items.Cast<object>().Select(i => "\n" + Item(i))));
        else
            Screen.Print(call + ": " + Item(task.ResultObject));
    }

    /// <summary>An item as text: one that does not say what it is shows its public properties and fields.</summary>
    private static string Item(object value)
    {
        if (value == null || SaysWhatItIs(value))
            return value + "";
        return string.Join(", ", Members(value));
    }

    private static string Describe(Component view)
    {
        return view.GetType().Name + "\n" + string.Join("\n", Members(view));
    }

    /// <summary>Each public property (no indexers) and field as "Name = value", the engine's own left out.</summary>
    private static IEnumerable<string> Members(object target)
    {
        return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType.Namespace != typeof(Object).Namespace)
            .Select(p => p.Name + " = " + Show(Read(p, target)))
            .Concat(target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.DeclaringType.Namespace != typeof(Object).Namespace)
            .Select(f => f.Name + " = " + Show(f.GetValue(target))));
    }

    private static object Read(PropertyInfo property, object target)
    {
        try
        {
            return property.GetValue(target);
        }
        catch (TargetInvocationException e)
        {
            return "(" + e.InnerException.GetType().Name + ")";
        }
    }

    private static string Show(object value)
    {
        if (value is string || value == null || value is Object || !(value is System.Collections.IEnumerable items))
            return Text(value);
        return "[" + string.Join(", ", items.Cast<object>().Select(Text)) + "]";
    }

    /// <summary>A value as text: an object that does not say what it is shows its first text property.</summary>
    private static string Text(object value)
    {
        if (value == null || SaysWhatItIs(value))
            return value + "";
        PropertyInfo text = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0);
        return text != null ? text.GetValue(value) + "" : value.ToString();
    }

    /// <summary>Whether the value's type gives its own ToString.</summary>
    private static bool SaysWhatItIs(object value)
    {
        return value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object);
    }

    private static object Convert(string value, Type type, Component view)
    {
        if (type == typeof(string))
            return value;
        if (type == typeof(GameObject))
            return GameObject.Find(value);
        // A component or an interface it implements: the one on the object of that name.
        if (type.IsInterface || typeof(Component).IsAssignableFrom(type))
            return Object.FindObjectsOfType(typeof(Component)).FirstOrDefault(c => type.IsInstanceOfType(c) && c.name == value);
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            // A point as x,y,z (or x,y).
            float[] xyz = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Vector3) ? (object)new Vector3(xyz[0], xyz[1], xyz[2]) : new Vector2(xyz[0], xyz[1]);
        }
        if (type.IsEnum)
            return Enum.Parse(type, value, true);
        if (type == typeof(bool))
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (type.IsPrimitive)
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        foreach (Type plain in new[] { typeof(int), typeof(float), typeof(bool), typeof(string) })
        {
            MethodInfo implicitCast = type.GetMethod("op_Implicit", new[] { plain });
            if (implicitCast != null && implicitCast.ReturnType == type)
                return implicitCast.Invoke(null, new[] { Convert(value, plain, view) });
        }
        // An item the view lists (a save slot, a level): by its index in that list.
        foreach (PropertyInfo list in view.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (list.PropertyType.IsArray && type.IsAssignableFrom(list.PropertyType.GetElementType()) || list.PropertyType.IsGenericType && typeof(System.Collections.IList).IsAssignableFrom(list.PropertyType) && type.IsAssignableFrom(list.PropertyType.GetGenericArguments()[0]))
            {
                if (list.GetValue(view) is System.Collections.IList items && int.TryParse(value, out int index))
                    return items[index];
            }
        }
        throw new ArgumentException("Cannot read '" + value + "' as " + type.Name);
    }
}
