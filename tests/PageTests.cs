/*
 * Runs against a live site over HTTP: Site.Get fetches a path with one shared client, blocks until
 * the body arrives and fails the test with path, status and body on any non-success code, and
 * LinkedIds collects the ids of links to t.aspx, t2.aspx or t3.aspx in page order. Each test then
 * checks one page's rows, order, paging text and rendered fields against fixed sample data.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The site that run.sh test starts, on the sample database of stubs/SqlServer/InfoSendSystem.sql.
static class Site {
    /// <summary>
    /// A BACKEND_URL that has a path must end in a slash, since a relative request path replaces
    /// the last segment of a base address that lacks one.
    /// </summary>
    static readonly HttpClient client = new HttpClient {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("BACKEND_URL") ?? "http://127.0.0.1:8080/")
    };

    public static string Get(string path) {
        HttpResponseMessage response = client.GetAsync(path).Result;
        string body = response.Content.ReadAsStringAsync().Result;
        // The body goes into the failure message, so a server error page shows in the test output.
        Assert.True(response.IsSuccessStatusCode, path + ": " + (int)response.StatusCode + "\n" + body);
        return body;
    }

    // The ids of the documents that a page links, in order.
    public static List<int> LinkedIds(string html) =>
        Regex.Matches(html, @"<a href=""t[23]?\.aspx\?i=(\d+)""").Select(m => int.Parse(m.Groups[1].Value)).ToList();
}

public class PageTests {
    [Fact]
    public void GetDocumentListsTheTenNewestPublishedDocuments() {
        JsonElement[] results = JsonDocument.Parse(Site.Get("GetDocument.aspx")).RootElement.GetProperty("Results").EnumerateArray().ToArray();
        Assert.Equal(new[] { "36", "35", "34", "33", "32", "31", "30", "29", "28", "27" }, results.Select(r => r.GetProperty("ID").GetString()));
        Assert.Equal("许可办事指南（\"一窗受理\"）", results[0].GetProperty("TITLE").GetString());
        Assert.Equal("template05", results[1].GetProperty("Template").GetString());
        Assert.Equal("2026-06-01", results[4].GetProperty("PUB").GetString());
        Assert.Equal("2026-03-02", results[5].GetProperty("PUB").GetString());
    }

    [Fact]
    public void GpiNumbersTheResultsAndPagesThem() {
        string html = Site.Get("Gpi.aspx?title=许可");
        Assert.Contains("<a href=\"t3.aspx?i=36\" id=\"36\"", html);
        Assert.Contains("<a href=\"t2.aspx?i=35\" id=\"35\"", html);
        Assert.Contains("共4条记录 第1/1页", html);
        html = Site.Get("Gpi.aspx?title=工作计划");
        // Fifteen rows a page: Range(16, 15) reversed is 30 down to 16, and page 2 below holds 15
        // down to 1.
        Assert.Equal(Enumerable.Range(16, 15).Reverse(), Site.LinkedIds(html));
        Assert.Matches(@">1</td><td[^>]*><a href=""t\.aspx\?i=30""[^>]*>2026年度工作计划第30号</a></td><td[^>]*>2026-01-31</td><td[^>]*>政办〔2026〕30号</td>", html);
        Assert.Contains("共30条记录 第1/2页", html);
        // The rows also appear as record elements with one attribute per column, the shape that
        // GenerationXML in List writes.
        Assert.Contains("<record id=\"30\"", html);
        html = Site.Get("Gpi.aspx?title=工作计划&page=2");
        Assert.Equal(Enumerable.Range(1, 15).Reverse(), Site.LinkedIds(html));
        // Row numbers run on across pages: the first row of page 2 is (2 - 1) × 15 + 1 = 16.
        Assert.Matches(@">16</td><td[^>]*><a href=""t\.aspx\?i=15""", html);
    }

    [Fact]
    public void TShowsTheDocument() {
        string html = Site.Get("t.aspx?i=32");
        Assert.Contains("<td>防汛,汛期,安全,应急,值班</td>", html);
        Assert.Contains("<th>发布机构</th><td>市政府办公室</td><th>发布日期</th><td>2026-06-01</td>", html);
        Assert.Contains("<td>政府文件/通知/紧急通知</td>", html);
        Assert.Contains("<td>政府信息公开目录&gt;政府文件&gt;通知&gt;紧急通知</td>", html);
        Assert.Contains("<td>政办〔2026〕32号</td>", html);
        Assert.Contains("<p>请做好<b>防汛</b>工作。</p>", html);
        Assert.Contains("<a href=\"/upload/plan.doc\" target='_blank'>防汛预案</a><br/><a href=\"/upload/duty.xls\" target='_blank'>duty.xls</a>", html);
        Assert.DoesNotContain("draft.doc", html);
    }

    [Fact]
    public void T2ShowsTheApprovalItem() {
        string html = Site.Get("t2.aspx?i=33");
        Assert.Contains("<td colspan=\"3\">建设工程规划许可</td>", html);
        Assert.Contains("<th>发布机构</th><td>市发展和改革委员会</td>", html);
        Assert.Contains("<span id=\"Textbox1\">建设工程规划许可证核发</span>", html);
        Assert.Contains("<span id=\"LegalLimit\">20个工作日</span>", html);
        Assert.Contains("<td id=\"txtobject\"><b>建设单位</b></td>", html);
        Assert.Contains("<td id=\"TP05_Field16\" colspan=\"3\">100元</td>", html);
        Assert.Matches(@">1</td><td[^>]*>申请表</td><td[^>]*>电子</td><td[^>]*>1份</td><td[^>]*>表格</td>", html);
        Assert.Matches(@">1</td><td[^>]*>建设工程规划许可证</td><td[^>]*>三年</td><td[^>]*>建规〔2026〕1号</td><td[^>]*>市规划局</td>", html);
    }

    [Fact]
    public void DefaultListsAPageOfTheChannel() {
        string html = Site.Get("Default.aspx?gpiid=6&dept=6&p=2");
        Assert.Contains("<h3>政府信息公开目录&gt;规划计划&gt;年度计划</h3>", html);
        // Page 2 of 24 records holds only these 4 links, so this page shows 20 rows a page and
        // page 2 keeps rows 21 to 24.
        Assert.Equal(new[] { 4, 3, 2, 1 }, Site.LinkedIds(html));
        Assert.Contains(">2026年度工作计划第4号</a> 2026-01-05", html);
        Assert.Contains("共24条记录 第2/2页", html);
        // Paging links keep the other query values and are HTML-encoded, so & appears as &amp;;
        // the last page has no next link.
        Assert.Contains("<a href=\"?gpiid=6&amp;dept=6&amp;p=1\">上一页</a>", html);
        Assert.DoesNotContain("下一页", html);
    }

    [Fact]
    public void IndexListsTheSubDepartmentsDocuments() {
        string html = Site.Get("index.aspx");
        // Only the first three ids are fixed here; the rest of page 1 is not checked.
        Assert.Equal(new[] { 32, 31, 30 }, Site.LinkedIds(html).Take(3));
        Assert.Contains("共32条记录 第1/2页", html);
        Assert.Contains("<a href=\"?gpiid=&amp;dept=&amp;p=2\">下一页</a>", html);
    }

    [Fact]
    public void TestWritesTheSampleJson() {
        JsonElement people = JsonDocument.Parse(Site.Get("test.aspx")).RootElement.GetProperty("Person");
        Assert.Equal("张三", people[0].GetProperty("姓名").GetString());
        Assert.Equal(24, people[1].GetProperty("年龄").GetInt32());
    }
}
