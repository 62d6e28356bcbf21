/*
 * Maintains specimen master records on a web form: a sortable, pageable grid lists them, and popup
 * panels add, edit and delete them through the stored procedure sp_tbSpecimenMaster. Each database
 * call builds the same nine positional parameters and changes only @flag and the inputs: 1 saves,
 * 2 lists, 3 fetches one row, 4 deletes and 5 updates. After a write, output parameters 6 to 8
 * give a result code, a record id and an operation text, which go to the audit trail. Test-type
 * lists come from sp_tbTestTypeMaster, and input-type lists come from a fixed table whose item
 * text is the key stored as InputType. ViewState carries the sort direction and the specimen id
 * being edited across postbacks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Collections;
public partial class MasterForms_frmSpecimenMaster : System.Web.UI.Page
{
    /// <summary>
    /// One shared helper serves every database call on the page. Each method opens dbManager,
    /// rebuilds its parameters and then disposes it, so the calls must run one after another.
    /// </summary>
    AccessDB dbobj = new AccessDB();

    #region PreinitVariable
    /// <summary>
    /// Record id read from output parameter 7 after a save, update or delete and passed to the
    /// audit entry. It keeps its earlier value when that output is empty.
    /// </summary>
    private int newSpecimenid;
    /// <summary>
    /// Operation text read from output parameter 8 for the audit entry. It keeps its earlier value
    /// when that output is empty.
    /// </summary>
    private string stroperation = "";


    #endregion  //PreinitVariable

    #region PageEvents handling
    /// <summary>
    /// Sends users without a session to the login page. On the first request it seeds ViewState and
    /// fills the grid and all four dropdowns. Later postbacks rely on ViewState to keep those
    /// controls filled.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect with a single argument ends the current response, so nothing below
        // runs for a user who is not signed in.
        if (Session.Count == 0 || Session["UserId"] == null || Session["UserRole"] == null)
        {
            Response.Redirect("~/frmLogin.aspx");
        }
        // The data binding runs only on the first GET. Repeating it on postbacks would reset the
        // dropdowns and lose the user's selections before the click handlers read them.
        if (!this.Page.IsPostBack)
        {
            // Seeding the key with "" matters because the sortOrder getter calls ToString on this
            // entry and would throw if it were missing.
            ViewState["sortOrder"] = "";
            BindSpecimenData("", "");
            ViewState["SpecimenID"] = "";
            AddInputtype();
            EditInputtype();
            FillAddTestType();
            FillEditTestType();
        }

    }
    #endregion  //PageEvents handling

    #region user defined functions

    /// <summary>
    /// Reading this property flips the stored direction and returns the new value, so every read
    /// changes state. Starting from "", the first read returns "desc", the next "asc", then "desc"
    /// again.
    /// </summary>
    public string sortOrder
    {
        get
        {
            // Any value other than "desc" becomes "desc", including the initial "".
            if (ViewState["sortOrder"].ToString() == "desc")
                ViewState["sortOrder"] = "asc";
            else
                ViewState["sortOrder"] = "desc";

            return ViewState["sortOrder"].ToString();
        }
        set
        {
            ViewState["sortOrder"] = value;
        }
    }

    /// <summary>
    /// Fills the add-form input-type list. Each item's text is a key such as "InputType3", and its
    /// value is the comma-separated list of measurements that type needs. The change handler shows
    /// that value, and saving stores the text.
    /// </summary>
    public void AddInputtype()
    {
        Hashtable hs = new Hashtable();
        hs.Add("InputType1", "Width , ThickNess");
        hs.Add("InputType2", " Diameter");
        hs.Add("InputType3", "Inner Diameter , Outer Diameter");
        hs.Add("InputType4", "Cross sectional Area");

        hs.Add("InputType5", "Mass , Density,Length");
        hs.Add("InputType6", "Width in meters , ThickNess");
        hs.Add("InputType7", "Breadth , ThickNess , Length");
        hs.Add("InputType8", "ThickNess , Outer Diameter");
        hs.Add("InputType9", "Width, ThickNess , Corner Radius");
        hs.Add("InputType10", "Width, ThickNess , Outer Diameter");
        // A Hashtable has no set enumeration order, so the entries are routed through a sorted
        // DataView to give the list a fixed order.
        DataView dvLookUpColumns = SortHashtable(hs);


        ddladdinputtype.DataSource = dvLookUpColumns;
        // The displayed text is the key and the value is the parameter list. GetSpecimenDetails
        // later looks up an item by this text, and the change handler reads the value.
        ddladdinputtype.DataTextField = "Key";
        ddladdinputtype.DataValueField = "Value";
        ddladdinputtype.DataBind();
        // "Select" is inserted with the same text and value at index 0. The handlers treat index 0
        // as no choice.
        ddladdinputtype.Items.Insert(0, "Select");
    }

    /// <summary>
    /// Copies each hashtable entry into a two-column table of key and value and returns a view of
    /// it. The view is sorted by key so list order does not depend on the hash order.
    /// </summary>
    private DataView SortHashtable(Hashtable oHash)
    {

        DataTable oTable = new DataTable();

        oTable.Columns.Add(new System.Data.DataColumn("key")); // Index = 0
        oTable.Columns.Add(new System.Data.DataColumn("value"));// Index = 1

        DataRow dr;
        foreach (DictionaryEntry oItem in oHash)
        {
            dr = oTable.NewRow();
            dr["key"] = oItem.Key;
            dr["value"] = oItem.Value;
            oTable.Rows.Add(dr);
        }

        DataView dataView = new DataView(oTable);
        // This is a string sort, so "InputType10" comes before "InputType2". The list reads 1, 10,
        // 2, 3 and so on.
        dataView.Sort = " key ASC";

        return dataView;
    }

    /// <summary>
    /// Builds the same kind of key to parameter-list table as AddInputtype, for the edit form's
    /// input-type list. GetSpecimenDetails selects from this list by item text, so the keys must
    /// match what is stored in InputType.
    /// </summary>
    public void EditInputtype()
    {

        Hashtable hs = new Hashtable();
        hs.Add("InputType1", "Width , ThickNesss");
        hs.Add("InputType2", " Diameter");
        hs.Add("InputType3", "Inner Diameter , Outer Diameter");
        hs.Add("InputType4", "Cross sectional Area");
        hs.Add("InputType5", "Mass , Density,Length");
        hs.Add("InputType6", "Width in meters , ThickNesss");
        hs.Add("InputType7", "Breadth , ThickNess , Length");

        hs.Add("InputType8", "ThickNess , Outer Diameter");
        hs.Add("InputType9", "Width, ThickNess , Corner Radius");
        hs.Add("InputType10", "Width, ThickNess , Outer Diameter");

        DataView dvLookUpColumns = SortHashtable(hs);

        ddlupdateInputType.DataSource = dvLookUpColumns;
        ddlupdateInputType.DataTextField = "Key";
        ddlupdateInputType.DataValueField = "Value";
        ddlupdateInputType.DataBind();
        ddlupdateInputType.Items.Insert(0, "Select");

    }
    private void FillAddTestType()
    {
        try
        {
            ddlAddTestType.Items.Clear();

            DataSet dsAddTestType = new DataSet();

            dbobj.dbManager.Open();
            // The procedure expects all nine parameters in this order even when it only lists. The
            // unused inputs get placeholder values, and the three outputs are sized at 150.
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@TestCatID", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@Observation", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            // The first result table must have TestTypeNm and TestTypeId columns, because the
            // binding below uses them as text and value.
            dsAddTestType = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
            if (dsAddTestType.Tables.Count != 0)
            {
                if (dsAddTestType.Tables[0].Rows.Count > 0)
                {

                    ddlAddTestType.DataSource = dsAddTestType.Tables[0];
                    ddlAddTestType.DataTextField = "TestTypeNm";
                    ddlAddTestType.DataValueField = "TestTypeId";
                    ddlAddTestType.DataBind();
                    ddlAddTestType.Items.Insert(0, "Select");
                }
                else
                {
                    ddlAddTestType.Items.Insert(0, "Select");
                }
            }
            else
            {
                ddlAddTestType.Items.Insert(0, "Select");
            }
        }
        catch (Exception ex)
        {
        }

        finally
        {
            // Disposing here releases the helper even when the call fails. The next database
            // method has to call Open again.
            dbobj.dbManager.Dispose();
        }

    }

    /// <summary>
    /// Same query as FillAddTestType, bound to the edit form's dropdown. GetSpecimenDetails selects
    /// from it by TestTypeId value, so the value field has to stay TestTypeId.
    /// </summary>
    private void FillEditTestType()
    {
        try
        {
            ddlEditTestType.Items.Clear();

            DataSet dsEditTestType = new DataSet();

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@TestCatID", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@Observation", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dsEditTestType = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
            if (dsEditTestType.Tables.Count != 0)
            {
                if (dsEditTestType.Tables[0].Rows.Count > 0)
                {

                    ddlEditTestType.DataSource = dsEditTestType.Tables[0];
                    ddlEditTestType.DataTextField = "TestTypeNm";
                    ddlEditTestType.DataValueField = "TestTypeId";
                    ddlEditTestType.DataBind();
                    ddlEditTestType.Items.Insert(0, "Select");
                }
                else
                {
                    ddlEditTestType.Items.Insert(0, "Select");
                }
            }
            else
            {
                ddlEditTestType.Items.Insert(0, "Select");
            }
        }
        catch (Exception ex)
        {
        }

        finally
        {
            dbobj.dbManager.Dispose();
        }

    }

    private void BindSpecimenData(string sortExp, string sortDir)
    {
        try
        {
            // The grid is cleared first so that an exception in the query leaves an empty grid,
            // not stale rows.
            gdvSpecimens.DataSource = null;
            gdvSpecimens.DataBind();

            DataSet dsSpecimen = new DataSet();

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(1, "@SpecimenId", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@SpecimenNm", "temp", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@SpecimenDesc", "", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(4, "@TestType", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@InputType", "", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dsSpecimen = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecimenMaster");
            if (dsSpecimen.Tables.Count != 0)
            {
                if (dsSpecimen.Tables[0].Rows.Count > 0)
                {
                    DataView dataView = new DataView();
                    dataView = dsSpecimen.Tables[0].DefaultView;

                    // The view's sort string is built from both arguments. For example, sortExp
                    // "SpecimenNm" with sortDir "desc" gives "SpecimenNm desc". The expression
                    // must name a column of the result table.
                    if (sortExp != string.Empty)
                    {
                        dataView.Sort = string.Format("{0} {1}", sortExp, sortDir);
                    }

                    if (dataView.Table != null)
                    {
                        gdvSpecimens.Visible = true;
                        gdvSpecimens.DataSource = dataView;
                        gdvSpecimens.DataBind();
                        lblMsg.Visible = false;
                    }
                }
                else
                {
                    // With no rows, or no table at all, the grid is hidden and lblMsg is shown in
                    // its place.
                    gdvSpecimens.Visible = false;
                    lblMsg.Visible = true;
                }
            }
            else
            {
                gdvSpecimens.Visible = false;
                lblMsg.Visible = true;
            }
        }
        catch (Exception ex)
        {
        }

        finally
        {
            // This clears the ViewState entry under the key "SpecimenID". The edit flow stores and
            // reads its id under "SpecimenId".
            ViewState["SpecimenID"] = "";
            dbobj.dbManager.Dispose();
        }

    }

    private void GetSpecimenDetails(int specimenid)
    {
        try
        {
            DataSet dsSpecimen = new DataSet();

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 3, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(1, "@SpecimenId", specimenid, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@SpecimenNm", "temp", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@SpecimenDesc", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(4, "@TestType", 0, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@InputType", "", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dsSpecimen = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecimenMaster");
            // If there is no table or no row, the popup's fields keep whatever they held before.
            if (dsSpecimen.Tables.Count != 0 && dsSpecimen.Tables[0].Rows.Count != 0)
            {
                txtUpdateSpecimenNm.Text = Convert.ToString(dsSpecimen.Tables[0].Rows[0]["SpecimenNm"]).Trim();
                // IndexOf returns -1 when FindByValue finds no item, for example when a stored
                // TestType is not in the list.
                ddlEditTestType.SelectedIndex = ddlEditTestType.Items.IndexOf(ddlEditTestType.Items.FindByValue(Convert.ToString(dsSpecimen.Tables[0].Rows[0]["TestType"]).Trim()));
                txtUpdateSpecimenDesc.Text = Convert.ToString(dsSpecimen.Tables[0].Rows[0]["SpecimenDesc"]).Trim();
                // InputType holds the item text, such as "InputType3", so the match uses
                // FindByText, not FindByValue.
                ddlupdateInputType.SelectedIndex = ddlupdateInputType.Items.IndexOf(ddlupdateInputType.Items.FindByText(Convert.ToString(dsSpecimen.Tables[0].Rows[0]["InputType"]).Trim()));

                // The parameter hint is refreshed only for a real input type. A "Select" match
                // leaves the earlier hint in place.
                if (ddlupdateInputType.SelectedItem.Text != "Select")
                {

                    string strparameters = getPara(ddlupdateInputType.SelectedItem.Text);

                    // getPara maps the key to its measurements, and each comma becomes a line
                    // break. For example, "InputType3" gives "Inner Diameter <br> Outer Diameter".
                    tdupdateInputType.InnerHtml = strparameters.Replace(",", "<br>");
                }

                // Asks the update panel holding the edit form to re-render, so the filled fields
                // reach the browser in the partial postback.
                upUpdateSpecimen.Update();
            }
        }
        catch (Exception ex)
        {
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }


    /// <summary>
    /// Maps an input-type key to its comma-separated measurement names. Any text not listed,
    /// including "Select", gives an empty string.
    /// </summary>
    public string getPara(string strinput)
    {
        string strretrun = "";
        switch (strinput)
        {
            case "InputType1":
                strretrun = "Width , ThickNess";
                break;
            case "InputType2":
                strretrun = "Diameter";
                break;
            case "InputType3":
                strretrun = "Inner Diameter , Outer Diameter";
                break;
            case "InputType4":
                strretrun = "Cross sectional Area";
                break;
            case "InputType5":
                strretrun = "Mass , Density, Length";
                break;
            case "InputType6":
                strretrun = "Width in meters , ThickNess";
                break;
            case "InputType7":
                strretrun = "Breadth , ThickNess , Length";
                break;
            case "InputType8":
                strretrun = "ThickNess , Outer Diameter";
                break;
            case "InputType9":
                strretrun = "Width, ThickNess , Corner Radius";
                break;
            case "InputType10":
                strretrun = "Width, ThickNess , Outer Diameter";
                break;

            default:
                break;
        }
        // The result is only text for display. GetSpecimenDetails turns its commas into line
        // breaks.
        return strretrun;
    }

    #endregion  //user defined functions

    #region gridview event handeling

    /// <summary>
    /// Moves the grid to the requested page and reloads the data.
    /// </summary>
    protected void gdvSpecimens_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gdvSpecimens.PageIndex = e.NewPageIndex;
        // The sort expression is empty here, so the direction has no effect on the rows. Reading
        // sortOrder still flips the stored direction.
        BindSpecimenData("", sortOrder);
    }
    /// <summary>
    /// Handles the grid's "View" command, whose argument is the specimen id. The id is kept for the
    /// later update, the popup is filled, and then it is shown.
    /// </summary>
    protected void gdvSpecimens_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName.Trim() == "View")
        {
            int specimenId = Convert.ToInt32(e.CommandArgument);
            // Stored as a string, because fnUpdateSpecimen converts ViewState["SpecimenId"] back
            // to an int when it saves.
            ViewState["SpecimenId"] = Convert.ToString(specimenId);
            GetSpecimenDetails(specimenId);
            mdlPopupUpdateSpecimen.Show();
        }
    }
    /// <summary>
    /// Sorts by the clicked column. The direction comes from sortOrder, so repeated sorts
    /// alternate: "desc" on the first sort after load, then "asc".
    /// </summary>
    protected void gdvSpecimens_Sorting(object sender, GridViewSortEventArgs e)
    {
        BindSpecimenData(e.SortExpression, sortOrder);
    }
    /// <summary>
    /// Wires each data row's checkbox to the client function ChildClick and passes the header
    /// checkbox's client id, so a change in a row can update the select-all box.
    /// </summary>
    protected void gdvSpecimens_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // RowState is compared by equality, so only rows whose state is exactly Normal or
            // Alternate get the handler.
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
                CheckBox chkSpecimen = (CheckBox)e.Row.Cells[1].FindControl("Chk");
                CheckBox chkAll = (CheckBox)gdvSpecimens.HeaderRow.FindControl("ChkAll");
                // The handler needs the header row to exist when data rows are created, because
                // chkAll is read from gdvSpecimens.HeaderRow.
                chkSpecimen.Attributes["onclick"] = string.Format("javascript:ChildClick(this,'{0}');", chkAll.ClientID);
            }
        }
    }

    #endregion

    #region Update Panel button event handeling
    private void fnUpdateSpecimen()
    {
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 5, ParameterDirection.Input, 0);
            // The id comes from the View command. Convert.ToInt32 turns an empty string into 0
            // only if it is null, so "" here throws and ends in the "Record Not Updated" alert.
            dbobj.dbManager.AddParameters(1, "@SpecimenId", Convert.ToInt32(ViewState["SpecimenId"]), ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@SpecimenNm", txtUpdateSpecimenNm.Text, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@SpecimenDesc", txtUpdateSpecimenDesc.Text, ParameterDirection.Input, 0);
            // The chosen test type is sent, or test type 2 while "Select" (index 0) is chosen.
            dbobj.dbManager.AddParameters(4, "@TestType", ddlEditTestType.SelectedIndex > 0 ? Convert.ToInt32(ddlEditTestType.SelectedValue) : 2, ParameterDirection.Input, 0);
            // The item text, such as "InputType3", is sent, not the parameter list.
            // GetSpecimenDetails depends on this when it matches by text.
            dbobj.dbManager.AddParameters(5, "@InputType", ddlupdateInputType.SelectedItem.Text, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbSpecimenMaster");

            string strMessage = string.Empty;
            string script = string.Empty;

            // Output parameters are read by position, so the order of the nine AddParameters calls
            // has to stay fixed.
            if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")
            {
                // Id and operation text are copied only when non-blank. Otherwise the fields keep
                // their earlier values and go to Insert_AuditData as they are.
                if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                {
                    newSpecimenid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());
                }
                if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                {
                    stroperation = dbobj.dbManager.Parameters[8].Value.ToString().Trim();
                }

                //AuditTrail
                clsFunction objFunction = new clsFunction();
                // The audit time is a two-digit-year text with minute precision, taken from the
                // server's local clock.
                string audittime = DateTime.Now.ToString("MM/dd/yy HH:mm");
                objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), audittime, Convert.ToInt32(clsFunction.eActionCategory.SpecimenUpdate), newSpecimenid, stroperation, Convert.ToInt32(clsFunction.eActionComment.SpecimenUpdated), "Received"); //"Recived" status = 0 because many types of status formaster unit so we are passing Recived status directly
                
                // The stored id is cleared after a successful update so that a later update cannot
                // reuse it.
                ViewState["SpecimenId"] = "";
                pnlUpdateSpecimen.Style.Add("display", "none");
                pnlUSpecimen.Style.Add("display", "none");

                strMessage = "Record Updated Successfully. ";
                script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
                BindSpecimenData("", sortOrder);
            }
            else if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "2")
            {
                // A ResultId of "2" hides the panels and reports a duplicate without rebinding the
                // grid. Any other code gets no message.
                pnlUpdateSpecimen.Style.Add("display", "none");
                pnlSpecimen.Style.Add("display", "none");

                strMessage = "TestType Already Exist! ";
                script = "<script language=\"javascript\">alert('" + strMessage + "');</script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
            }

            // An empty display value restores the buttons after either outcome. This line is
            // skipped when an exception is thrown.
            btnUpdateCancel.Style.Add("Display", "");
            btnUpdateSpecimen.Style.Add("Display", "");
        }
        catch (Exception ex)
        {
            // Any failure, including a bad stored id or a failed cast of the selected test type,
            // shows only this generic alert.
            string strMessage = "Record Not Updated. ";
            string script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
        }

        finally
        {
            // The text boxes are cleared even after a failed update, so the user's edits are lost.
            txtUpdateSpecimenNm.Text = string.Empty;
            txtUpdateSpecimenDesc.Text = string.Empty;
            dbobj.dbManager.Dispose();
        }

    }

    protected void btnUpdateSpecimen_Click(object sender, EventArgs e)
    {
        fnUpdateSpecimen();
    }

    private void fnSaveSpecimen()
    {
        string strMessage = string.Empty;
        string script = string.Empty;

        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input, 0);
            // Zero is passed as the id for a new record. The stored procedure returns the new id
            // in output parameter 7, which is then audited.
            dbobj.dbManager.AddParameters(1, "@SpecimenId", "0", ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(2, "@SpecimenNm", txtSpecimenNm.Text, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(3, "@SpecimenDesc", txtSpecimenDesc.Text, ParameterDirection.Input, 0);
            // The chosen test type is sent, or test type 2 while "Select" (index 0) is chosen.
            dbobj.dbManager.AddParameters(4, "@TestType", ddlAddTestType.SelectedIndex > 0 ? Convert.ToInt32(ddlAddTestType.SelectedValue) : 2, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(5, "@InputType", ddladdinputtype.SelectedItem.Text, ParameterDirection.Input, 0);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbSpecimenMaster");

            // ResultId "1" means the record was saved. Deletion uses "0" for success.
            if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")
            {
                if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                {
                    newSpecimenid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());
                }
                if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                {
                    stroperation = dbobj.dbManager.Parameters[8].Value.ToString().Trim();
                }

                //AuditTrail
                clsFunction objFunction = new clsFunction();
                string audittime = DateTime.Now.ToString("MM/dd/yy HH:mm");
                objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), audittime, Convert.ToInt32(clsFunction.eActionCategory.SpecimenAdd), newSpecimenid, stroperation, Convert.ToInt32(clsFunction.eActionComment.SpecimenSaved), "Received"); //"Recived" status = 0 because many types of status formaster unit so we are passing Recived status directly

                
                pnlNewSpecimen.Style.Add("display", "none");
                pnlUpdateSpecimen.Style.Add("display", "none");
                strMessage = "Record Saved Successfully. ";
                script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
                BindSpecimenData("", sortOrder);

            }
            else if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "2")
            {
                pnlNewSpecimen.Style.Add("display", "none");
                pnlUpdateSpecimen.Style.Add("display", "none");

                strMessage = "TestType Already Exist! ";
                script = "<script language=\"javascript\">alert('" + strMessage + "');</script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
            }

            // This rebind runs after either result code. It is followed by a further rebind in
            // finally, and each one flips the stored sort direction.
            BindSpecimenData("", sortOrder);
            btnCancel.Style.Add("Display", "");
            btnSaveSpecimen.Style.Add("Display", "");

        }
        catch (Exception ex)
        {
            strMessage = "Record Not Saved. ";
            script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
        }

        finally
        {
            // The finally block rebinds and clears the inputs even after an exception.
            // BindSpecimenData opens and disposes the helper itself.
            BindSpecimenData("", sortOrder);
            txtSpecimenNm.Text = string.Empty;
            txtSpecimenDesc.Text = string.Empty;
           
        }
    }

    protected void btnSaveSpecimen_Click(object sender, EventArgs e)
    {
        fnSaveSpecimen();
    }
    #endregion

    #region Page Panel button event handeling
    protected void btnDeleteSpecimen_Click(object sender, EventArgs e)
    {
        CheckBox chk;
        int intSpecimenId = 0;
        string specimenName = "";
        string strMessage = string.Empty;
        string script = string.Empty;

        // Each row is sent on its own, so a failure on one row does not stop the rest.
        foreach (GridViewRow gRow in gdvSpecimens.Rows)
        {
            chk = (CheckBox)gRow.FindControl("Chk");
            if (chk.Checked)
            {
                // DataKeys supplies the specimen id for the row, so the grid's DataKeyNames must
                // name the id column.
                intSpecimenId = Convert.ToInt32(gdvSpecimens.DataKeys[gRow.RowIndex].Value.ToString());

                try
                {
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    // Only the id matters for a delete. The other inputs are placeholders so that
                    // the parameter positions stay the same.
                    dbobj.dbManager.AddParameters(0, "@flag", 4, ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(1, "@SpecimenId", intSpecimenId, ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(2, "@SpecimenNm", "", ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(3, "@SpecimenDesc", "", ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(4, "@TestType", 0, ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(5, "@InputType", "", ParameterDirection.Input, 0);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbSpecimenMaster");
                    // "0" is the success code for a delete, unlike the "1" used by save and
                    // update.
                    if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "0")
                    {
                        if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                        {
                            newSpecimenid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());
                        }
                        if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                        {
                            stroperation = dbobj.dbManager.Parameters[8].Value.ToString().Trim();
                        }

                        //AuditTrail
                        clsFunction objFunction = new clsFunction();
                        string audittime = DateTime.Now.ToString("MM/dd/yy HH:mm");
                        objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), audittime, Convert.ToInt32(clsFunction.eActionCategory.SpecimenDelete), newSpecimenid, stroperation, Convert.ToInt32(clsFunction.eActionComment.SpecimenDeleted), "Received"); //"Recived" status = 0 because many types of status formaster unit so we are passing Recived status directly
                    
                    }
                    else if (specimenName == "")
                    {
                        // The first failed row starts the list and later ones are appended with a
                        // comma. For example, rows "A" then "B" give "A,B".
                        specimenName = ((LinkButton)gRow.FindControl("lnkbtnSpecimenName")).Text;
                    }
                    else
                    {
                        specimenName = specimenName + "," + ((LinkButton)gRow.FindControl("lnkbtnSpecimenName")).Text;
                    }
                }
                catch (Exception ex)
                {
                    // Startup scripts with the same type and key count as duplicates, so once this
                    // alert is registered the summary alert after the loop with the key
                    // "UserMessage" does not replace it.
                    strMessage = "Can not delete this Specimenegory. Because it is in use.";
                    script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
                    ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
                }
            }
        }

        // An empty list gives the success message, including when no row was checked at all.
        if (specimenName == "")
        {
            strMessage = "Record Deleted Successfully. ";
        }
        else
        {
            // The names are JavaScript-encoded because they go inside the single-quoted alert
            // string.
            strMessage = "Cannot Delete " + HttpUtility.JavaScriptStringEncode(specimenName) + " Because It is in used";
        }
        // A single alert covers the whole batch, and the grid is then reloaded to drop the deleted
        // rows.
        script = "<script language=\"javascript\">alert('" + strMessage + "'); </script>";
        ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", script, false);
        BindSpecimenData("", sortOrder);
    }

    #endregion

    /// <summary>
    /// Shows the measurements for the chosen add-form input type. The item's value already holds
    /// the list, so getPara is not needed.
    /// </summary>
    protected void ddladdinputtype_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Choosing "Select" at index 0 leaves the earlier hint on screen.
        if (ddladdinputtype.SelectedIndex > 0)
        {
            string strparameters = ddladdinputtype.SelectedValue;
           

            // Commas become line breaks. For example, "Width , ThickNess" becomes "Width <br>
            // ThickNess".
            tdinputtype.InnerHtml = strparameters.Replace(",", "<br>");
             

        }

    }
    /// <summary>
    /// Does the same for the edit form's input-type list. Index 0 ("Select") leaves the current
    /// hint unchanged.
    /// </summary>
    protected void ddlupdateInputType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlupdateInputType.SelectedIndex > 0)
        {
            string strparameters = ddlupdateInputType.SelectedValue;


            tdupdateInputType.InnerHtml = strparameters.Replace(",", "<br>");

        }
    }
}
