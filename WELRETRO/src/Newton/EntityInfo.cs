using System.Collections.Generic;
using System.Linq;

namespace WELRETRO.Newton
{
    /// <summary>
    /// A property of an entity: a column of its table.
    /// </summary>
    public class EntityMember
    {
        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the C# type, such as "int?" or "string".
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets whether the member is part of the entity's key.
        /// </summary>
        public bool IsKey { get; set; }

        /// <summary>
        /// Gets or sets the column the member comes from, when it comes from a table.
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Gets the member's name as a parameter: "CustomerId" gives "customerId".
        /// </summary>
        public string ParameterName
        {
            get { return char.ToLowerInvariant(Name[0]) + Name.Substring(1); }
        }
    }

    /// <summary>
    /// An entity class, from a table or from the entity assembly.
    /// </summary>
    public class EntityInfo
    {
        public EntityInfo(string name, List<EntityMember> members)
        {
            Name = name;
            Members = members;
        }

        /// <summary>
        /// Gets the class name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the table the entity comes from, when it comes from one.
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// Gets the members in their order.
        /// </summary>
        public List<EntityMember> Members { get; private set; }

        /// <summary>
        /// Gets the key members; the first member when none is marked.
        /// </summary>
        public List<EntityMember> Keys
        {
            get
            {
                List<EntityMember> keys = Members.Where(m => m.IsKey).ToList();
                return keys.Count > 0 ? keys : Members.Take(1).ToList();
            }
        }

        /// <summary>
        /// Gets the key as a parameter list: "int id, string code".
        /// </summary>
        public string KeyParameters
        {
            get { return string.Join(", ", Keys.Select(k => k.TypeName + " " + k.ParameterName)); }
        }

        /// <summary>
        /// Gets the key as an argument list: "id, code".
        /// </summary>
        public string KeyArguments
        {
            get { return string.Join(", ", Keys.Select(k => k.ParameterName)); }
        }
    }
}
