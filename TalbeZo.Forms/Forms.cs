/*
 * Holds the data a validation run works on: a named form made of simple fields and of complex
 * fields grouped by name. Each field stores its value as JSON text, along with the generic type it
 * was set with. SetValue leaves Value unchanged for null input but still records that type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeZo.Forms
{
    public class ComplexField : FormField
    {
        public string GroupName { get; set; }
    }

    public class Form
    {
        public List<ComplexField> ComplexFields { get; set; }

        public string Name { get; set; }
        public List<FormField> SimpleFields { get; set; } = new List<FormField>();
    }

    public class FormField
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public Type ValueType { get; set; }

        public void SetValue<T>(T val) {
            if(val != null)
                Value = JsonConvert.SerializeObject(val);

            ValueType = typeof(T);
        }

        public T GetValue<T>() {
            return JsonConvert.DeserializeObject<T>(Value);
        }

        public bool IsValid { get; set; }
    }
}
