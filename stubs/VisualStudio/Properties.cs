// Stand-in for Visual Studio: the Properties and Property objects of the solution, projects,
// configurations and items. The members this package calls do real work; the others throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// A named set of properties, each read and written through its owner.
    /// </summary>
    public class PropertiesStub : EnvDTE.Properties
    {
        private readonly List<PropertyStub> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesStub"/> class.
        /// </summary>
        public PropertiesStub(params PropertyStub[] items)
        {
            _items = items.ToList();
        }

        public int Count { get { return _items.Count; } }

        public EnvDTE.Property Item(object index)
        {
            PropertyStub found = index is int ? _items.ElementAtOrDefault((int)index - 1)
                : _items.FirstOrDefault(p => p.Name == (string)index);
            if (found == null)
            {
                throw new ArgumentException("There is no property " + index + ".");
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public object Application { get { throw new NotImplementedException(); } }

        public object Parent { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// One property whose value comes from and goes to its owner.
    /// </summary>
    public class PropertyStub : EnvDTE.Property
    {
        private readonly Func<object> _get;
        private readonly Action<object> _set;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyStub"/> class.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <param name="get">Reads the value.</param>
        /// <param name="set">Writes the value; null for a read-only property.</param>
        public PropertyStub(string name, Func<object> get, Action<object> set = null)
        {
            Name = name;
            _get = get;
            _set = set;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return _get(); }
            set
            {
                if (_set == null)
                {
                    throw new InvalidOperationException("The property " + Name + " is read-only.");
                }
                _set(value);
            }
        }

        public void let_Value(object lppvReturn) { throw new NotImplementedException(); }

        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) { throw new NotImplementedException(); }

        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) { throw new NotImplementedException(); }

        public short NumIndices { get { throw new NotImplementedException(); } }

        public object Application { get { throw new NotImplementedException(); } }

        public EnvDTE.Properties Parent { get { throw new NotImplementedException(); } }

        public EnvDTE.Properties Collection { get { throw new NotImplementedException(); } }

        public object Object { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
    }
}
