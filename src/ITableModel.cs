/// <summary>
/// Interfaces: rows expose a key, and managers expose a table name and data.
/// </summary>
public interface ITableModel
{
    object Key();
}

public interface TableManager
{
    string TableName();
    object TableData
    { get; }
}
