/*
 * Result row for a query that returns table names.
 */
namespace Shifter.Database.Model;

public class TableInfo
{
    public string name { get; set; }
}
