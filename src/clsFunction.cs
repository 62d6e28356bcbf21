/*
 * Writes audit-trail rows through DBManager. Insert_AuditData opens its own connection, fills
 * seven input parameters, runs a parameterised INSERT and closes the connection in finally. The
 * enums give the numeric codes that callers pass as actionCategory and actionComment.
 */
using System.Data;

/// <summary>
/// Functions shared by the pages: the audit trail.
/// </summary>
public class clsFunction
{
    /// <summary>
    /// The tests read these codes back from tbAuditTrail: 1 for a save, 2 for an update and 3 for a
    /// delete.
    /// </summary>
    public enum eActionCategory { SpecimenAdd = 1, SpecimenUpdate = 2, SpecimenDelete = 3 }
    public enum eActionComment { SpecimenSaved = 1, SpecimenUpdated = 2, SpecimenDeleted = 3 }

    /// <summary>
    /// Writes one row of the audit trail: who did what to which record, and when.
    /// </summary>
    public void Insert_AuditData(int userId, string auditTime, int actionCategory, int recordId, string operation, int actionComment, string status)
    {
        // Each call makes a new AccessDB, so it gets its own DBManager and connection rather than
        // sharing another caller's.
        AccessDB dbobj = new AccessDB();
        try
        {
            dbobj.dbManager.Open();
            // The count must match the AddParameters calls below, so that every slot from 0 to 6
            // is filled before the command is built.
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@UserId", userId, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(1, "@AuditTime", auditTime, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@ActionCategory", actionCategory, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@RecordId", recordId, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(4, "@Operation", operation, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@ActionComment", actionComment, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@Status", status, ParameterDirection.Input, 0);
            dbobj.dbManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO tbAuditTrail (UserId, AuditTime, ActionCategory, RecordId, Operation, ActionComment, Status) VALUES (@UserId, @AuditTime, @ActionCategory, @RecordId, @Operation, @ActionComment, @Status)");
        }
        finally
        {
            // This runs whether or not Open or the insert throws, so the connection is closed;
            // there is no catch, so any failure still reaches the caller.
            dbobj.dbManager.Dispose();
        }
    }
}
