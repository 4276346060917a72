namespace Newton.Providers
{
    /// <summary>
    /// A column of a database table.
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the database type name, such as "int" or "nvarchar".
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets whether the column accepts nulls.
        /// </summary>
        public bool IsNullable { get; set; }

        /// <summary>
        /// Gets or sets whether the column is part of the primary key.
        /// </summary>
        public bool IsPrimaryKey { get; set; }
    }
}
