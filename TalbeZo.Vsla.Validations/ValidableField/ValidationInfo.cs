/*
 * Holds the settings a validation rule reads when it checks one field value: comparison-data
 * lookups, a check value, a callback and a nested definition of the field's limits and messages.
 * All members are plain get/set properties over private fields with no checks, so callers must
 * fill in whatever a rule needs before passing the object in. Only CompareDataMandatory starts as
 * true; every reference member starts as null and every number as zero.
 */
using System;
using System.Collections.Generic;

namespace TalbeZo.Vsla.Validations.ValidableField
{
    public class ValidationInfo
    {
        /// <summary>
        /// Maps a key to a function that receives that same key; the unique-date rule calls
        /// CompareData[name](name) and casts the result to List&lt;string&gt; of date strings, so a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Func<string, Object>> _compareData;
        private List<string> _compareListData;
        private Boolean _compareDataMandatory = true;
        private Action<String> _validalatedRelatedField;
        private DataFieldDefinition _fieldValidationDefinition;
        /// <summary>
        /// The days-before-today date rule casts this to string and parses it with int.Parse as a
        /// day count; for example "30" accepts dates no earlier than 30 days before now, an empty
        /// string means zero days, and null makes that rule pass without checking the date.
        /// </summary>
        private Object _checkValue;
        private double _rotaMin;
        private double _rotaMax;

        public ValidationInfo()
        {

        }

        public Dictionary<string, Func<string, Object>> CompareData
        {
            get { return _compareData; }
            set { _compareData = value; }
        }

        public List<string> CompareListData
        {
            get { return _compareListData; }
            set { _compareListData = value; }
        }

        public Boolean CompareDataMandatory
        {
            get { return _compareDataMandatory; }
            set { _compareDataMandatory = value; }
        }

        public Action<String> ValidalatedRelatedField
        {
            get { return _validalatedRelatedField; }
            set { _validalatedRelatedField = value; }
        }

        public DataFieldDefinition FieldValidationDefinition
        {
            get { return _fieldValidationDefinition; }
            set { _fieldValidationDefinition = value; }
        }

        public Object CheckValue
        {
            get { return _checkValue; }
            set { _checkValue = value; }
        }

        public double RotaMin
        {
            get { return _rotaMin; }
            set { _rotaMin = value; }
        }

        public double RotaMax
        {
            get { return _rotaMax; }
            set { _rotaMax = value; }
        }

        /// <summary>
        /// Plain settings record for one field; setters accept any value, so for instance a Min
        /// greater than Max is stored as given.
        /// </summary>
        public class DataFieldDefinition
        {
            private int _decimalFractions;
            private String _name;
            private bool _mandatory;
            private bool _validation;
            private decimal _max;
            private decimal _min;
            private String _fieldTypeId;
            private String _validationLevel;
            private String _validationMessage;

            public DataFieldDefinition()
            {
            }

            public int DecimalFractions
            {
                get { return _decimalFractions; }
                set { _decimalFractions = value; }
            }

            public String Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public bool Mandatory
            {
                get { return _mandatory; }
                set { _mandatory = value; }
            }

            public bool Validation
            {
                get { return _validation; }
                set { _validation = value; }
            }

            public decimal Max
            {
                get { return _max; }
                set { _max = value; }
            }

            public decimal Min
            {
                get { return _min; }
                set { _min = value; }
            }

            public String FieldTypeId
            {
                get { return _fieldTypeId; }
                set { _fieldTypeId = value; }
            }

            public String ValidationLevel
            {
                get { return _validationLevel; }
                set { _validationLevel = value; }
            }

            public String ValidationMessage
            {
                get { return _validationMessage; }
                set { _validationMessage = value; }
            }
        }
    }
}
