/*
 * Runs parameterized SQL against MySQL through one shared MySqlCommand held by each DBManager.
 * Open builds a fresh command on a new connection from the "ConnectionString" setting,
 * CreateParameters clears its parameters, AddParameters inserts them by position, and
 * ExecuteDataSet or ExecuteNonQuery set the text and run it. Every call after Open acts on that
 * one command, so Open must come first on each use. AccessDB only holds a DBManager for callers.
 */
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

public class AccessDB
{
    public DBManager dbManager = new DBManager();
}

public class DBManager
{
    /// <summary>
    /// Null until Open runs, so Parameters and the other methods throw NullReferenceException if
    /// called first.
    /// </summary>
    MySqlCommand command;

    public MySqlParameterCollection Parameters
    {
        get { return command.Parameters; }
    }

    public void Open()
    {
        command = new MySqlCommand();
        command.Connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
    }

    public void CreateParameters(int paramsCount)
    {
        command.Parameters.Clear();
    }

    public void AddParameters(int index, string paramName, object objValue, string direction, int size)
    {
        // Enum.Parse needs a ParameterDirection member name such as "Input" and throws
        // ArgumentException on any other text. Insert needs index no greater than the current
        // count, so callers add indices 0, 1, 2 in order.
        command.Parameters.Insert(index, new MySqlParameter(paramName, objValue) { Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), direction), Size = size });
    }

    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet ds = new DataSet();
        command.CommandType = commandType;
        command.CommandText = commandText;
        // Fill opens and closes a closed connection itself and puts the first result set in
        // ds.Tables[0].
        new MySqlDataAdapter(command).Fill(ds);
        return ds;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        command.CommandType = commandType;
        command.CommandText = commandText;
        // Disposing the connection after the statement means another statement needs Open again.
        using (command.Connection)
        {
            command.Connection.Open();
            return command.ExecuteNonQuery();
        }
    }
}
