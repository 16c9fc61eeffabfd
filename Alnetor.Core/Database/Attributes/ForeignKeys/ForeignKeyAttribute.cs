/*
 * Declares on a model class how one of its fields links to a parent table. AllowMultiple lets one
 * class carry several links, as PrivateNetworkScreenField does. Being internal, it can only be
 * applied inside this assembly.
 */
using System;

namespace Alnetor.Core.Database.Attributes.ForeignKeys
{
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = true)]
    internal class ForeignKeyAttribute : Attribute
    {

        /// <summary>
        /// Default ParentField used when a constructor is not given one.
        /// </summary>
        public const string IdOnServer = "IdOnServer";
        //
        // Properties
        //
        public Type ParentTable
        {
            get;
            set;
        }

        public string ParentField
        {
            get;
            set;
        }

        public string ForeignKeyField
        {
            get;
            set;
        }

        public bool ObtainValueFromParent
        {
            get;
            set;
        }

        public ForeignKeyAttribute(Type parentTable, string foreignKeyField, bool obtainValueFromParent) : this(parentTable, foreignKeyField, obtainValueFromParent, IdOnServer)
        {

        }

        /// <summary>
        /// Chains to the three-argument form with ObtainValueFromParent false, which then sets
        /// ParentField to IdOnServer; e.g. ForeignKey(typeof(SavingsGroup), "GroupId") ends with
        /// ParentField "IdOnServer".
        /// </summary>
        public ForeignKeyAttribute(Type parentTable, string foreignKeyField)
            : this(parentTable, foreignKeyField, false)
        {
            
        }

        /// <summary>
        /// The only constructor that sets properties; the other two reach it through chaining.
        /// </summary>
        public ForeignKeyAttribute(Type parentTable, string foreignKeyField, bool obtainValueFromParent, string parentField)
        {
            this.ParentTable = parentTable;
            this.ForeignKeyField = foreignKeyField;
            this.ObtainValueFromParent = obtainValueFromParent;
            this.ParentField = parentField;
        }
    }
}
