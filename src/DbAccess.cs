/*
 * Wraps one SQLite connection and builds SQL text for reading, inserting, updating and deleting
 * rows and for creating tables. Table names, column names and many values are concatenated
 * straight into the statement. The ...Specific inserts, the string-array UpdateInto and
 * SelectWhere instead bind values as @p0, @p1… parameters through AddValueParameters. Reads return
 * the open SqliteDataReader, which is also kept in a field so CloseSqlConnection can dispose it
 * along with the last command and the connection. OpenDB, or the string constructor, must run
 * before any other call. The Transaction… methods group many row writes into one transaction on a
 * command of their own.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;

public class DbAccess
{
    /// <summary>
    /// The single connection every method uses; it is null until OpenDB runs and again after
    /// CloseSqlConnection, so calls made in between fail on it.
    /// </summary>
    private SqliteConnection dbConnection;   //SQL数据库数据库连接
    /// <summary>
    /// Reassigned by each ExecuteQuery and ExecuteNoneQuery call; the transaction methods use a
    /// local command instead.
    /// </summary>
    private SqliteCommand dbCommand;         //SQL查询及命令
    /// <summary>
    /// Holds only the reader from the latest ExecuteQuery call, and that is the one
    /// CloseSqlConnection disposes.
    /// </summary>
    private SqliteDataReader reader;         //SQL获取到信息存放

    public DbAccess(string connectionString)
    {
        // OpenDB logs a failure and throws it on, so no unusable object is made.
        this.OpenDB(connectionString);
    }

    /// <summary>
    /// Leaves the connection unset, so OpenDB must be called before any query.
    /// </summary>
    public DbAccess()
    {

    }

    /// <summary>
    /// 打开数据库
    /// </summary>
    /// <param name="connectionString">连接字符串</param>
    public void OpenDB(string connectionString)
    {
        // Errors here are logged, then thrown on to the caller.
        try
        {
            dbConnection = new SqliteConnection(connectionString);
            dbConnection.Open();
            UnityEngine.Debug.Log("Connected to db");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
            throw;
        }
    }

    /// <summary>
    /// 关闭与SQL数据库的连接
    /// </summary>
    public void CloseSqlConnection()
    {
        // The command and reader are disposed before the connection is closed, and each field is
        // nulled, so a second call only logs.
        if (dbCommand != null)
            dbCommand.Dispose();
        dbCommand = null;

        if (reader != null)
            reader.Dispose();
        reader = null;

        if (dbConnection != null)
            dbConnection.Close();
        dbConnection = null;

        UnityEngine.Debug.Log("Disconnected from db.");
    }

    /// <summary>
    /// 执行一条SQL语句，并获取到查询结果
    /// </summary>
    /// <param name="sqlQuery">给定的SQL语句</param>
    /// <returns></returns>
    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        // The returned reader is also stored in the reader field; callers such as Level wrap it in
        // using so it is disposed when they finish reading.
        using (dbCommand = dbConnection.CreateCommand())
        {
            dbCommand.CommandText = sqlQuery;
            reader = dbCommand.ExecuteReader();
            return reader;
        }
    }

    /// <summary>
    /// 执行一条带参数的SQL语句，参数名为@p0、@p1……
    /// </summary>
    private SqliteDataReader ExecuteQuery(string sqlQuery, IList<string> values)
    {
        // Works like the public overload, but values are bound to @p0…@pN-1 in order, so the SQL
        // must use exactly those names.
        using (dbCommand = dbConnection.CreateCommand())
        {
            dbCommand.CommandText = sqlQuery;
            AddValueParameters(dbCommand, values);
            reader = dbCommand.ExecuteReader();
            return reader;
        }
    }

    /// <summary>
    /// 执行一条SQL语句，返回受影响的行数
    /// </summary>
    /// <param name="sqlQuery"></param>
    /// <returns>受影响的行数</returns>
    public int ExecuteNoneQuery(string sqlQuery)
    {
        // Returns ExecuteNonQuery's count of changed rows; the int-returning builders go through
        // here.
        using (dbCommand = dbConnection.CreateCommand())
        {
            dbCommand.CommandText = sqlQuery;
            return dbCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 执行一条带参数的SQL语句，返回受影响的行数
    /// </summary>
    private int ExecuteNoneQuery(string sqlQuery, IList<string> values)
    {
        using (dbCommand = dbConnection.CreateCommand())
        {
            dbCommand.CommandText = sqlQuery;
            AddValueParameters(dbCommand, values);
            return dbCommand.ExecuteNonQuery();
        }
    }

    private void AddValueParameters(SqliteCommand command, IList<string> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            command.Parameters.AddWithValue("@p" + i, values[i] ?? string.Empty);
        }
    }

    private static void SetCommandParameters(DbCommand command, params object[] values)
    {
        command.Parameters.Clear();
        for (int i = 0; i < values.Length; i++)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@p" + i;
            parameter.Value = values[i] ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }

    /// <summary>
    /// 读出整个表格
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="param">限定条件</param>
    /// <returns></returns>
    public SqliteDataReader ReadFullTable(string tableName, string param)
    {
        // param is appended after a space, so it must be either empty or a whole clause such as
        // "where level=3".
        string query = "SELECT * FROM " + tableName + " " + param;
        return ExecuteQuery(query);
    }

    public SqliteDataReader ReadMaxColumnFromTable(string tableName, string columnName, string param)
    {
        // Example: ("level", "xp", "") gives "SELECT MAX(xp) FROM level ", and the reader has one
        // column holding the maximum.
        string query = "SELECT MAX("+columnName+") FROM " + tableName + " " + param;
        return ExecuteQuery(query);
    }



    /// <summary>
    /// 向指定的数据库的表插入数据
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="values">数值数组</param>
    /// <returns></returns>
    public SqliteDataReader InsertInto(string tableName, string[] values)
    {
        // Values are inlined verbatim, so text values must carry their own quotes, and there must
        // be one value per table column in table order; values[0] is read without a check, so an
        // empty array throws.
        string query = "INSERT INTO " + tableName + " VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            query += ", " + values[i];
        }
        query += ")";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 将表实例中的指定列数据复制至新表。（针对只有一条数据的主键，例如ID）
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="cols">指定列</param>
    /// <param name="whereParam">如何复制</param>
    /// <returns></returns>
    public SqliteDataReader InsertIntoWithCopy(string tableName, string[] cols, string newID, string whereParam)
    {
        // The first listed column is filled with newID and the others are copied from the rows
        // that whereParam selects; OR IGNORE drops rows that clash with a constraint. Example:
        // cols ["id","name"], newID "42" and whereParam "where id=7" give "INSERT OR IGNORE INTO
        // t(id, name) select 42, name from t where id=7".
        string query = "INSERT OR IGNORE INTO " + tableName + "(" + cols[0];
        for (int i = 1; i < cols.Length; i++)
        {
            query += ", " + cols[i];
        }
        query += ") select " + newID;
        for (int i = 1; i < cols.Length; i++)
        {
            query += ", " + cols[i];
        }
        query += " from " + tableName;

        query += " " + whereParam;

        return ExecuteQuery(query);
    }

    /// <summary>
    /// 将表实例中的指定列数据复制至新表。（针对多条数据的主键，例如UID）
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="values">数值字典：KEY:NEWID;VALUE:EXISTINGID</param>
    /// <returns></returns>
    public void TransactionUpdateInto(string tableName, string cols1Name, string cols2Name, Dictionary<string, object> values)
    {
        // All pairs are applied in one transaction; any failure rolls back every pair and the
        // exception goes on to the caller.
        using (DbTransaction trans = dbConnection.BeginTransaction())
        using (DbCommand command = dbConnection.CreateCommand())
        {
            try
            {
                foreach (KeyValuePair<string, object> kv in values)
                {

                    // Key and value must both be numeric; Convert.ToInt32 throws otherwise, and
                    // that rolls back every pair.
                    int fromUserID = Convert.ToInt32(kv.Key);
                    int toUserID = Convert.ToInt32(kv.Value);


                    //破坏新ID
                    command.CommandText = "UPDATE OR IGNORE " + tableName + " SET " + cols2Name + "=" + toUserID + " WHERE " + cols1Name + "=" + fromUserID + " ";
                    // The update followed by insert-or-ignore acts as an upsert: the update
                    // changes the row matching cols1Name, and the insert adds (from, to) only when
                    // no constraint conflicts. The insert lists no columns, so the table must have
                    // exactly two. Example: {"5": 9} sets cols2Name=9 where cols1Name=5, then
                    // tries VALUES (5 , 9 ).
                    command.ExecuteNonQuery();
                    command.CommandText = "INSERT OR IGNORE INTO " + tableName + " VALUES (" + fromUserID + " , " + toUserID + " )";
                    command.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }
    }
    /// <summary>
    /// 对daojuTable 数据库更新操作
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="userid"></param>
    /// <param name="daojuList"></param>
    public void TransactionUpdateInto(string tableName, string userid, List<int> daojuList)
    {
        using (DbTransaction trans = dbConnection.BeginTransaction())
        using (DbCommand command = dbConnection.CreateCommand())
        {
            try
            {
                for (int i = 0; i < daojuList.Count; i++)
                {
                    // The list index i is stored as the id, so daojuList[i] is the count for item
                    // i. Example: [3, 0, 7] writes ids 0, 1 and 2 with counts 3, 0 and 7. Both
                    // statements below share these parameters, because changing CommandText leaves
                    // them in place.
                    SetCommandParameters(command, userid, i, daojuList[i]);
                    // The update runs first so an existing (userid, id) row gets the new count;
                    // the insert then adds the row only if none conflicts.
                    command.CommandText = "update or ignore " + tableName + " set count =@p2 where id=@p1 and userid=@p0";
                    command.ExecuteNonQuery();
                    command.CommandText = "insert or ignore into " + tableName + "(userid,id,count) values(@p0,@p1,@p2)";
                    command.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }
    }

    public void TransactionUpdateIntoAchievement(AchievementCollection.Achievement[] achievementArray)
    {
        using (DbTransaction trans = dbConnection.BeginTransaction())
        using (DbCommand command = dbConnection.CreateCommand())
        {
            try
            {
                for (int i = 0; i < achievementArray.Length; i++)
                {
                    SetCommandParameters(command, achievementArray[i].userid, achievementArray[i].id, achievementArray[i].score);
                    // Score and grade only ever rise, since each update matches only when the
                    // stored value is lower. Example: a stored score of 50 becomes 80 for a new 80
                    // but stays 50 for a new 40.
                    command.CommandText = "update or ignore achievement set score=@p2 where userid=@p0 and id=@p1 and score<@p2";
                    command.ExecuteNonQuery();
                    SetCommandParameters(command, achievementArray[i].userid, achievementArray[i].id, achievementArray[i].grade);
                    command.CommandText = "update or ignore achievement set grade=@p2 where userid=@p0 and id=@p1 and grade<@p2";
                    command.ExecuteNonQuery();
                    // The parameters are rebuilt with four values because the insert needs both
                    // score and grade. A new row gets both values, and an existing row is left as
                    // the conflict makes the insert be ignored.
                    SetCommandParameters(command, achievementArray[i].userid, achievementArray[i].id, achievementArray[i].score, achievementArray[i].grade);
                    command.CommandText = "insert or ignore into achievement(userid,id,score,grade) values(@p0,@p1,@p2,@p3)";
                    command.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
        }
    }

    public int TransactionInsertIntoStars(StarCollection.StarModel[] starsList)
    {
        int insertedRows = 0;
        // If any insert fails, everything rolls back and nothing is written, so the count is 0.
        using (DbTransaction trans = dbConnection.BeginTransaction())
        using (DbCommand command = dbConnection.CreateCommand())
        {
            try
            {
                for (int i = 0; i < starsList.Length; i++)
                {
                    SetCommandParameters(command, starsList[i].userid, starsList[i].level, starsList[i].star, starsList[i].xp);
                    command.CommandText = "insert or ignore into stars (userid,level,star,xp) values(@p0,@p1,@p2,@p3)";
                    // ExecuteNonQuery adds 1 for each new row and 0 for each row that OR IGNORE
                    // skipped.
                    insertedRows+=command.ExecuteNonQuery(); 
                }
                trans.Commit();
            }
            catch
            {
                // Unlike the other transaction methods, this one does not rethrow the exception,
                // so the caller sees only the 0.
                trans.Rollback();
                insertedRows = 0;
            }

        }
        return insertedRows;//返回影响行数
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    //重写方法，实现多种函数模式
    /// <summary>
    /// 更新指定数据库中的数据
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">要修改列</param>
    /// <param name="colsvalues">修改后的值</param>
    /// <param name="condition">指定范围</param>
    /// <returns>受影响的行数</returns>
    public int UpdateInto(string tableName, string[] cols, int[] colsvalues, string condition)
    {
        // The loop runs to colsvalues.Length, so cols needs at least that many names, and values
        // are inlined as integer literals. Example: cols ["gold","xp"], values [5, 20] and
        // condition "userid=3" give "UPDATE OR IGNORE t SET gold = 5, xp =20 WHERE userid=3", and
        // the result is the changed-row count.
        string query = "UPDATE OR IGNORE " + tableName + " SET " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =" + colsvalues[i];
        }
        query += " WHERE " + condition;
        return ExecuteNoneQuery(query);
    }

    public SqliteDataReader UpdateInto(string tableName, string[] cols, int[] colsvalues, string selectkey, string selectvalue)
    {
        // This is a plain UPDATE, not OR IGNORE, run through ExecuteQuery, so the caller gets a
        // reader instead of a row count; selectvalue is inlined as given, so text needs its own
        // quotes.
        string query = "UPDATE " + tableName + " SET " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =" + colsvalues[i];
        }
        query += " WHERE " + selectkey + " = " + selectvalue ;
        return ExecuteQuery(query);
    }

    public SqliteDataReader UpdateInto(string tableName, string[] cols, long[] colsvalues, string selectkey, string selectvalue)
    {
        // Same as the int[] overload, but long values allow numbers beyond the int range.
        string query = "UPDATE " + tableName + " SET " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =" + colsvalues[i];
        }
        query += " WHERE " + selectkey + " = " + selectvalue;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 更新指定数据库中的数据
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">要修改列</param>
    /// <param name="colsvalues">修改后的值</param>
    /// <param name="condition">指定范围</param>
    /// <returns>受影响的行数</returns>
    public int UpdateInto(string tableName, string[] cols, string[] colsvalues, string condition)
    {
        // Only the values are bound, as @p0 onward; the table, column names and condition are
        // still inlined. Null values are written as empty strings by AddValueParameters.
        string query = "UPDATE " + tableName + " SET " + cols[0] + " = @p0";
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =@p" + i;
        }
        query += " WHERE " + condition + " ";
        return ExecuteNoneQuery(query, colsvalues);
    }

    /// <summary>
    /// 更新指定数据库中的数据,条件语句后数值要加‘’
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">要修改列</param>
    /// <param name="colsvalues">修改后的值</param>
    /// <param name="condition">指定范围</param>
    /// <returns>受影响的行数</returns>
    public int UpdateIntoValueIsNotString(string tableName, string[] cols, string[] colsvalues, string condition)
    {
        // Values are inlined verbatim, so numbers go in as numbers and the caller must quote any
        // text values.
        string query = "UPDATE " + tableName + " SET " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =" + colsvalues[i];
        }
        query += " WHERE " + condition + " ";
        return ExecuteNoneQuery(query);
    }

    /// <summary>
    /// 更新指定数据库中的数据，如果有相同的，则更新原表格中的数值，否则继续
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">要修改列</param>
    /// <param name="colsvalues">修改后的值</param>
    /// <param name="condition">指定范围</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader UpdateOrIgnore(string tableName, string[] cols, string[] colsvalues, string condition)
    {
        // This runs through ExecuteQuery, so it returns a reader rather than the changed-row
        // count; values are inlined verbatim.
        string query = "UPDATE OR IGNORE " + tableName + " SET " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =" + colsvalues[i];
        }
        query += " WHERE " + condition + " ";
        return ExecuteQuery(query);
    }

    /// <summary>
    ///  在表格指定的位置插入一行数据，如果有相同的，则不操作
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="values">数值</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader InsertOrIgnoreInto(string tableName, string[] values)
    {
        // One value is needed per table column, in table order, inlined verbatim; rows that hit a
        // constraint are skipped.
        string query = "INSERT OR IGNORE INTO " + tableName + " VALUES (" + values[0];
        for (int i = 1; i < values.Length; i++)
        {
            query += ", " + values[i];
        }
        query += ")";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 删除指定的数据行
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">条件描述的列</param>
    /// <param name="colsvalues">列数值</param>
    /// <returns>影响的行数</returns>
    public int Delete(string tableName, string[] cols, string[] colsvalues)
    {
        // The pairs are joined with OR, so a row matching any one pair is deleted. Example: cols
        // ["id","id"] and values ["3","4"] delete rows 3 and 4.
        string query = "DELETE FROM " + tableName + " WHERE " + cols[0] + " = " + colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += " or " + cols[i] + " = " + colsvalues[i];
        }
        return ExecuteNoneQuery(query);
    }

    /// <summary>
    /// 插入数据，以组的形式指定数据对应的列
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">列头</param>
    /// <param name="values">列头相对应的数值</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader InsertIntoSpecific(string tableName, string[] cols, string[] values)
    {
        // Empty arrays pass this check but then throw on cols[0]. The values are bound as
        // parameters in the same order as cols.
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }
        string query = "INSERT INTO " + tableName + "(" + cols[0];
        for (int i = 1; i < cols.Length; i++)
        {
            query += ", " + cols[i];
        }
        query += ") VALUES (@p0";
        for (int i = 1; i < values.Length; i++)
        {
            query += ", @p" + i;
        }
        query += ")";
        return ExecuteQuery(query, values);
    }

    /// <summary>
    /// 插入数据，如果有相同的，则不操作
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <param name="cols">列头</param>
    /// <param name="values">列头相对应的数值</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader InsertOrIgnoreIntoSpecific(string tableName, string[] cols, string[] values)
    {
        // Same as InsertIntoSpecific, except that a row clashing with a unique or primary key is
        // skipped instead of failing.
        if (cols.Length != values.Length)
        {
            throw new SqliteException("columns.Length != values.Length");
        }
        string query = "INSERT OR IGNORE INTO " + tableName + "(" + cols[0];
        for (int i = 1; i < cols.Length; i++)
        {
            query += ", " + cols[i];
        }
        query += ") VALUES (@p0";
        for (int i = 1; i < values.Length; i++)
        {
            query += ", @p" + i;
        }
        query += ")";
        return ExecuteQuery(query, values);
    }

    /// <summary>
    /// 特殊的多行插入数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public SqliteDataReader InsertIntoSpecific(string tableName, List<string> cols, List<string> values)
    {
        if (cols.Count != values.Count)
        {
            // Both counts are logged before the throw.
            UnityEngine.Debug.Log("cols.lenght=" + cols.Count + "| values.length = " + values.Count);
            throw new SqliteException("columns.Length != values.Length");
        }
        string query = "INSERT INTO " + tableName + "(" + cols[0];
        for (int i = 1; i < cols.Count; i++)
        {
            query += ", " + cols[i];
        }
        query += ") VALUES (@p0";
        for (int i = 1; i < values.Count; i++)
        {
            query += ", @p" + i;
        }
        query += ")";
        // This logs the SQL with its @p placeholders, not the bound values.
        UnityEngine.Debug.Log(query);
        return ExecuteQuery(query, values);
    }

    /// <summary>
    /// 删除数据表中的所有内容
    /// </summary>
    /// <param name="tableName">表格名称</param>
    /// <returns></returns>
    public SqliteDataReader DeleteContents(string tableName)
    {
        // There is no WHERE clause, so every row is removed while the table itself remains.
        string query = "DELETE FROM " + tableName;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 创建表，指定数据表名、表头及对应的数据类型
    /// </summary>
    /// <param name="name">表名</param>
    /// <param name="col">表头，可以指定联合主键</param>
    /// <param name="colType">表头类型，可以指定联合主键</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader CreateTable(string name, string[] col, string[] colType)
    {
        if (col.Length != colType.Length)
        {
            throw new SqliteException("columns.Length != colType.Length");
        }
        // Each column gets its matching type text, which may also carry constraints. Example: col
        // ["id","name"] and colType ["INTEGER PRIMARY KEY","TEXT"] give "CREATE TABLE t (id
        // INTEGER PRIMARY KEY, name TEXT)".
        string query = "CREATE TABLE " + name + " (" + col[0] + " " + colType[0];
        for (int i = 1; i < col.Length; i++)
        {
            query += ", " + col[i] + " " + colType[i];
        }
        query += ")";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 查询其中某一条件的数据
    /// </summary>
    /// <param name="tableName">指定搜索的表</param>
    /// <param name="items">指定搜索的项</param>
    /// <param name="col">作为搜索条件的表头</param>
    /// <param name="operation">搜索条件</param>
    /// <param name="values">搜索条件相对应的数据</param>
    /// <returns>查询结果集</returns>
    public SqliteDataReader SelectWhere(string tableName, string[] items, string[] col, string[] operation, string[] values)
    {
        if (col.Length != operation.Length || operation.Length != values.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }
        // items needs at least one entry; "*" selects all columns.
        string query = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            query += ", " + items[i];
        }
        // With no conditions the WHERE is left out and values is empty, so nothing is bound.
        if (col.Length == 0)
        {
            query += " FROM " + tableName;
        }
        else
        {
            // The operator sits between the column and the placeholder, and the conditions are
            // joined with AND. Example: col ["userid","level"] and operation ["=",">"] give "WHERE
            // userid= @p0  AND level> @p1 ".
            query += " FROM " + tableName + " WHERE " + col[0] + operation[0] + " @p0 ";
            for (int i = 1; i < col.Length; i++)
            {
                query += " AND " + col[i] + operation[i] + " @p" + i + " ";
            }
        }
        return ExecuteQuery(query, values);
    }

}
