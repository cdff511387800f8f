// Stand-in for the Acumatica framework (PX.Data): the BQL that the project's files query and update
// with, evaluated against an in-memory database. It is not Acumatica's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace PX.Data
{
    public interface IBqlWhere
    {
        bool Verify(object row, Queue<object> parameters);
    }

    public interface IBqlComparison
    {
        bool Verify(object value, Queue<object> parameters);
    }

    public interface IBqlOperand
    {
        object Value(Queue<object> parameters);
    }

    public interface IBqlSet
    {
        void Apply(object row, Queue<object> parameters);
    }

    public class Where<TField, TComparison> : IBqlWhere
        where TField : IBqlField where TComparison : IBqlComparison, new()
    {
        public virtual bool Verify(object row, Queue<object> parameters)
        {
            return new TComparison().Verify(PXDatabase.Property<TField>().GetValue(row), parameters);
        }
    }

    public class Where<TField, TComparison, TNext> : Where<TField, TComparison>
        where TField : IBqlField where TComparison : IBqlComparison, new() where TNext : IBqlWhere, new()
    {
        public override bool Verify(object row, Queue<object> parameters)
        {
            return base.Verify(row, parameters) && new TNext().Verify(row, parameters);
        }
    }

    public class And<TField, TComparison> : Where<TField, TComparison>
        where TField : IBqlField where TComparison : IBqlComparison, new() { }

    public class Equal<TOperand> : IBqlComparison where TOperand : IBqlOperand, new()
    {
        public bool Verify(object value, Queue<object> parameters) => Equals(value, new TOperand().Value(parameters));
    }

    /// <summary>
    /// SQL LIKE: % stands for any run of characters, _ for one character.
    /// </summary>
    public class Like<TOperand> : IBqlComparison where TOperand : IBqlOperand, new()
    {
        public bool Verify(object value, Queue<object> parameters)
        {
            string pattern = Regex.Escape((string)new TOperand().Value(parameters)).Replace("%", ".*").Replace("_", ".");
            return value != null && Regex.IsMatch((string)value, "^" + pattern + "$", RegexOptions.Singleline);
        }
    }

    /// <summary>
    /// A parameter of the query, taken in its order.
    /// </summary>
    public class Required<TField> : IBqlOperand where TField : IBqlField
    {
        public object Value(Queue<object> parameters) => parameters.Dequeue();
    }

    public class Set<TField, TOperand> : IBqlSet where TField : IBqlField where TOperand : IBqlOperand, new()
    {
        public virtual void Apply(object row, Queue<object> parameters)
        {
            PXDatabase.Property<TField>().SetValue(row, new TOperand().Value(parameters));
        }
    }

    public class Set<TField, TOperand, TNext> : Set<TField, TOperand>
        where TField : IBqlField where TOperand : IBqlOperand, new() where TNext : IBqlSet, new()
    {
        public override void Apply(object row, Queue<object> parameters)
        {
            base.Apply(row, parameters);
            new TNext().Apply(row, parameters);
        }
    }

    /// <summary>
    /// Reads the saved rows of the table that match the condition, without the graph's unsaved changes.
    /// </summary>
    public class PXSelectReadonly<TTable, TWhere> where TTable : IBqlTable where TWhere : IBqlWhere, new()
    {
        public static PXResultset<TTable> Select(PXGraph graph, params object[] parameters)
        {
            return new PXResultset<TTable>(PXDatabase.Rows(typeof(TTable))
                .Where(row => new TWhere().Verify(row, new Queue<object>(parameters))));
        }
    }

    /// <summary>
    /// Updates the saved rows of the table that match the condition; the parameters of the Set come first.
    /// </summary>
    public class PXUpdate<TSet, TTable, TWhere> where TSet : IBqlSet, new() where TTable : IBqlTable where TWhere : IBqlWhere, new()
    {
        public static void Update(PXGraph graph, params object[] parameters)
        {
            foreach (object row in PXDatabase.Rows(typeof(TTable)))
            {
                Queue<object> values = new Queue<object>(parameters);
                object updated = PXDatabase.Copy(row);
                new TSet().Apply(updated, values);
                if (!new TWhere().Verify(row, values)) continue;
                PXDatabase.Write(typeof(TTable), PXDatabase.KeyOf(row), updated);
            }
        }
    }

    /// <summary>
    /// The database: in memory, one table a DAC, for the life of the process. Rows are copied in and out
    /// field by field, so that no property setter runs.
    /// </summary>
    internal static class PXDatabase
    {
        private static readonly Dictionary<Type, Dictionary<object, object>> Tables = new Dictionary<Type, Dictionary<object, object>>();
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static int _identity;

        internal static object Copy(object row) => CloneMethod.Invoke(row, null);

        internal static int NextIdentity() => Interlocked.Increment(ref _identity);

        /// <summary>
        /// The value of the row's key field: the string field marked IsKey.
        /// </summary>
        internal static object KeyOf(object row)
        {
            return row.GetType().GetProperties().First(p => p.GetCustomAttribute<PXDBStringAttribute>()?.IsKey == true).GetValue(row);
        }

        internal static PropertyInfo Property<TField>()
        {
            string name = typeof(TField).Name;
            return typeof(TField).DeclaringType.GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1));
        }

        internal static List<object> Rows(Type table)
        {
            lock (Tables) return Table(table).Values.Select(Copy).ToList();
        }

        internal static object Find(Type table, object key)
        {
            lock (Tables) return Table(table).TryGetValue(key, out object row) ? Copy(row) : null;
        }

        internal static void Write(Type table, object key, object row)
        {
            lock (Tables) Table(table)[key] = Copy(row);
        }

        private static Dictionary<object, object> Table(Type table)
        {
            if (!Tables.TryGetValue(table, out Dictionary<object, object> rows))
            {
                Tables[table] = rows = new Dictionary<object, object>();
            }
            return rows;
        }
    }
}
