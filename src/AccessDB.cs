using System.Configuration;
using System.Data;
using MySqlConnector;

/// <summary>
/// The pages' way to the database: dbManager runs the stored procedures on MariaDB, with the
/// connection string "LIMS" of Web.config.
/// </summary>
public class AccessDB
{
    public DBManager dbManager = new DBManager();
}

/// <summary>
/// A caller opens it, creates and adds its parameters, executes and disposes it. Dispose only
/// closes the connection, so the next Open works again; output values stay readable in Parameters.
/// </summary>
public class DBManager
{
    private MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["LIMS"].ConnectionString);
    public MySqlParameter[] Parameters;

    public void Open()
    {
        if (connection.State != ConnectionState.Open)
            connection.Open();
    }

    public void CreateParameters(int count)
    {
        Parameters = new MySqlParameter[count];
    }

    public void AddParameters(int index, string name, object value, ParameterDirection direction, int size)
    {
        Parameters[index] = new MySqlParameter(name, value) { Direction = direction, Size = size };
    }

    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet dataSet = new DataSet();
        new MySqlDataAdapter(CreateCommand(commandType, commandText)).Fill(dataSet);
        return dataSet;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        return CreateCommand(commandType, commandText).ExecuteNonQuery();
    }

    private MySqlCommand CreateCommand(CommandType commandType, string commandText)
    {
        MySqlCommand command = new MySqlCommand(commandText, connection) { CommandType = commandType };
        command.Parameters.AddRange(Parameters);
        return command;
    }

    public void Dispose()
    {
        connection.Close();
    }
}
