// Stand-in for the Acumatica framework (PX.Data): graphs, their views, caches and actions, enough
// for the License screen to run without Acumatica. It is not Acumatica's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PX.Data
{
    /// <summary>
    /// A graph: the business logic of a screen, with a cache a table of the rows it changed and has not saved.
    /// </summary>
    public class PXGraph
    {
        private readonly Dictionary<Type, PXCache> _caches = new Dictionary<Type, PXCache>();

        /// <summary>
        /// Fills the graph's PXSelect and PXAction fields, as Acumatica does when it creates a graph.
        /// </summary>
        public PXGraph()
        {
            Actions = new PXActionCollection(this);
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.FieldType.IsGenericType) continue;
                Type definition = field.FieldType.GetGenericTypeDefinition();
                if (definition == typeof(PXSelect<>))
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType, this));
                }
                else if (definition == typeof(PXAction<>))
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType, this, field.Name));
                }
            }
        }

        public PXActionCollection Actions { get; }

        public static T CreateInstance<T>() where T : PXGraph, new() => new T();

        internal IEnumerable<PXCache> Caches => _caches.Values;

        internal PXCache CacheOf(Type table)
        {
            if (!_caches.TryGetValue(table, out PXCache cache))
            {
                _caches[table] = cache = new PXCache(this, table);
            }
            return cache;
        }
    }

    public class PXGraph<TGraph, TPrimary> : PXGraph { }

    public class PXActionCollection
    {
        private readonly PXGraph _graph;

        internal PXActionCollection(PXGraph graph)
        {
            _graph = graph;
        }

        /// <summary>
        /// Save: writes the graph's inserted and updated rows to the database.
        /// </summary>
        public void PressSave()
        {
            foreach (PXCache cache in _graph.Caches) cache.Persist();
        }
    }

    /// <summary>
    /// A button: pressing it runs the graph's method of the field's name in lower camel case.
    /// </summary>
    public class PXAction<TTable>
    {
        private readonly PXGraph _graph;
        private readonly MethodInfo _handler;

        public PXAction(PXGraph graph, string name)
        {
            _graph = graph;
            _handler = graph.GetType().GetMethod(char.ToLowerInvariant(name[0]) + name.Substring(1),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public void Press() => _handler.Invoke(_graph, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    /// <summary>
    /// A view of one table: the saved rows with the graph's unsaved changes over them.
    /// </summary>
    public class PXSelect<TTable> where TTable : IBqlTable
    {
        public PXSelect(PXGraph graph)
        {
            Cache = graph.CacheOf(typeof(TTable));
        }

        public PXCache Cache { get; }

        public TTable Current
        {
            get => (TTable)Cache.Current;
            set => Cache.Current = value;
        }

        public TTable Insert(TTable row) => (TTable)Cache.Insert(row);

        public TTable Update(TTable row) => (TTable)Cache.Update(row);

        public PXResultset<TTable> Select() => new PXResultset<TTable>(Cache.Rows());

        /// <summary>
        /// The stand-in's dialog: it writes the title and the message to the console and answers OK,
        /// as a user pressing OK would.
        /// </summary>
        public void Ask(string title, string message, MessageButtons buttons)
        {
            Console.WriteLine(title + ": " + message);
        }
    }

    /// <summary>
    /// The rows of one table that the graph inserted or updated and has not saved, by key.
    /// </summary>
    public class PXCache
    {
        private readonly PXGraph _graph;
        private readonly Type _table;
        private readonly Dictionary<object, object> _changed = new Dictionary<object, object>();

        internal PXCache(PXGraph graph, Type table)
        {
            _graph = graph;
            _table = table;
        }

        public object Current { get; set; }

        public object CreateCopy(object row) => PXDatabase.Copy(row);

        internal object Insert(object row)
        {
            object item = PXDatabase.Copy(row);
            foreach (PropertyInfo property in _table.GetProperties())
            {
                object value = property.GetCustomAttribute<PXDefaultAttribute>()?.Value;
                if (value != null && property.GetValue(item) == null) property.SetValue(item, value);
                if (property.IsDefined(typeof(PXDBIdentityAttribute))) property.SetValue(item, PXDatabase.NextIdentity());
            }
            foreach (PropertyInfo property in _table.GetProperties()) Verify(property, item);
            return Current = _changed[PXDatabase.KeyOf(item)] = item;
        }

        internal object Update(object row)
        {
            object key = PXDatabase.KeyOf(row);
            object old = _changed.TryGetValue(key, out object held) ? held : PXDatabase.Find(_table, key);
            if (old == null) return null;
            object item = PXDatabase.Copy(row);
            foreach (PropertyInfo property in _table.GetProperties())
            {
                if (!Equals(property.GetValue(item), property.GetValue(old))) Verify(property, item);
            }
            return Current = _changed[key] = item;
        }

        internal List<object> Rows()
        {
            return PXDatabase.Rows(_table).Where(row => !_changed.ContainsKey(PXDatabase.KeyOf(row)))
                .Concat(_changed.Values).ToList();
        }

        internal void Persist()
        {
            foreach (KeyValuePair<object, object> row in _changed) PXDatabase.Write(_table, row.Key, row.Value);
            _changed.Clear();
        }

        /// <summary>
        /// Raises the graph's Table_Field_FieldVerifying handler, if it has one; the row keeps e.NewValue.
        /// </summary>
        private void Verify(PropertyInfo property, object row)
        {
            MethodInfo handler = _graph.GetType().GetMethod(_table.Name + "_" + property.Name + "_FieldVerifying",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (handler == null) return;
            PXFieldVerifyingEventArgs e = new PXFieldVerifyingEventArgs(row, property.GetValue(row));
            handler.Invoke(_graph, BindingFlags.DoNotWrapExceptions, null, new object[] { this, e }, null);
            property.SetValue(row, e.NewValue);
        }
    }

    public class PXResult<T>
    {
        private readonly T _row;

        internal PXResult(T row)
        {
            _row = row;
        }

        public static implicit operator T(PXResult<T> result) => result._row;
    }

    public class PXResultset<T> : List<PXResult<T>>
    {
        internal PXResultset(IEnumerable<object> rows) : base(rows.Select(row => new PXResult<T>((T)row))) { }
    }

    public class PXFieldVerifyingEventArgs : EventArgs
    {
        internal PXFieldVerifyingEventArgs(object row, object newValue)
        {
            Row = row;
            NewValue = newValue;
        }

        public object Row { get; }
        public object NewValue { get; set; }
    }

    public class PXDialogRequiredException : Exception { }

    public enum MessageButtons
    {
        OK
    }
}
