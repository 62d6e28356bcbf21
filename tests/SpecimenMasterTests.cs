/*
 * Drives the specimen master page over HTTP, as a browser would, and checks both the returned HTML
 * and the database. xUnit builds a new instance for each test, so the constructor empties the
 * tables and the cookie container starts with no session before every test. SignIn, Open, Add and
 * Post all end in page holding the latest response. Send copies that page's double-underscore
 * hidden fields into the next form and overlays the given name and value pairs. Names, Target,
 * Tick, Alert, Cell, Options and Selected read results back out of page with regular expressions.
 */
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

/// <summary>
/// Does each job of the specimen master on the site that start.sh serves, as a browser would: every
/// click is a Web Forms postback built from the page's own hidden fields. Each test starts from
/// empty specimen and audit tables.
/// </summary>
public class SpecimenMasterTests
{
    const string Database = "Server=localhost;Database=lims;User ID=lims;Password=lims";
    /// <summary>
    /// Counts the server connections of user lims; the update test compares this count before and
    /// after its refused updates.
    /// </summary>
    const string Connections = "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE USER = 'lims'";
    /// <summary>
    /// The cookie container keeps the session cookie from SignIn for later requests in the same
    /// test.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    {
        BaseAddress = new Uri("http://127.0.0.1:8080/")
    };
    /// <summary>
    /// Holds the latest response HTML; Send takes its hidden fields from here, so each Post must
    /// follow a load of the same page.
    /// </summary>
    string page = "";

    public SpecimenMasterTests()
    {
        // Audit rows are deleted before specimen rows, and both statements go in one round trip.
        Sql("DELETE FROM tbAuditTrail; DELETE FROM tbSpecimenMaster");
    }

    [Fact]
    public void PageWithoutSessionSendsToSignIn()
    {
        // HttpClient follows the redirect, so the final request's path shows where the page sent
        // the browser.
        HttpResponseMessage response = client.GetAsync("frmSpecimenMaster.aspx").Result;
        Assert.Equal("/frmLogin.aspx", response.RequestMessage.RequestUri.AbsolutePath);
        SignIn();
        Assert.Contains("Specimen List", page);
    }

    [Fact]
    public void ListShowsSpecimensOrNoRecordsLabel()
    {
        SignIn();
        Assert.Contains("No records found.", page);
        // When there are no rows the grid is not rendered at all, only the label.
        Assert.DoesNotContain("id=\"gdvSpecimens\"", page);
        Add("Rod");
        Add("Bar");
        Open();
        Assert.Equal(new[] { "Rod", "Bar" }, Names());
        Assert.DoesNotContain("No records found.", page);
    }

    [Fact]
    public void SortingByNameOrdersAndSecondClickReverses()
    {
        SignIn();
        Add("B");
        Add("C");
        Add("A");
        Open();
        // The first sort click gives descending order (C, B, A) after the unsorted insertion
        // order; the second click reverses it.
        Post("__EVENTTARGET", "gdvSpecimens", "__EVENTARGUMENT", "Sort$SpecimenNm");
        Assert.Equal(new[] { "C", "B", "A" }, Names());
        Post("__EVENTTARGET", "gdvSpecimens", "__EVENTARGUMENT", "Sort$SpecimenNm");
        Assert.Equal(new[] { "A", "B", "C" }, Names());
    }

    [Fact]
    public void PagerShowsSecondPage()
    {
        SignIn();
        // Zero-padded names S01 to S11 make 11 rows; with 10 per page, S11 is left alone on page
        // 2.
        for (int i = 1; i <= 11; i++)
            Add("S" + i.ToString("00"));
        Open();
        Assert.Equal(10, Names().Length);
        Post("__EVENTTARGET", "gdvSpecimens", "__EVENTARGUMENT", "Page$2");
        Assert.Equal(new[] { "S11" }, Names());
    }

    [Fact]
    public void AddSavesWithAuditAndRefusesExistingNameOrTooLongText()
    {
        SignIn();
        Add("Plate", "Cross sectional Area", "3");
        Assert.Equal("Record Saved Successfully.", Alert());
        Assert.Contains("<td>Impact</td><td>InputType4</td>", page);
        Assert.Equal(new[] { "Plate" }, Names());
        object id = Sql("SELECT SpecimenId FROM tbSpecimenMaster");
        // The fields in order are: user 7 from SignIn, a time in two-digit groups, category 1, the
        // new id, the table name, comment 1 and the status.
        Assert.Matches(@"^7,\d\d/\d\d/\d\d \d\d:\d\d,1," + id + ",tbSpecimenMaster,1,Received$", Audit());

        Add("Plate");
        Assert.Equal("TestType Already Exist!", Alert());
        Assert.Equal(new[] { "Plate" }, Names());
        // The refused duplicate must not add an audit row.
        Assert.Equal(1L, Sql("SELECT COUNT(*) FROM tbAuditTrail"));

        // A 501-character description makes the save fail, and no second row appears.
        Post("txtSpecimenNm", "Sheet", "txtSpecimenDesc", new string('x', 501), "btnSaveSpecimen", "Save");
        Assert.Equal("Record Not Saved.", Alert());
        Assert.Equal(new[] { "Plate" }, Names());
    }

    [Fact]
    public void ClickingNameFillsEditPopup()
    {
        SignIn();
        // This is captured before the edit popup is filled, so that filling it is shown to leave
        // the list's options unchanged.
        string inputTypes = Options("ddlupdateInputType");
        Add("Tube", "Inner Diameter , Outer Diameter", "3");
        // Posting only the link's __doPostBack target is the same as clicking the specimen's name.
        Post("__EVENTTARGET", Target("Tube"));
        Assert.Contains("value=\"Tube\" name=\"txtUpdateSpecimenNm\"", page);
        Assert.Contains("Tube desc</textarea>", page);
        Assert.Equal("Inner Diameter <br> Outer Diameter", Cell("tdupdateInputType"));
        Assert.Equal(inputTypes, Options("ddlupdateInputType"));
        Assert.Equal("InputType3", Selected("ddlupdateInputType"));
        Assert.Equal("Impact", Selected("ddlEditTestType"));
    }

    [Fact]
    public void UpdateWritesWithAuditAndRefusesNameOfAnotherOrTooLongText()
    {
        SignIn();
        Add("A");
        Add("B");
        object id = Sql("SELECT SpecimenId FROM tbSpecimenMaster WHERE SpecimenNm = 'A'");
        Post("__EVENTTARGET", Target("A"));
        Post("txtUpdateSpecimenNm", "A2", "txtUpdateSpecimenDesc", "changed", "ddlEditTestType", "4", "btnUpdateSpecimen", "Update");
        Assert.Equal("Record Updated Successfully.", Alert());
        Assert.Equal(new[] { "A2", "B" }, Names());
        Assert.Contains("<td>changed</td><td>Hardness</td>", page);
        // Only the category 2 row is read, because the save earlier also wrote one.
        Assert.Matches(",2," + id + ",tbSpecimenMaster,2,Received$", Audit("ActionCategory = 2"));

        // Refused and failed updates give their connection back: three kept ones would need a new one.
        object connections = Sql(Connections);
        Post("__EVENTTARGET", Target("A2"));
        // B belongs to the other record, so this rename is refused.
        Post("txtUpdateSpecimenNm", "B", "txtUpdateSpecimenDesc", "changed", "btnUpdateSpecimen", "Update");
        Assert.Equal("TestType Already Exist!", Alert());
        Post("__EVENTTARGET", Target("A2"));
        Post("txtUpdateSpecimenNm", "B", "txtUpdateSpecimenDesc", "changed", "btnUpdateSpecimen", "Update");
        Post("__EVENTTARGET", Target("A2"));
        Post("txtUpdateSpecimenNm", "A3", "txtUpdateSpecimenDesc", new string('x', 501), "btnUpdateSpecimen", "Update");
        Assert.Equal("Record Not Updated.", Alert());
        // Uses <= because other connections of the same user may close in the meantime.
        Assert.True((long)Sql(Connections) <= (long)connections);
        Open();
        Assert.Equal(new[] { "A2", "B" }, Names());
    }

    [Fact]
    public void DeleteRemovesTickedRowsWithAuditAndKeepsReferencedOnes()
    {
        SignIn();
        Add("A");
        Add("B");
        Add("C");
        object id = Sql("SELECT SpecimenId FROM tbSpecimenMaster WHERE SpecimenNm = 'A'");
        // Tick gives the name of the row's checkbox; "on" is the value a browser posts for a
        // ticked box.
        Post(Tick("A"), "on", "btnDeleteSpecimen", "Delete");
        Assert.Equal("Record Deleted Successfully.", Alert());
        Assert.Equal(new[] { "B", "C" }, Names());
        Assert.Matches(",3," + id + ",tbSpecimenMaster,3,Received$", Audit("ActionCategory = 3"));

        // No page makes a row that uses a specimen, so the test makes one.
        Sql("CREATE TABLE tbSpecimenUse (SpecimenId INT REFERENCES tbSpecimenMaster (SpecimenId));" +
            "INSERT INTO tbSpecimenUse SELECT SpecimenId FROM tbSpecimenMaster WHERE SpecimenNm = 'B'");
        // finally drops the table even when an assertion fails, so later tests don't meet it.
        try
        {
            Post(Tick("B"), "on", Tick("C"), "on", "btnDeleteSpecimen", "Delete");
            Assert.Equal("Cannot Delete B Because It is in used", Alert());
            Assert.Equal(new[] { "B" }, Names());
            // Only C's deletion is audited: A earlier and C now make two rows, and B makes none.
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM tbAuditTrail WHERE ActionCategory = 3"));
        }
        finally
        {
            Sql("DROP TABLE tbSpecimenUse");
        }
    }

    [Fact]
    public void InputTypeShowsMeasurementsPerLineAndSelectKeepsThem()
    {
        SignIn();
        // Naming the list in __EVENTTARGET imitates its auto-postback when the choice changes.
        Post("__EVENTTARGET", "ddladdinputtype", "ddladdinputtype", "Inner Diameter , Outer Diameter");
        Assert.Equal("Inner Diameter <br> Outer Diameter", Cell("tdinputtype"));
        Post("__EVENTTARGET", "ddladdinputtype", "ddladdinputtype", "Select");
        Assert.Equal("Inner Diameter <br> Outer Diameter", Cell("tdinputtype"));

        Post("__EVENTTARGET", "ddlupdateInputType", "ddlupdateInputType", "Mass , Density,Length");
        // Only the commas become <br>, and the spaces around them stay: "Mass , Density,Length"
        // gives "Mass <br> Density<br>Length".
        Assert.Equal("Mass <br> Density<br>Length", Cell("tdupdateInputType"));
        Post("__EVENTTARGET", "ddlupdateInputType", "ddlupdateInputType", "Select");
        Assert.Equal("Mass <br> Density<br>Length", Cell("tdupdateInputType"));
    }

    [Fact]
    public void BothTestTypeListsHoldDatabaseTestTypes()
    {
        SignIn();
        // Expected text is the placeholder "Select" and then the names in TestTypeId order, joined
        // with commas as Options joins them.
        string testTypes = "Select," + Sql("SELECT GROUP_CONCAT(TestTypeNm ORDER BY TestTypeId) FROM tbTestTypeMaster");
        Assert.Equal(testTypes, Options("ddlAddTestType"));
        Assert.Equal(testTypes, Options("ddlEditTestType"));
    }

    /// <summary>
    /// Opens a new connection for each call and closes it when done; it returns the first column of
    /// the first row, so COUNT comes back as a long.
    /// </summary>
    static object Sql(string sql)
    {
        using (MySqlConnection connection = new MySqlConnection(Database))
        {
            connection.Open();
            return new MySqlCommand(sql, connection).ExecuteScalar();
        }
    }

    /// <summary>
    /// The default "1" matches every row, so callers whose table holds more than one row pass a
    /// filter.
    /// </summary>
    static string Audit(string where = "1")
    {
        return (string)Sql("SELECT CONCAT_WS(',', UserId, AuditTime, ActionCategory, RecordId, Operation, ActionComment, Status) FROM tbAuditTrail WHERE " + where);
    }

    void SignIn()
    {
        // Loads the login page first, so Send has that page's hidden fields.
        page = client.GetStringAsync("frmLogin.aspx").Result;
        Send("frmLogin.aspx", "txtUserId", "7", "btnLogin", "Sign in");
    }

    void Open()
    {
        page = client.GetStringAsync("frmSpecimenMaster.aspx").Result;
    }

    /// <summary>
    /// The "Select" defaults leave both lists at their placeholder.
    /// </summary>
    void Add(string name, string inputType = "Select", string testType = "Select")
    {
        Post("txtSpecimenNm", name, "txtSpecimenDesc", name + " desc", "ddladdinputtype", inputType, "ddlAddTestType", testType, "btnSaveSpecimen", "Save");
    }

    void Post(params string[] fields)
    {
        Send("frmSpecimenMaster.aspx", fields);
    }

    /// <summary>
    /// Posts the page's hidden fields with the given names and values, as the browser's form would.
    /// </summary>
    void Send(string url, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Matches only inputs whose name and id both start with __ and whose value attribute
        // follows in that order.
        foreach (Match hidden in Regex.Matches(page, "name=\"(__\\w+)\" id=\"__\\w+\" value=\"([^\"]*)\""))
            form[hidden.Groups[1].Value] = hidden.Groups[2].Value;
        // Fields come in name/value pairs; a given name replaces a hidden field with the same
        // name.
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        page = client.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    string[] Names()
    {
        // Returns the link text of each row's name link, in page order.
        return Regex.Matches(page, "lnkbtnSpecimenName_\\d+\" href=\"[^\"]*\">([^<]*)</a>").Select(m => m.Groups[1].Value).ToArray();
    }

    string Target(string name)
    {
        // &#39; is the HTML-encoded apostrophe around the postback arguments; name goes into the
        // pattern unescaped.
        return Regex.Match(page, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + name + "</a>").Groups[1].Value;
    }

    string Tick(string name)
    {
        // Each row's checkbox ID is its name link's ID with Chk in place of lnkbtnSpecimenName.
        return Target(name).Replace("lnkbtnSpecimenName", "Chk");
    }

    string Alert()
    {
        // Reads the first alert('...') in the page, or an empty string when there is none.
        return Regex.Match(page, "alert\\('([^']*)'\\)").Groups[1].Value.Trim();
    }

    string Cell(string id)
    {
        // The lazy match stops at the first </td>, so markup inside the cell, such as <br>, is
        // kept.
        return Regex.Match(page, "id=\"" + id + "\">(.*?)</td>").Groups[1].Value;
    }

    string Options(string list)
    {
        // Singleline lets .*? run across lines up to this list's own closing tag.
        string select = Regex.Match(page, "name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value;
        return string.Join(",", Regex.Matches(select, ">([^<]*)</option>").Select(m => m.Groups[1].Value));
    }

    string Selected(string list)
    {
        string select = Regex.Match(page, "name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value;
        // Returns the text of the option marked as selected, or empty when none is marked.
        return Regex.Match(select, "selected=\"selected\"[^>]*>([^<]*)<").Groups[1].Value;
    }
}
