/*
 * Checks how Gpi.aspx filters on each query value and which branches t.aspx and t2.aspx render, on
 * the same sample data and through the same Site helper as PageTests.
 */
using Xunit;

public class RuleTests {
    /// <summary>
    /// Each case gives a query string and the ids expected in page order; the empty query and
    /// year=2025&amp;deptId=0 both expect no links.
    /// </summary>
    [Theory]
    [InlineData("columnId=2", new[] { 32, 31 })]
    [InlineData("columnName=通知", new[] { 31 })]
    [InlineData("docType=审批", new[] { 35, 34, 33 })]
    [InlineData("year=2026&deptId=9&keyword=计划", new[] { 30, 25, 20, 15, 10, 5 })]
    [InlineData("year=2025&deptId=0", new int[0])]
    [InlineData("askCode=SP-2026-0036", new[] { 36 })]
    [InlineData("", new int[0])]
    public void GpiFiltersTheDocuments(string query, int[] ids) {
        string html = Site.Get("Gpi.aspx?" + query);
        Assert.Equal(ids, Site.LinkedIds(html));
        // The record-count text appears only when some document matched, while the header cell 序号
        // appears either way.
        Assert.Equal(ids.Length > 0, html.Contains("条记录"));
        Assert.Contains("序号</td>", html);
    }

    [Fact]
    public void TClearsKeywordsOfDepartment6sOfficialDocumentsAndShowsNoAttachments() {
        string html = Site.Get("t.aspx?i=31");
        Assert.Contains("<th>主题词</th><td></td>", html);
        Assert.Contains("附件：无", html);
        Assert.Contains("<th>发布机构</th><td>市政府办公室</td>", html);
    }

    [Fact]
    public void T2ShowsEachBranchOfTheApprovalItem() {
        string first = Site.Get("t2.aspx?i=33"), second = Site.Get("t2.aspx?i=34");
        // Items 33 and 34 take opposite values of every two-way field, so each label is checked
        // once with each value.
        foreach ((string label, string yes, string no) in new[] {
                ("charge", "否", "是"), ("network", "是", "否"), ("apptype", "审批事项名称", "目录名称"),
                ("charactertype", "行政许可", "公共服务"), ("timelimittype", "即办件", "承诺件"), ("fashiontype", "现场办结", "单位办结") }) {
            Assert.Contains("<span id=\"" + label + "\">" + yes + "</span>", first);
            Assert.Contains("<span id=\"" + label + "\">" + no + "</span>", second);
        }
        Assert.Contains("<span id=\"charactertype\">其它</span>", Site.Get("t2.aspx?i=35"));
        Assert.Matches(@">2</td><td[^>]*>营业执照&amp;副本</td><td[^>]*>纸质</td><td[^>]*>复印件1份</td><td[^>]*>示范文本</td>", first);
        Assert.Matches(@">3</td><td[^>]*>身份证</td><td[^>]*>电子和纸质</td>", first);
        Assert.Matches(@">4</td><td[^>]*>委托书</td><td[^>]*>4</td>", first);
        Assert.DoesNotContain("坏记录", first);
        // Neither 坏记录 nor a cell reading 5 may appear, which keeps item 33's materials list at the
        // four rows checked above.
        Assert.DoesNotContain(">5</td>", first);
        Assert.Matches(@">2</td><td[^>]*>批复</td><td[^>]*>长期</td><td[^>]*>政复〔2025〕2号</td><td[^>]*>市政府</td>", first);
    }

    [Fact]
    public void T2ShowsNoDataForAnUnpublishedItem() {
        string html = Site.Get("t2.aspx?i=37");
        Assert.Contains("<span id=\"Textbox1\"></span>", html);
        Assert.DoesNotContain("未发布", html);
    }

    [Fact]
    public void DefaultTakesPage1WhenPIsNoNumber() {
        string html = Site.Get("Default.aspx?gpiid=6&dept=6&p=abc");
        Assert.Contains("共24条记录 第1/2页", html);
        // A p that is no number falls back to page 1, whose first link is id 29.
        Assert.Equal(29, Site.LinkedIds(html)[0]);
    }
}
