/*
 * Saves the current selection (rig, job and client ids held in the static FetchDataParam) to a
 * FetchDataParam table, reloads it, and builds a display summary for it. Add writes the static
 * values, and Get copies the table's first row back into them. GetDetail reads those static values
 * as query parameters, so they must be set, for example by Get, before it runs. Add does not clear
 * the table, so calling Clear first keeps the row that Get reads current. On errors Add returns
 * -1, Get leaves values partly or wholly unchanged, and GetDetail returns null or a partly filled
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Zentanor.CodeBlocks;
using System.Linq;
using LiftingGear_Windows.Models;
using Zentanor.CodeBlocks.SQLiteManager;
using System.Data;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.DAL
{
    class FetchDataDetailsSession
    {
        public int Add()
        {

            try
            {
                // Values come from the static FetchDataParam at call time.
                var args = new List<SQLiteParameter>();
                args.Add(new SQLiteParameter("@rigId", FetchDataParam.rigId));
                args.Add(new SQLiteParameter("@jobNo", FetchDataParam.jobNo));
                args.Add(new SQLiteParameter("@clientId", FetchDataParam.clientId));
                // Returns whatever ExecuteQuery reports; any exception gives -1.
                return SQLiteHelper.ExecuteQuery($@"INSERT INTO FetchDataParam
                                                                             ([rigId],[jobNo],[clientId])
                                                                 VALUES(@rigId, @jobNo, @clientId) ", isnonquery: true, args: args);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int Clear()
        {
            return SQLite.ClearTable("FetchDataParam");
        }

        public void Get()
        {
            try
            {
                DataTable dt = SQLiteHelper.ExecuteTable("Select rigId,jobNo,clientId from FetchDataParam");
                // An empty table leaves FetchDataParam untouched.
                if (dt.Rows.Count > 0)
                {
                    // A DBNull value becomes "", and Convert.ToInt32 throws on it; the catch then
                    // leaves the later fields with their old values, e.g. a null jobNo keeps the
                    // old jobNo and clientId but rigId is already updated.
                    FetchDataParam.rigId = Convert.ToInt32(dt.Rows[0]["rigId"].ToString());
                    FetchDataParam.jobNo = Convert.ToInt32(dt.Rows[0]["jobNo"].ToString());
                    FetchDataParam.clientId = Convert.ToInt32(dt.Rows[0]["clientId"].ToString());
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

        public FetchDataDetails GetDetail()
        {
            FetchDataDetails detail = null;
            try
            {
                // Four statements yield four result tables in this order: job, client, rig, and
                // inspectors joined through JobInspector.
                var query = $@"
                          Select JobNumber,jobNo as JobId ,CertifiedEquipmentColor, QuarantinedEquipmentColor,RejectedEquipmentColor from Job Where jobNo = @jobNo;
                          Select ClientName from Clients Where clientId = @clientId;
                          Select RigName from Rigs Where rigId = @rigId;
                          Select Ins.InspectorName from Inspector Ins inner join JobInspector jpinsp on ins.InspectorId = jpinsp.InspectorId Where JobNo = @jobNo";
                var args = new List<SQLiteParameter>();
                args.Add(new SQLiteParameter("@jobNo", FetchDataParam.jobNo));
                args.Add(new SQLiteParameter("@clientId", FetchDataParam.clientId));
                args.Add(new SQLiteParameter("@rigId", FetchDataParam.rigId));
                var ds = SQLiteHelper.ExecuteDataset(query, true, args: args);
                // Tables 1 to 3 are indexed on the assumption that all four exist; fewer throws
                // before 247, so null is returned.
                if (ds.Tables.Count > 0)
                {
                    var dtJob = ds.Tables[0];
                    var dtClient = ds.Tables[1];
                    var dtRig = ds.Tables[2];
                    var dtInspector = ds.Tables[3];
                    detail = new FetchDataDetails();
                    if (dtJob.Rows.Count > 0)
                    {
                        detail.JobNo = dtJob.Rows[0]["JobNumber"].ToString();
                        detail.JobId = Convert.ToInt32(dtJob.Rows[0]["JobId"]);
                        // A DBNull value also gives "" through ToString.
                        detail.CertifiedEquipmentColor = dtJob.Rows[0]["CertifiedEquipmentColor"]?.ToString() ?? "";
                        // These two colour columns are read only when the result contains them.
                        if (dtJob.Columns.Contains("QuarantinedEquipmentColor")) 
                            detail.QuarantinedEquipmentColor = dtJob.Rows[0]["QuarantinedEquipmentColor"]?.ToString() ?? "";
                        if (dtJob.Columns.Contains("RejectedEquipmentColor")) 
                            detail.RejectedEquipmentColor = dtJob.Rows[0]["RejectedEquipmentColor"]?.ToString() ?? "";
                    }
                    if (dtClient.Rows.Count > 0)
                    {
                        detail.Client = dtClient.Rows[0]["ClientName"].ToString();
                    }
                    if (dtRig.Rows.Count > 0)
                    {
                        detail.Rig += dtRig.Rows[0]["RigName"].ToString();
                    }
                    // Joins inspector names with ", ", e.g. rows "X" and "Y" give "X, Y" when
                    // Inspector starts null or empty.
                    for (var i = 0; i < dtInspector.Rows.Count; i++)
                    {
                        if (i <= 0)
                            detail.Inspector += dtInspector.Rows[i]["InspectorName"].ToString();
                        else
                            detail.Inspector += ", " + dtInspector.Rows[i]["InspectorName"].ToString();
                    }
                }
                return detail;
            }
            catch (Exception)
            {
                // An exception after 247 returns the partly filled detail.
                return detail;
            }
        }
    }
}
