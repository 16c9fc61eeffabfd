/*
 * Turns a marked object into a Form by reflection. GetForm requires the type to carry
 * ValidatableFormAttribute and names the form. It then collects simple fields from properties
 * marked with ValidatableFieldAttribute and complex fields from properties marked with
 * ComplexValidationAttribute. Simple fields carry the property value serialized to JSON; complex
 * fields carry only names for grouping.
 */
using TalbeZo.Forms.Attributes;
using TalbeZo.Forms.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalbeZo.Forms.Validation
{
    public class FormConverter
    {
        private object _validatableObject;

        public FormConverter(object validatableObject)
        {
            _validatableObject = validatableObject;
        }
        /// <summary>
        /// Get the complex fields group name and field name
        /// </summary>
        /// <returns></returns>
        private List<ComplexField> GetComplexFields()
        {
            // GetRuntimeProperties returns non-public properties as well as public ones, so either
            // kind can be marked.
            var propInfos = _validatableObject.GetType().GetRuntimeProperties().Where(prop => prop.GetCustomAttribute<ComplexValidationAttribute>() != null).ToList();

            var complexList = new List<ComplexField>();
            foreach (var item in propInfos)
            {
                var complexField = item.GetCustomAttribute<ComplexValidationAttribute>();

                // Adds one entry per group name, so a property listed in two groups yields two
                // complex fields with the same Name.
                foreach (var name in complexField.Name)
                {
                    complexList.Add(new ComplexField() { GroupName = name, Name = item.Name });

                }
            }

            return complexList;
        }

        private List<FormField> GetSimpleFields()
        {
            var propInfos = _validatableObject.GetType().GetRuntimeProperties().Where(prop => prop.GetCustomAttribute<ValidatableFieldAttribute>() != null).ToList();

            List<FormField> simpleFields = new List<FormField>();
            foreach (var property in propInfos)
            {
                // Reading a property without a getter would fail, so such a property is rejected
                // up front with a message naming it.
                if (!property.CanRead)
                {
                    throw new Exception($"Cannot validate property '{property.Name}' as it is Write Only");
                }
                var formField = new FormField();
               
                var obj = property.GetValue(_validatableObject);
                // obj is typed as object, so SetValue records typeof(object) as the ValueType, and
                // a null value leaves Value null.
                formField.SetValue(obj);
                formField.Name = GetPropertyName(property);
                simpleFields.Add(formField);
            }
            return simpleFields;
        }

        public Form GetForm()
        {
            var formAttribute = _validatableObject.GetType().GetTypeInfo().GetCustomAttribute<ValidatableFormAttribute>();

            if (formAttribute == null)
            {
                throw new Exception($"Object of type {_validatableObject.GetType().Name} is not explicitly marked for validation");
            }
            var form = new Form();
            // The object overload of validation only proceeds when this name equals the rules'
            // FormName; when the attribute gives no name, the type's short name is used.
            if (!string.IsNullOrEmpty(formAttribute.Name))
                form.Name = formAttribute.Name;
            else
                form.Name = _validatableObject.GetType().Name;

            form.SimpleFields = GetSimpleFields();
            form.ComplexFields = GetComplexFields();

            return form;
        }

        private string GetPropertyName(PropertyInfo propertyInfo)
        {
            var attribute = propertyInfo.GetCustomAttribute<ValidatableFieldAttribute>();
            // A blank attribute Name falls back to the property name; this is the name
            // SimpleValidator matches against FieldName.
            if (!string.IsNullOrWhiteSpace(attribute.Name))
            {
                return attribute.Name;
            }
            return propertyInfo.Name;
        }
    }
}
