/*
 * Wraps one SqlSugar client for a SQLite file and offers generic read, save and update calls,
 * table creation and a table-inventory routine. GetDatabase must run first, because it builds the
 * client that every other method checks. Until then those methods return null or false, or do
 * nothing. Errors in Select and Insert are only printed and logged, so callers see null or false.
 */
using Newtonsoft.Json;
using FendaRio.Common;
using FendaRio.DB.model;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaRio.DB
{
    class DBHelper
    {
        /// <summary>
        /// Null until GetDatabase is given a path containing ".db", and each later successful call
        /// replaces it.
        /// </summary>
        private SqlSugarClient db = null;
        /// <summary>
        /// Returns every row mapped to T, or null when the table is empty, db is unset or the query
        /// throws, so callers cannot tell these cases apart.
        /// </summary>
        public List<T> Select<T>()
        {
            if (db == null)
                return null;
            try
            {
                var result = db.Queryable<T>();
                int count = result.Count();
                if (count > 0)
                {
                    List<T> tList = result.ToList();
                    // The hook is set after the query has already run, so it prints SQL for later
                    // commands on this client rather than for this one.
                    db.Aop.OnLogExecuting = (sqlret, pars) => {
                        Console.WriteLine(sqlret + "\r\n" +
                                          db.Utilities.SerializeObject(pars.ToDictionary(it => it.ParameterName, it => it.Value)));
                        Console.WriteLine();
                    };
                    return tList;
                }
            } catch(Exception e)
            {
                Console.WriteLine("Select操作失败：" + e.Message);
                logHelper.Warn(this.GetType(), "Select操作失败：", e);
            }
            return null;
        }
        public bool Insert<T>(T v) where T:class ,new()
        {
            if (db == null)
                return false;
            try
            {
                // Saveable inserts v or updates the row whose primary key already matches, and a
                // returned entity counts as success.
                var result = db.Saveable<T>(v).ExecuteReturnEntity();
                db.Aop.OnLogExecuting = (sqlret, pars) => {
                    Console.WriteLine(sqlret + "\r\n" +
                                      db.Utilities.SerializeObject(pars.ToDictionary(it => it.ParameterName, it => it.Value)));
                    Console.WriteLine();
                };
                return result != null;
            } catch(Exception e)
            {
                Console.WriteLine("Insert操作失败：" + e.Message);
                logHelper.Warn(this.GetType(), "Insert操作失败：", e);
            }
            return false;
        }
        /// <summary>
        /// Only builds the update command. Nothing is written until the caller executes it, and
        /// errors at that point are not caught here.
        /// </summary>
        public IUpdateable<T> Update<T>(T v) where T : class, new()
        {
            if (db == null)
                return null;
            try
            {
                return db.Updateable(v);
            } catch(Exception e)
            {
                Console.WriteLine("Update操作失败：" + e.Message);
                logHelper.Warn(this.GetType(), "Update操作失败：", e);
            }
            return null;
        }
        public SqlSugarClient GetDatabase(string path)
        {
            // For example, "data.db" passes, while "data.sqlite" returns null and keeps any
            // earlier client.
            if (!path.Contains(".db"))
                return null;
            // Attribute key mode takes primary keys from SugarColumn attributes, and auto-close
            // opens a connection for each command.
            db = new SqlSugarClient(new ConnectionConfig()
            {
                ConfigureExternalServices = new ConfigureExternalServices()
                {
                    AppendDataReaderTypeMappings = new List<KeyValuePair<string, CSharpDataType>>() {
                         new KeyValuePair<string, CSharpDataType>("integer",CSharpDataType.@int),
                         new KeyValuePair<string, CSharpDataType>("text",CSharpDataType.@string),
                         new KeyValuePair<string, CSharpDataType>("string",CSharpDataType.@string),
                    }
                },
                InitKeyType = InitKeyType.Attribute,
                ConnectionString = "Data Source=" + path,
                DbType = DbType.Sqlite,
                IsAutoCloseConnection = true
            });
            return db;
        }
        public void CreateTable(Type type)
        {
            if( db != null )
                db.CodeFirst.InitTables(type);
        }
        private void InsertToVersion( string tableName, string columns )
        {
            DBVersion version = new DBVersion();
            version.key = tableName;
            version.value = columns;
            Insert<DBVersion>(version);
        }
        public void InsertAllTableInfo()
        {
            if (db == null)
                return;
            SQLiteData DBdata = new SQLiteData();
            DBdata.OpenSQLite("");
            // Each table name becomes a DBVersion key holding the column text from DBdata, and the
            // result of each insert is ignored.
            var list = db.DbMaintenance.GetTableInfoList(true);
            foreach (var v in list)
            {
                string column = DBdata.GetPrama(v.Name);
                InsertToVersion(v.Name, column);
            }
            DBdata.CloseSQLite();
        }
    }
}
