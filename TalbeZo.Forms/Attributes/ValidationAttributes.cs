using System;
using System.Collections.Generic;

namespace TalbeZo.Forms.Attributes
{
    /// <summary>
    /// Marks a class for validation; Name is the form name the rules carry (the type name if unset).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ValidatableFormAttribute : Attribute
    {
        public ValidatableFormAttribute(string name = null)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Marks a property as a field; Name is the rule's field name (the property name if unset).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValidatableFieldAttribute : Attribute
    {
        public ValidatableFieldAttribute(string name = null)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Puts a property in the named complex-rule groups.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComplexValidationAttribute : Attribute
    {
        public ComplexValidationAttribute(params string[] name)
        {
            Name = name;
        }

        public IEnumerable<string> Name { get; }
    }
}
