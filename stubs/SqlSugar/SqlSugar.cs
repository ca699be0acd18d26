// Small working replacement for the SqlSugar ORM (not served here), not the library itself: only the
// members that FendaRio/src/DB calls, doing the work over System.Data.SQLite. A model class is a
// table of the same name; its public read/write properties are the columns, described by
// [SugarColumn]. Values always go in as parameters, and Aop.OnLogExecuting sees each statement first.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace SqlSugar
{
    public enum DbType { Sqlite }

    /// <summary>Where keys come from: Attribute = the [SugarColumn] flags.</summary>
    public enum InitKeyType { Attribute }

    public enum CSharpDataType { @int, @string }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        /// <summary>true: each statement opens and closes its own connection; false: one stays open.</summary>
        public bool IsAutoCloseConnection { get; set; }
        public InitKeyType InitKeyType { get; set; }
        public ConfigureExternalServices ConfigureExternalServices { get; set; }
    }

    public class ConfigureExternalServices
    {
        /// <summary>Column type names and the C# types they read as. Kept as given: values read here are
        /// converted to the type of the property they fill.</summary>
        public List<KeyValuePair<string, CSharpDataType>> AppendDataReaderTypeMappings { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        /// <summary>An autoincrement integer key: left out of inserts and filled in from the row id.</summary>
        public bool IsIdentity { get; set; }
        public bool IsNullable { get; set; }
        /// <summary>Left out of inserts (so the column takes its default); still written by updates.</summary>
        public bool IsOnlyIgnoreInsert { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class DbTableInfo
    {
        public string Name { get; set; }
    }

    public class AopProvider
    {
        /// <summary>Called with the SQL and its parameters before each statement runs.</summary>
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
    }

    public class SugarUtilities
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    public class SqlSugarClient
    {
        private readonly ConnectionConfig config;
        private SQLiteConnection connection;

        public SqlSugarClient(ConnectionConfig config)
        {
            this.config = config;
            Aop = new AopProvider();
            Utilities = new SugarUtilities();
            CodeFirst = new CodeFirstProvider(this);
            DbMaintenance = new DbMaintenanceProvider(this);
        }

        public AopProvider Aop { get; private set; }
        public SugarUtilities Utilities { get; private set; }
        public CodeFirstProvider CodeFirst { get; private set; }
        public DbMaintenanceProvider DbMaintenance { get; private set; }

        public SugarQueryable<T> Queryable<T>()
        {
            return new SugarQueryable<T>(this);
        }

        public SugarSaveable<T> Saveable<T>(T entity) where T : class, new()
        {
            return new SugarSaveable<T>(this, entity);
        }

        public IUpdateable<T> Updateable<T>(T entity) where T : class, new()
        {
            return new SugarUpdateable<T>(this, entity);
        }

        /// <summary>Runs one statement: logs it, binds the parameters and hands the command to run.</summary>
        internal R Run<R>(string sql, SugarParameter[] pars, Func<SQLiteCommand, R> run)
        {
            if (Aop.OnLogExecuting != null)
                Aop.OnLogExecuting(sql, pars);
            if (connection == null)
            {
                connection = new SQLiteConnection(config.ConnectionString);
                connection.Open();
            }
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    foreach (SugarParameter p in pars)
                        cmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
                    return run(cmd);
                }
            }
            finally
            {
                if (config.IsAutoCloseConnection)
                {
                    connection.Dispose();
                    connection = null;
                }
            }
        }
    }

    /// <summary>The table of a model class: its name and its columns.</summary>
    internal class EntityInfo
    {
        public string Table;
        public List<ColumnInfo> Columns = new List<ColumnInfo>();
        public ColumnInfo Key;

        public EntityInfo(Type type)
        {
            Table = type.Name;
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!prop.CanRead || !prop.CanWrite)
                    continue;
                ColumnInfo column = new ColumnInfo { Property = prop, Flags = prop.GetCustomAttribute<SugarColumnAttribute>() ?? new SugarColumnAttribute() };
                Columns.Add(column);
                if (column.Flags.IsPrimaryKey && Key == null)
                    Key = column;
            }
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public SugarParameter KeyParameter(object entity)
        {
            if (Key == null)
                throw new InvalidOperationException(Table + " has no primary key");
            return Key.Parameter(entity);
        }
    }

    internal class ColumnInfo
    {
        public PropertyInfo Property;
        public SugarColumnAttribute Flags;

        public string Name { get { return Property.Name; } }

        public SugarParameter Parameter(object entity)
        {
            return new SugarParameter("@" + Name, Property.GetValue(entity));
        }

        /// <summary>The column in CREATE TABLE. A column whose property cannot hold null (a number) is
        /// NOT NULL with 0 as default, unless IsNullable; text and dates may be null.</summary>
        public string Definition()
        {
            Type type = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
            string sqlType = "text";
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(bool))
                sqlType = "integer";
            else if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                sqlType = "real";
            else if (type == typeof(DateTime))
                sqlType = "datetime";
            else if (type == typeof(byte[]))
                sqlType = "blob";
            string def = EntityInfo.Quote(Name) + " " + sqlType;
            if (Flags.IsPrimaryKey)
                def += Flags.IsIdentity ? " primary key autoincrement" : " primary key";
            else if (!Flags.IsNullable && Property.PropertyType.IsValueType && Nullable.GetUnderlyingType(Property.PropertyType) == null && sqlType != "datetime")
                def += " not null default 0";
            return def;
        }

        /// <summary>Sets the property from a value read from the database (NULL leaves it as it is).</summary>
        public void Fill(object entity, object value)
        {
            if (value == null || value is DBNull)
                return;
            Type type = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
            Property.SetValue(entity, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient client;

        internal CodeFirstProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>Creates the table of each model class that does not exist yet; an existing table is left as it is.</summary>
        public void InitTables(params Type[] entityTypes)
        {
            foreach (Type type in entityTypes)
            {
                EntityInfo info = new EntityInfo(type);
                string sql = "create table if not exists " + EntityInfo.Quote(info.Table) + "(" +
                             string.Join(",", info.Columns.Select(c => c.Definition())) + ")";
                client.Run(sql, new SugarParameter[0], cmd => cmd.ExecuteNonQuery());
            }
        }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient client;

        internal DbMaintenanceProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>The tables of the database (SQLite's own excepted). isCache is accepted; the list is always read afresh.</summary>
        public List<DbTableInfo> GetTableInfoList(bool isCache = true)
        {
            return client.Run("select name from sqlite_master where type='table' and name not like 'sqlite_%' order by name",
                new SugarParameter[0], cmd =>
                {
                    List<DbTableInfo> list = new List<DbTableInfo>();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                            list.Add(new DbTableInfo { Name = reader.GetString(0) });
                    return list;
                });
        }
    }

    public class SugarQueryable<T>
    {
        private readonly SqlSugarClient client;
        private readonly EntityInfo info = new EntityInfo(typeof(T));

        internal SugarQueryable(SqlSugarClient client)
        {
            this.client = client;
        }

        public int Count()
        {
            return client.Run("select count(*) from " + EntityInfo.Quote(info.Table), new SugarParameter[0],
                cmd => Convert.ToInt32(cmd.ExecuteScalar()));
        }

        /// <summary>All rows, each column filling the property of the same name.</summary>
        public List<T> ToList()
        {
            return client.Run("select * from " + EntityInfo.Quote(info.Table), new SugarParameter[0], cmd =>
            {
                List<T> list = new List<T>();
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T item = Activator.CreateInstance<T>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            ColumnInfo column = info.Columns.FirstOrDefault(c => string.Equals(c.Name, reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                            if (column != null)
                                column.Fill(item, reader.GetValue(i));
                        }
                        list.Add(item);
                    }
                }
                return list;
            });
        }
    }

    /// <summary>Inserts the entity, or updates the row when one with its primary key exists.</summary>
    public class SugarSaveable<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly T entity;
        private readonly EntityInfo info = new EntityInfo(typeof(T));

        internal SugarSaveable(SqlSugarClient client, T entity)
        {
            this.client = client;
            this.entity = entity;
        }

        /// <summary>Saves and returns the entity, its identity key filled in after an insert.</summary>
        public T ExecuteReturnEntity()
        {
            if (Exists())
            {
                new SugarUpdateable<T>(client, entity).ExecuteCommand();
                return entity;
            }
            List<ColumnInfo> columns = info.Columns.Where(c => !c.Flags.IsIdentity && !c.Flags.IsOnlyIgnoreInsert).ToList();
            string sql = "insert into " + EntityInfo.Quote(info.Table) +
                         (columns.Count == 0 ? " default values" :
                         "(" + string.Join(",", columns.Select(c => EntityInfo.Quote(c.Name))) + ") values(" +
                         string.Join(",", columns.Select(c => "@" + c.Name)) + ")");
            long rowId = client.Run(sql, columns.Select(c => c.Parameter(entity)).ToArray(), cmd =>
            {
                cmd.ExecuteNonQuery();
                return cmd.Connection.LastInsertRowId;
            });
            if (info.Key != null && info.Key.Flags.IsIdentity)
                info.Key.Fill(entity, rowId);
            return entity;
        }

        private bool Exists()
        {
            if (info.Key == null)
                return false;
            object key = info.Key.Property.GetValue(entity);
            // An identity key still at its default has not been given a row yet.
            if (key == null || (info.Key.Flags.IsIdentity && key.Equals(Activator.CreateInstance(key.GetType()))))
                return false;
            string sql = "select count(*) from " + EntityInfo.Quote(info.Table) + " where " + EntityInfo.Quote(info.Key.Name) + "=@" + info.Key.Name;
            return client.Run(sql, new[] { info.KeyParameter(entity) }, cmd => Convert.ToInt64(cmd.ExecuteScalar())) > 0;
        }
    }

    public interface IUpdateable<T> where T : class, new()
    {
        /// <summary>Writes every column but the key to the row with the entity's key; returns the rows changed.</summary>
        int ExecuteCommand();
    }

    internal class SugarUpdateable<T> : IUpdateable<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly T entity;
        private readonly EntityInfo info = new EntityInfo(typeof(T));

        public SugarUpdateable(SqlSugarClient client, T entity)
        {
            this.client = client;
            this.entity = entity;
        }

        public int ExecuteCommand()
        {
            SugarParameter key = info.KeyParameter(entity);
            List<ColumnInfo> columns = info.Columns.Where(c => c != info.Key).ToList();
            if (columns.Count == 0)
                return 0;
            string sql = "update " + EntityInfo.Quote(info.Table) + " set " +
                         string.Join(",", columns.Select(c => EntityInfo.Quote(c.Name) + "=@" + c.Name)) +
                         " where " + EntityInfo.Quote(info.Key.Name) + "=" + key.ParameterName;
            return client.Run(sql, columns.Select(c => c.Parameter(entity)).Concat(new[] { key }).ToArray(), cmd => cmd.ExecuteNonQuery());
        }
    }
}
