/*
 * Writes one tbAuditTrail row for a customer action. The two enums give add, update and delete the
 * codes 0, 1 and 2 in the same order. Insert_AuditData opens a fresh command, binds its seven
 * values by name and runs a single INSERT through DBManager.
 */
using System.Data;

public class clsFunction
{
    public enum eActionCategory { CustomerMaster, UpdateCustomerMaster, DeleteCustomerMaster }

    public enum eActionComment { AddNewCustomer, UpdateCustomer, DeleteCustomer }

    AccessDB dbobj = new AccessDB();

    /// <summary>
    /// AuditDateTime is stored as the given text; the tests read it back as
    /// month/day/two-digit-year hour:minute. The affected-row count is dropped and database errors
    /// propagate to the caller.
    /// </summary>
    public void Insert_AuditData(int UserId, string AuditDateTime, int ActionCategory, int RecordId, string TableName, int ActionComment, string Status)
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(7);

        // Indices 0 to 6 in order keep each Insert at the end of the collection; the @ names tie
        // each value to its placeholder in the SQL.
        dbobj.dbManager.AddParameters(0, "@UserID", UserId, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@AuditDateTime", AuditDateTime, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@ActionCategory", ActionCategory, "Input", 0);
        dbobj.dbManager.AddParameters(3, "@RecordID", RecordId, "Input", 0);
        dbobj.dbManager.AddParameters(4, "@TableName", TableName, "Input", 0);
        dbobj.dbManager.AddParameters(5, "@ActionComment", ActionComment, "Input", 0);
        dbobj.dbManager.AddParameters(6, "@Status", Status, "Input", 0);

        // ExecuteNonQuery disposes the connection, so this dbobj needs Open again before another
        // insert.
        dbobj.dbManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO tbAuditTrail (UserID, AuditDateTime, ActionCategory, RecordID, TableName, ActionComment, Status) VALUES (@UserID, @AuditDateTime, @ActionCategory, @RecordID, @TableName, @ActionComment, @Status)");
    }
}
