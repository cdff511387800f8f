// Stand-in for the Acumatica framework (PX.Data), which is the host program that loads this
// customization and is served by no registry: the DAC types and attributes that the project's
// files use, and nothing more. It is not Acumatica's code.
using System;

namespace PX.Data
{
    /// <summary>
    /// A data access class: one table of the database.
    /// </summary>
    public interface IBqlTable { }

    /// <summary>
    /// A field class of a DAC, named as its property in lower camel case.
    /// </summary>
    public interface IBqlField { }

    /// <summary>
    /// Gives its value to the field when a row is inserted with the field left null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PXDefaultAttribute : Attribute
    {
        public PXDefaultAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>
    /// Numbers the rows that are inserted.
    /// </summary>
    public class PXDBIdentityAttribute : Attribute { }

    /// <summary>
    /// A string column; IsKey makes it the row's key.
    /// </summary>
    public class PXDBStringAttribute : Attribute
    {
        public PXDBStringAttribute() { }
        public PXDBStringAttribute(int length) { }

        public bool IsKey { get; set; }
        public bool IsUnicode { get; set; }
        public string InputMask { get; set; }
    }

    public class PXDBIntAttribute : Attribute { }
    public class PXDBCreatedByIDAttribute : Attribute { }
    public class PXDBCreatedByScreenIDAttribute : Attribute { }
    public class PXDBCreatedDateTimeAttribute : Attribute { }
    public class PXDBLastModifiedByIDAttribute : Attribute { }
    public class PXDBLastModifiedByScreenIDAttribute : Attribute { }
    public class PXDBLastModifiedDateTimeAttribute : Attribute { }
    public class PXNoteAttribute : Attribute { }
    public class PXDBTimestampAttribute : Attribute { }

    public class PXProcessButtonAttribute : Attribute
    {
        public bool CommitChanges { get; set; }
    }

    public class PXUIFieldAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Shows a warning on the field of the row: the stand-in has no screen, so it writes it to the console.
        /// </summary>
        public static void SetWarning<Field>(PXCache cache, object row, string message) where Field : IBqlField
        {
            Console.WriteLine("Warning (" + typeof(Field).Name + "): " + message);
        }
    }
}

namespace PX.Data.BQL
{
    /// <summary>
    /// The field classes of the DACs, one family a column type.
    /// </summary>
    public abstract class BqlType
    {
        public abstract class Field<TSelf> : IBqlField { }
    }

    public abstract class BqlInt : BqlType { }
    public abstract class BqlString : BqlType { }
    public abstract class BqlGuid : BqlType { }
    public abstract class BqlDateTime : BqlType { }
    public abstract class BqlByteArray : BqlType { }
}
