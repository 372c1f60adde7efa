// Stand-in of the Windows Phone platform (not the real platform): LINQ to SQL over a local database.
// A database is one file in .NET's isolated store for the application (the "isostore:" path of the
// connection string) holding each table's rows as JSON: the [Column] members of every entity, the identity
// counters and the schema version. Queries run over the rows in memory and return the same instances;
// SubmitChanges applies the pending inserts and deletes, fills the database-generated keys and saves the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    public enum ConflictMode
    {
        FailOnFirstConflict = 0,
        ContinueOnConflict = 1,
    }

    public enum RefreshMode
    {
        KeepCurrentValues = 0,
        KeepChanges = 1,
        OverwriteCurrentValues = 2,
    }

    public class ChangeConflictException : Exception
    {
        public ChangeConflictException(string message) : base(message)
        {
        }
    }

    public sealed class MemberChangeConflict
    {
        public void Resolve(RefreshMode refreshMode)
        {
        }
    }

    public sealed class ObjectChangeConflict
    {
        public IEnumerable<MemberChangeConflict> MemberConflicts
        {
            get { return new MemberChangeConflict[0]; }
        }

        public bool IsResolved
        {
            get { return true; }
        }

        public void Resolve(RefreshMode refreshMode)
        {
        }
    }

    // One application owns the database file, so no other writer can make a row conflict.
    public sealed class ChangeConflictCollection : IEnumerable<ObjectChangeConflict>
    {
        public IEnumerator<ObjectChangeConflict> GetEnumerator()
        {
            return Enumerable.Empty<ObjectChangeConflict>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class Binary
    {
        readonly byte[] m_Bytes;

        public Binary(byte[] value)
        {
            m_Bytes = (byte[])value.Clone();
        }

        public byte[] ToArray()
        {
            return (byte[])m_Bytes.Clone();
        }
    }

    internal interface ITable
    {
        void ApplyChanges();
        JsonObject Save();
        void Load(JsonObject table);
        void Clear();
    }

    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
    {
        readonly List<TEntity> m_Rows = new List<TEntity>();
        readonly List<TEntity> m_Inserts = new List<TEntity>();
        readonly List<TEntity> m_Deletes = new List<TEntity>();
        long m_LastIdentity;

        /// <summary>
        /// Version columns are left out, so they are never saved or loaded and keep their default
        /// value. In LINQ to SQL the database sets a version column on each update and compares it
        /// to detect conflicts.
        /// </summary>
        static readonly MemberInfo[] m_Columns = typeof(TEntity)
            .GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m is FieldInfo || m is PropertyInfo)
            .Where(m => m.GetCustomAttribute<ColumnAttribute>() != null && !m.GetCustomAttribute<ColumnAttribute>().IsVersion)
            .ToArray();

        internal Table()
        {
        }

        public void InsertOnSubmit(TEntity entity)
        {
            lock (m_Rows)
            {
                m_Inserts.Add(entity);
            }
        }

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (TSubEntity entity in entities.ToList())
            {
                InsertOnSubmit(entity);
            }
        }

        /// <summary>
        /// There is no check that the entity is in the table, and ApplyChanges quietly skips one
        /// that is not. LINQ to SQL throws InvalidOperationException for an entity that has not
        /// been attached.
        /// </summary>
        public void DeleteOnSubmit(TEntity entity)
        {
            lock (m_Rows)
            {
                m_Deletes.Add(entity);
            }
        }

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (TSubEntity entity in entities.ToList())
            {
                DeleteOnSubmit(entity);
            }
        }

        IQueryable<TEntity> Snapshot()
        {
            lock (m_Rows)
            {
                return m_Rows.ToList().AsQueryable();
            }
        }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        public Expression Expression
        {
            get { return Snapshot().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return Snapshot().Provider; }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ITable.ApplyChanges()
        {
            lock (m_Rows)
            {
                foreach (TEntity entity in m_Deletes)
                {
                    m_Rows.Remove(entity);
                }
                foreach (TEntity entity in m_Inserts)
                {
                    if (m_Rows.Contains(entity) || m_Deletes.Contains(entity))
                    {
                        continue;
                    }
                    foreach (MemberInfo member in m_Columns.Where(m => m.GetCustomAttribute<ColumnAttribute>().IsDbGenerated))
                    {
                        SetValue(member, entity, Convert.ChangeType(++m_LastIdentity, MemberType(member)));
                    }
                    m_Rows.Add(entity);
                }
                m_Inserts.Clear();
                m_Deletes.Clear();
            }
        }

        JsonObject ITable.Save()
        {
            var rows = new JsonArray();
            lock (m_Rows)
            {
                foreach (TEntity entity in m_Rows)
                {
                    var row = new JsonObject();
                    foreach (MemberInfo member in m_Columns)
                    {
                        row[member.Name] = JsonSerializer.SerializeToNode(GetValue(member, entity), MemberType(member));
                    }
                    rows.Add(row);
                }
            }
            return new JsonObject { ["LastIdentity"] = m_LastIdentity, ["Rows"] = rows };
        }

        void ITable.Load(JsonObject table)
        {
            lock (m_Rows)
            {
                m_Rows.Clear();
                m_LastIdentity = (long)table["LastIdentity"];
                foreach (JsonNode row in table["Rows"].AsArray())
                {
                    var entity = (TEntity)Activator.CreateInstance(typeof(TEntity), true);
                    foreach (MemberInfo member in m_Columns)
                    {
                        JsonNode value = row[member.Name];
                        if (value != null)
                        {
                            SetValue(member, entity, value.Deserialize(MemberType(member)));
                        }
                    }
                    m_Rows.Add(entity);
                }
            }
        }

        void ITable.Clear()
        {
            lock (m_Rows)
            {
                m_Rows.Clear();
                m_Inserts.Clear();
                m_Deletes.Clear();
                m_LastIdentity = 0;
            }
        }

        static Type MemberType(MemberInfo member)
        {
            return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
        }

        static object GetValue(MemberInfo member, TEntity entity)
        {
            return member is FieldInfo ? ((FieldInfo)member).GetValue(entity) : ((PropertyInfo)member).GetValue(entity);
        }

        static void SetValue(MemberInfo member, TEntity entity, object value)
        {
            if (member is FieldInfo)
            {
                ((FieldInfo)member).SetValue(entity, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(entity, value);
            }
        }
    }

    public class DataContext : IDisposable
    {
        // the contexts of one process share the database files: one reads or writes them at a time
        static readonly object m_FileLock = new object();

        readonly string m_FilePath;
        readonly Dictionary<string, ITable> m_Tables = new Dictionary<string, ITable>();
        readonly ChangeConflictCollection m_ChangeConflicts = new ChangeConflictCollection();

        internal int m_SchemaVersion;

        public DataContext(string fileOrConnection) : this(fileOrConnection, null)
        {
        }

        /// <summary>
        /// The mapping argument is ignored in this stub, and columns are always found from
        /// ColumnAttribute on the entity's members.
        /// </summary>
        public DataContext(string fileOrConnection, MappingSource mapping)
        {
            // "Data Source=isostore:/Database/X.sdf" or a plain file name
            string source = fileOrConnection.Split(';')[0];
            if (source.Contains("="))
            {
                source = source.Substring(source.IndexOf('=') + 1).Trim();
            }
            if (source.StartsWith("isostore:", StringComparison.OrdinalIgnoreCase))
            {
                source = source.Substring("isostore:".Length);
            }
            m_FilePath = source.TrimStart('/');
            ObjectTrackingEnabled = true;

            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>)))
            {
                var table = Activator.CreateInstance(field.FieldType, true);
                field.SetValue(this, table);
                m_Tables[field.Name] = (ITable)table;
            }

            if (DatabaseExists())
            {
                Load();
            }
        }

        /// <summary>
        /// Stored but never read, so SubmitChanges still writes when it is false. LINQ to SQL
        /// treats such a context as read-only and throws on SubmitChanges.
        /// </summary>
        public bool ObjectTrackingEnabled { get; set; }

        public ChangeConflictCollection ChangeConflicts
        {
            get { return m_ChangeConflicts; }
        }

        static IsolatedStorageFile Store()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }

        public bool DatabaseExists()
        {
            using (IsolatedStorageFile store = Store())
            {
                return store.FileExists(m_FilePath);
            }
        }

        public void CreateDatabase()
        {
            if (DatabaseExists())
            {
                throw new InvalidOperationException("The database already exists: " + m_FilePath);
            }
            Save();
        }

        public void DeleteDatabase()
        {
            using (IsolatedStorageFile store = Store())
            {
                store.DeleteFile(m_FilePath);
            }
            foreach (ITable table in m_Tables.Values)
            {
                table.Clear();
            }
            m_SchemaVersion = 0;
        }

        public void SubmitChanges()
        {
            SubmitChanges(ConflictMode.FailOnFirstConflict);
        }

        /// <summary>
        /// failureMode is ignored. No conflict is ever detected, so ChangeConflictException is
        /// never thrown here, unlike LINQ to SQL, which raises it when a row was changed by another
        /// writer.
        /// </summary>
        public virtual void SubmitChanges(ConflictMode failureMode)
        {
            lock (m_Tables)
            {
                foreach (ITable table in m_Tables.Values)
                {
                    table.ApplyChanges();
                }
                Save();
            }
        }

        internal void Save()
        {
            var tables = new JsonObject();
            foreach (KeyValuePair<string, ITable> table in m_Tables)
            {
                tables[table.Key] = table.Value.Save();
            }
            var database = new JsonObject { ["SchemaVersion"] = m_SchemaVersion, ["Tables"] = tables };

            lock (m_FileLock)
            using (IsolatedStorageFile store = Store())
            {
                string directory = Path.GetDirectoryName(m_FilePath);
                if (!string.IsNullOrEmpty(directory) && !store.DirectoryExists(directory))
                {
                    store.CreateDirectory(directory);
                }
                using (var writer = new StreamWriter(store.OpenFile(m_FilePath, FileMode.Create, FileAccess.Write)))
                {
                    writer.Write(database.ToJsonString());
                }
            }
        }

        void Load()
        {
            JsonNode database;
            lock (m_FileLock)
            using (IsolatedStorageFile store = Store())
            using (var reader = new StreamReader(store.OpenFile(m_FilePath, FileMode.Open, FileAccess.Read)))
            {
                database = JsonNode.Parse(reader.ReadToEnd());
            }
            m_SchemaVersion = (int)database["SchemaVersion"];
            foreach (KeyValuePair<string, ITable> table in m_Tables)
            {
                JsonNode saved = database["Tables"][table.Key];
                if (saved != null)
                {
                    table.Value.Load(saved.AsObject());
                }
            }
        }

        /// <summary>
        /// Empty, so the context stays usable after Dispose. A disposed LINQ to SQL context throws
        /// ObjectDisposedException when used.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace System.Data.Linq.Mapping
{
    public enum AutoSync
    {
        Default = 0,
        Always = 1,
        Never = 2,
        OnInsert = 3,
        OnUpdate = 4,
    }

    public abstract class MappingSource
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
        public bool IsVersion { get; set; }
    }
}

namespace Microsoft.Phone.Data.Linq
{
    public static class Extensions
    {
        public static DatabaseSchemaUpdater CreateDatabaseSchemaUpdater(this System.Data.Linq.DataContext context)
        {
            return new DatabaseSchemaUpdater(context);
        }
    }

    // Rows are kept as JSON, so a new column needs no change of the file: a row without it gets the default.
    public sealed class DatabaseSchemaUpdater
    {
        readonly System.Data.Linq.DataContext m_Context;

        internal DatabaseSchemaUpdater(System.Data.Linq.DataContext context)
        {
            m_Context = context;
            DatabaseSchemaVersion = context.m_SchemaVersion;
        }

        public int DatabaseSchemaVersion { get; set; }

        public void AddColumn<T>(string columnPropertyName)
        {
        }

        public void Execute()
        {
            m_Context.m_SchemaVersion = DatabaseSchemaVersion;
            m_Context.Save();
        }
    }
}

namespace Microsoft.Phone.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IndexAttribute : Attribute
    {
        public string Columns { get; set; }
    }
}
