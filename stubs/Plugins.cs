// Stand-in for the Tekla Structures API (the host CAD program is not available here): the plug-in frame
// (Tekla.Structures.Plugins) and PluginHost, the host's side that hands a dialog's applied values to a plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Plugins
{
    public abstract class PluginBase
    {
        public enum InputObjectDependency
        {
            NOT_DEPENDENT, DEPENDENT
        }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> input);

        // The host marks an unset attribute with int.MinValue (int and double) or "" (string).
        public bool IsDefaultValue(int value) => value == int.MinValue;

        public bool IsDefaultValue(double value) => value == int.MinValue;

        public bool IsDefaultValue(string value) => value == "";

        public class InputDefinition
        {
            private readonly object input;

            public InputDefinition(Point point)
            {
                input = point;
            }

            public InputDefinition(Identifier id)
            {
                input = id;
            }

            public object GetInput() => input;
        }
    }

    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class InputObjectDependencyAttribute : Attribute
    {
        public InputObjectDependencyAttribute(PluginBase.InputObjectDependency dependency)
        {
            Dependency = dependency;
        }

        public PluginBase.InputObjectDependency Dependency { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName)
        {
            AttributeName = attributeName;
        }

        public string AttributeName { get; }
    }

    public static class PluginHost
    {
        // What the dialog's Apply stored last: attribute name -> value (string for text, int for a combo box index).
        public static Dictionary<string, object> AppliedValues { get; } = new Dictionary<string, object>();

        // What the host does when it creates a plug-in: sets each [StructuresField] field from the applied values;
        // unset, empty or unconvertible ones get the unset mark.
        public static void FillData(object data)
        {
            foreach (var f in data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var a = (StructuresFieldAttribute)Attribute.GetCustomAttribute(f, typeof(StructuresFieldAttribute));
                if (a == null)
                {
                    continue;
                }
                object value = f.FieldType == typeof(string) ? (object)"" : Convert.ChangeType(int.MinValue, f.FieldType);
                if (AppliedValues.TryGetValue(a.AttributeName, out var v) && v != null && v.ToString() != "")
                {
                    try
                    {
                        value = Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                    }
                }
                f.SetValue(data, value);
            }
        }
    }
}
