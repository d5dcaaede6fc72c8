/*
 * Drives the running site over HTTP and checks both its pages and the crm MySQL tables. Browser
 * keeps cookies, so the session lasts, along with the last page's HTML and URL. It replays
 * postbacks by resending that page's hidden inputs plus the given fields. Each test starts from
 * empty customer, job and audit tables and seeds rows by direct SQL. It then signs in as admin and
 * posts clicks, sort and page events, asserting the names shown, alerts, panel visibility, stored
 * rows and audit entries.
 */
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

public class Browser
{
    /// <summary>
    /// HttpClient follows redirects by default, and the cookie container carries the session cookie
    /// across them.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    /// <summary>
    /// Held HTML-decoded, so assertions and regexes compare plain characters, not entities.
    /// </summary>
    public string Html = "";
    public Uri Url;

    public async Task Open(string path) => await Read(await http.GetAsync(path));

    public async Task Post(params string[] fields)
    {
        // Only hidden inputs written as type, name, id, value are picked up. Visible fields are
        // not carried over, so a post sends just the hidden state and the caller's pairs.
        var form = Regex.Matches(Html, "<input type=\"hidden\" name=\"(.*?)\" id=\".*?\" value=\"(.*?)\"").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        // Fields alternate name and value; a pair overwrites a hidden field of that name. An odd
        // count throws IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        // Posts to the current page's URL, as a form postback does.
        await Read(await http.PostAsync(Url, new FormUrlEncodedContent(form)));
    }

    async Task Read(HttpResponseMessage response)
    {
        // After redirects the response's request is the final one, so Url shows where the redirect
        // ended.
        Url = response.RequestMessage.RequestUri;
        Html = WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }

    public async Task SignIn(string password = "admin")
    {
        // Unsigned, this page redirects to sign-in, so the post below lands on the login form and,
        // on success, is redirected back.
        await Open(SiteTests.CustomerMaster);
        await Post("txtUserName", "admin", "txtPassword", password, "btnLogin", "Sign In");
    }

    /// <summary>
    /// Takes the text of each name link in page order, from just after its postback call to the
    /// next tag.
    /// </summary>
    public string[] Names() => Regex.Matches(Html, @"lnkName',''\)"">(.*?)<").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Returns the grid row's naming prefix, ending in $, for a name; callers append lnkName or
    /// Chk. An unknown name gives an empty string.
    /// </summary>
    public string Row(string name) => Regex.Match(Html, @"(gdvUserList\$\w+\$)lnkName',''\)"">" + name + "<").Groups[1].Value;
}

public class SiteTests
{
    public const string CustomerMaster = "MasterForms/frmCustomerMaster.aspx";
    readonly Browser site = new Browser();

    /// <summary>
    /// xUnit makes a new instance per test, so every test starts with empty customer, job and audit
    /// tables while tbUserMaster keeps the admin login.
    /// </summary>
    public SiteTests() => Sql("DELETE FROM tbCustMaster; DELETE FROM tbJob; DELETE FROM tbAuditTrail");

    static object Sql(string sql)
    {
        using var connection = new MySqlConnection("Server=127.0.0.1;Database=crm;User ID=crm;Password=crm");
        connection.Open();
        return new MySqlCommand(sql, connection).ExecuteScalar();
    }

    /// <summary>
    /// The INSERT yields no result set, so ExecuteScalar returns the SELECT's new id; Add("Acme")
    /// also stores the address "At Acme".
    /// </summary>
    static int Add(string name) => Convert.ToInt32(Sql($"INSERT INTO tbCustMaster (CustNm, CustAddress) VALUES ('{name}', 'At {name}'); SELECT LAST_INSERT_ID()"));

    /// <summary>
    /// Category and comment codes match: 0 add, 1 update, 2 delete. Exactly one row must match user
    /// 1, the record, tbCustMaster and a time within the last two minutes.
    /// </summary>
    static bool Audited(int category, int id) => (long)Sql($"SELECT COUNT(*) FROM tbAuditTrail WHERE UserID = 1 AND ActionCategory = {category} AND ActionComment = {category} AND RecordID = {id} AND TableName = 'tbCustMaster' AND STR_TO_DATE(AuditDateTime, '%m/%d/%y %H:%i') BETWEEN NOW() - INTERVAL 2 MINUTE AND NOW()") == 1;

    /// <summary>
    /// CONCAT_WS skips NULL columns, so an unset field drops out instead of leaving an empty slot.
    /// </summary>
    static string Customer(int id) => (string)Sql($"SELECT CONCAT_WS('|', CustNm, CustAddress, CustPhone, CustEmail, CustContactPerson) FROM tbCustMaster WHERE CustID = {id}");

    /// <summary>
    /// Clicking a name link posts back with __EVENTTARGET set to that link's unique id.
    /// </summary>
    Task View(string name) => site.Post("__EVENTTARGET", site.Row(name) + "lnkName");

    [Fact]
    public async Task CustomerMasterWithoutSessionGoesToSignIn()
    {
        await site.Open(CustomerMaster);
        Assert.Equal("/frmLogin.aspx", site.Url.AbsolutePath);
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        await site.SignIn("Admin");
        Assert.Contains("Invalid User Name or Password.", site.Html);
        await site.Open(CustomerMaster);
        Assert.Equal("/frmLogin.aspx", site.Url.AbsolutePath);
    }

    [Fact]
    public async Task SignInOpensCustomerMaster()
    {
        await site.SignIn();
        Assert.Equal("/" + CustomerMaster, site.Url.AbsolutePath);
        Assert.Contains("<h2>Customer Master</h2>", site.Html);
        // No admin row may keep the typed password as plain text.
        Assert.Equal(0L, Sql("SELECT COUNT(*) FROM tbUserMaster WHERE Password = 'admin'"));
    }

    [Fact]
    public async Task ListShowsCustomersOrEmptyMessage()
    {
        await site.SignIn();
        Assert.Contains("No Record Found", site.Html);
        Add("Acme");
        await site.Open(CustomerMaster);
        Assert.Equal(new[] { "Acme" }, site.Names());
        Assert.DoesNotContain("No Record Found", site.Html);
    }

    [Fact]
    public async Task AddSavesCustomerAndRefusesDuplicate()
    {
        await site.SignIn();
        await site.Post("btnAddUser", "Add Customer");
        // The add panel is rendered hidden and shows only after the Add Customer postback.
        Assert.Contains("<div id=\"pnlAddUser\" style=\"display:block;\">", site.Html);
        string[] form = { "txtName", "Acme", "txtAddress", "1 Road", "txtPhoneNo", "555", "txtUserName", "a@acme.com", "txtCustContactPerson", "Ann", "btnSaveUser", "Save" };
        await site.Post(form);
        Assert.Contains("alert('New Record Saved Successfully. ')", site.Html);
        Assert.Equal(new[] { "Acme" }, site.Names());
        int id = Convert.ToInt32(Sql("SELECT CustID FROM tbCustMaster"));
        Assert.Equal("Acme|1 Road|555|a@acme.com|Ann", Customer(id));
        Assert.True(Audited(0, id));
        // Posting the same customer again must be refused and leave one row.
        await site.Post(form);
        Assert.Contains("alert('Record Already Exists. ')", site.Html);
        Assert.Equal(1L, Sql("SELECT COUNT(*) FROM tbCustMaster"));
    }

    [Fact]
    public async Task ViewFillsUpdateFormAndLocksCustomerWithAssignedJob()
    {
        int acme = Add("Acme"), busy = Add("Busy");
        // tbJob rows are (customer id, status); Busy has an Assigned job, so its update name field
        // must render disabled.
        Sql($"INSERT INTO tbJob VALUES ({acme}, 'Received'), ({busy}, 'Received'), ({busy}, 'Assigned')");
        await site.SignIn();
        await View("Acme");
        Assert.Contains("<div id=\"pnlUpdateUser\" style=\"display:block;\">", site.Html);
        Assert.Contains("value=\"At Acme\" name=\"txtUpdateAddress\" id=", site.Html);
        await View("Busy");
        Assert.Contains("value=\"Busy\" name=\"txtUpdateName\" disabled=\"disabled\"", site.Html);
    }

    [Fact]
    public async Task UpdateChangesCustomer()
    {
        int id = Add("Acme");
        await site.SignIn();
        await View("Acme");
        await site.Post("txtUpdateName", "Acme Ltd", "txtUpdateAddress", "9 Street", "txtUpdatePhoneNo", "777", "txtUpdateUserName", "x@acme.com", "txtUpdateCustContactPerson", "Bob", "btnUpdate", "Update");
        Assert.Contains("alert('Record Updated Successfully. ')", site.Html);
        // A successful update hides the update panel again.
        Assert.Contains("<div id=\"pnlUpdateUser\" style=\"display:none;\">", site.Html);
        Assert.Equal(new[] { "Acme Ltd" }, site.Names());
        Assert.Equal("Acme Ltd|9 Street|777|x@acme.com|Bob", Customer(id));
        Assert.True(Audited(1, id));
    }

    [Fact]
    public async Task DeleteRemovesCheckedCustomersButNotOneInUse()
    {
        int acme = Add("Acme"), beta = Add("Beta"), busy = Add("Busy");
        Sql($"INSERT INTO tbJob VALUES ({busy}, 'Tested')");
        await site.SignIn();
        // One post checks two rows: Acme is deleted and audited, while Busy has a job, stays, and
        // is named in the alert.
        await site.Post(site.Row("Acme") + "Chk", "on", site.Row("Busy") + "Chk", "on", "btnDeleteUser", "Delete");
        Assert.Contains("alert('Cannot Delete Busy Because It is in used')", site.Html);
        Assert.Equal(new[] { "Beta", "Busy" }, site.Names());
        Assert.True(Audited(2, acme));
        Assert.False(Audited(2, busy));
        await site.Post(site.Row("Beta") + "Chk", "on", "btnDeleteUser", "Delete");
        Assert.Contains("alert('Record Deleted Successfully. ')", site.Html);
        Assert.Equal("Busy", Sql("SELECT GROUP_CONCAT(CustNm) FROM tbCustMaster"));
        Assert.True(Audited(2, beta));
    }

    [Fact]
    public async Task SortReversesOnSecondClick()
    {
        Add("Beta"); Add("Acme"); Add("Cito");
        await site.SignIn();
        // On this list the first CustNm sort gives descending order and the second ascending.
        await site.Post("__EVENTTARGET", "gdvUserList", "__EVENTARGUMENT", "Sort$CustNm");
        Assert.Equal(new[] { "Cito", "Beta", "Acme" }, site.Names());
        await site.Post("__EVENTTARGET", "gdvUserList", "__EVENTARGUMENT", "Sort$CustNm");
        Assert.Equal(new[] { "Acme", "Beta", "Cito" }, site.Names());
    }

    [Fact]
    public async Task PagingShowsNextPageInSortOrder()
    {
        // Twelve customers at ten per page: sorted descending, page 2 holds Cust02 and Cust01;
        // sorting again flips to ascending and stays on page 2, showing Cust11 and Cust12.
        for (int i = 1; i <= 12; i++) Add("Cust" + i.ToString("00"));
        await site.SignIn();
        Assert.Equal(10, site.Names().Length);
        await site.Post("__EVENTTARGET", "gdvUserList", "__EVENTARGUMENT", "Sort$CustNm");
        await site.Post("__EVENTTARGET", "gdvUserList", "__EVENTARGUMENT", "Page$2");
        Assert.Equal(new[] { "Cust02", "Cust01" }, site.Names());
        await site.Post("__EVENTTARGET", "gdvUserList", "__EVENTARGUMENT", "Sort$CustNm");
        Assert.Equal(new[] { "Cust11", "Cust12" }, site.Names());
    }
}
