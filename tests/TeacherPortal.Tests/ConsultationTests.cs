/*
 * Drives the consultation pages and the assignment upload through bUnit against seeded data, then
 * reads the stored results back through the client repositories to confirm what the pages saved.
 * Most tests log in first, wait for selects whose options load asynchronously, and make their
 * picks in the order the page needs. Table rows are flattened by Rows so whole tables can be
 * compared as arrays of strings. The two assignment tests share UploadAsync and differ only in
 * whether the class already holds a file of that name.
 */
using AngleSharp.Dom;
using Bunit;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using SchoolApi;
using TeacherPortal.Pages.Assignments;
using TeacherPortal.Pages.Consultations;
using TeacherPortal.Pages.Exams.Checks;

namespace TeacherPortal.Tests;

public class ConsultationTests : PortalTest
{
    /// <summary>
    /// Joins each body row's trimmed cell texts with a bar, so an empty cell leaves a trailing bar;
    /// a student with no count becomes "Name|".
    /// </summary>
    private static string[] Rows(IElement table) =>
        table.QuerySelectorAll("tbody tr").Select(r => string.Join("|", r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()))).ToArray();

    [Fact]
    public async Task CheckConsultations_ShowsEachStudentsCountPerClassOfTheExam()
    {
        await LogInAsync();
        var cut = Render<CheckConsultations>();
        // The picks below only take effect once the options have loaded, so the test waits for
        // them first.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("option").Count), Wait);

        Do(cut, "select", e => e.Change("2"));
        Do(cut, "button", e => e.Click());

        // Six panels, one per class of the chosen exam; a row with an empty count is a student
        // with no count for that class.
        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("details").Count), Wait);
        var f1Mat = cut.FindAll("details").Single(d => d.QuerySelector("summary").TextContent == "Form 1 Mathematics");
        Assert.Equal(["Chikondi Mwale|3", "Kondwani Phiri|", "Mphatso Nkhoma|", "Tiyamike Banda|5"], Rows(f1Mat));
    }

    [Fact]
    public void ConsultationsHome_LinksToTheThreePages()
    {
        var cut = Render<Home>();
        Assert.Equal(["/consultations/qs-and-as", "/consultations/consultation-declarations", "/consultations/consultation-counts"],
            cut.FindAll("a").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public async Task QsAndAs_ShowsUnansweredAndAConversation_AndStoresAnAnswer()
    {
        await LogInAsync();
        var cut = Render<Consultations>(p => p.Add(x => x.StudentId, "S001").Add(x => x.ClassId, "F1-MAT"));
        // The red number is the count of unanswered questions; answering one below takes it from 3
        // to 2.
        cut.WaitForAssertion(() => Assert.Equal("3", cut.Find("h4 span.text-danger").TextContent), Wait);
        Assert.Contains("diffusion and osmosis", cut.Markup);
        cut.WaitForAssertion(() => Assert.Contains("lowest common multiple", cut.Markup), Wait);

        // Respond opens the answer box, and after the submit no Respond button remains.
        Do(cut, "button[title=Respond]", e => e.Click());
        Do(cut, "#ans", e => e.Change("Yes, from chapter two."));
        Do(cut, "form", e => e.Submit());

        cut.WaitForAssertion(() => Assert.Equal("2", cut.Find("h4 span.text-danger").TextContent), Wait);
        Assert.Empty(cut.FindAll("button[title=Respond]"));
        // Reading back through the repository proves the answer was stored and not only shown;
        // question 2 is the one answered here.
        var conversation = await Repo<ClientConsultation>().GetConversationAsync("T001", "S001", "F1-MAT");
        Assert.Equal("Yes, from chapter two.", conversation.Single(c => c.Id == 2).Answer);
    }

    [Fact]
    public async Task ConsultationDeclarations_ShowsAddsAndEdits()
    {
        await LogInAsync();
        var cut = Render<ConsultationDeclarations>();
        // The second select holds the exams, and waiting for two options makes sure it has loaded
        // before the picks.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("select")[1].QuerySelectorAll("option").Length), Wait);
        Do(cut, "select", e => e.Change("F1-MAT"), 0);
        Do(cut, "select", e => e.Change("2"), 1);
        Do(cut, "button.btn-primary", e => e.Click());
        // One declaration row: class, exam, possible count 5, and an empty last cell.
        cut.WaitForAssertion(() => Assert.Equal(["Form 1 Mathematics|Annual Exam 2026/27|5|"], Rows(cut.Find("table"))), Wait);

        Do(cut, "a.btn-info", e => e.Click());
        // The add form is a child component opened by the info link, so the test drives it through
        // its own rendered handle.
        var add = cut.FindComponent<AddDeclaration>();
        Do(add, "select", e => e.Change("2"), 0);
        Do(add, "select", e => e.Change("F1-BIO"), 1);
        Do(add, "#possible", e => e.Change("6"));
        Do(add, "input[type=submit]", e => e.Click());
        add.WaitForAssertion(() => Assert.Contains("successfully added", add.Markup), Wait);
        // The new declaration for F1-BIO on exam 2 is read back with its possible count of 6.
        Assert.Equal(6, (await Repo<ClientConsultationDeclaration>().GetDeclarationsAsync("F1-BIO", 2)).Single().Possible);
        Do(add, ".btn-close", e => e.Click());

        Do(cut, "button.btn-success", e => e.Click());
        var edit = cut.FindComponent<EditDeclaration>();
        // The edit form fills its possible field asynchronously, so the test waits for the stored
        // 5 before typing over it.
        edit.WaitForAssertion(() => Assert.Equal("5", edit.Find("#possible").GetAttribute("value")), Wait);
        Do(edit, "#possible", e => e.Change("7"));
        Do(edit, "input[type=submit]", e => e.Click());
        edit.WaitForAssertion(() => Assert.Contains("successfully edited", edit.Markup), Wait);
        var edited = await Repo<ClientConsultationDeclaration>().GetDeclarationAsync(1);
        // Editing changes only the possible count; the class stays F1-MAT and the exam stays 2.
        Assert.Equal((7, "F1-MAT", 2L), (edited.Possible, edited.Class.Id, edited.Exam.Id));
    }

    [Fact]
    public async Task ConsultationCounts_ShowsADeclarationsCounts_AndANewCountReplacesTheStudentsEarlierOne()
    {
        await LogInAsync();
        var cut = Render<ConsultationCounts>();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("select")[1].QuerySelectorAll("option").Length), Wait);
        Do(cut, "select", e => e.Change("F1-MAT"), 0);
        Do(cut, "select", e => e.Change("2"), 1);
        // The third select lists declarations and fills only after both the class and the exam are
        // picked.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("select")[2].QuerySelectorAll("option").Length), Wait);
        Do(cut, "select", e => e.Change("1"), 2);
        Do(cut, "button.btn-primary", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal(["Chikondi Mwale|3", "Tiyamike Banda|5"], Rows(cut.Find("table"))), Wait);
        // The second info link leads to the bulk page, with the chosen declaration's id 1 in its
        // route.
        Assert.Equal("/consultations/bulk-consultation-counts/1", cut.FindAll("a.btn-info")[1].GetAttribute("href"));

        Do(cut, "a.btn-info", e => e.Click(), 0);
        var add = cut.FindComponent<AddConsultationCount>();
        Do(add, "select", e => e.Change("2"), 0);
        Do(add, "select", e => e.Change("F1-MAT"), 1);
        // The fourth select fills with declarations only once exam and class are both set, so the
        // student and declaration are picked after that.
        add.WaitForAssertion(() => Assert.Equal(2, add.FindAll("select")[3].QuerySelectorAll("option").Length), Wait);
        Do(add, "select", e => e.Change("S001"), 2);
        Do(add, "select", e => e.Change("1"), 3);
        Do(add, "#note", e => e.Change("1"));
        Do(add, "input[type=submit]", e => e.Click());
        add.WaitForAssertion(() => Assert.Contains("added successfully", add.Markup), Wait);
        Do(add, ".btn-close", e => e.Click());

        // The student's count under declaration 1 goes from 3 to 1; the new count replaces the
        // earlier one instead of adding a second row.
        cut.WaitForAssertion(() => Assert.Equal(["Chikondi Mwale|1", "Tiyamike Banda|5"], Rows(cut.Find("table"))), Wait);
        var counts = Repo<ClientConsultationCount>();
        Assert.Equal(1, (await counts.GetAllAsync(1)).Single(c => c.StudentId == "S001").Actual);
        // The same student's count under declaration 4 reads 4, so the save touched only
        // declaration 1.
        Assert.Equal(4, (await counts.GetAllAsync(4)).Single(c => c.StudentId == "S001").Actual);
    }

    [Fact]
    public async Task AddConsultationCount_LoadsTheDeclarationsWhenTheClassIsPickedFirst()
    {
        await LogInAsync();
        var cut = Render<ConsultationCounts>();
        Do(cut, "a.btn-info", e => e.Click(), 0);
        var add = cut.FindComponent<AddConsultationCount>();
        add.WaitForAssertion(() => Assert.Equal(2, add.FindAll("select")[0].QuerySelectorAll("option").Length), Wait);
        Do(add, "select", e => e.Change("F1-MAT"), 1);
        add.WaitForAssertion(() => Assert.Contains("Chikondi Mwale", add.FindAll("select")[2].TextContent), Wait);
        Do(add, "select", e => e.Change("2"), 0);

        // Picking the class before the exam must still load the declarations once the exam is
        // picked: the empty placeholder and declaration 1.
        add.WaitForAssertion(() => Assert.Equal(["", "1"], add.FindAll("select")[3].QuerySelectorAll("option").Select(o => o.GetAttribute("value"))), Wait);
    }

    [Fact]
    public async Task BulkConsultationCounts_SavesACountForEachStudentWithoutOne()
    {
        var cut = Render<BulkConsultationCounts>(p => p.Add(x => x.Id, 1L));
        // Only the students without a count for declaration 1 get an entry; the two who already
        // have counts are left out.
        cut.WaitForAssertion(() => Assert.Equal(["Mphatso Nkhoma", "Kondwani Phiri"], cut.FindAll(".report-entry").Select(e => e.TextContent)), Wait);
        // The disabled inputs show the declaration's class, exam and possible count.
        Assert.Equal(["Form 1 Mathematics", "Annual Exam 2026/27", "5"], cut.FindAll("input[disabled]").Select(i => i.GetAttribute("value")));

        Do(cut, "input[type=number]", e => e.Change("2"), 0);
        Do(cut, "input[type=number]", e => e.Change("4"), 1);
        Do(cut, "form", e => e.Submit());

        cut.WaitForAssertion(() => Assert.Contains("successfully added", cut.Markup), Wait);
        var saved = await Repo<ClientConsultationCount>().GetAllAsync(1);
        // The two new counts join the two earlier ones, four in all, sorted so the check does not
        // depend on the order returned.
        Assert.Equal(["S001:3", "S002:5", "S003:2", "S004:4"], saved.Select(c => $"{c.StudentId}:{c.Actual}").Order());
    }

    [Fact]
    public void BulkConsultationCounts_RejectsACountThatIsNotAWholeNumber()
    {
        var cut = Render<BulkConsultationCounts>(p => p.Add(x => x.Id, 1L));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("input[type=number]").Count), Wait);

        Do(cut, "input[type=number]", e => e.Change("2.5"));

        // A fractional entry is not kept; the input shows 0 instead of 2.5.
        Assert.Equal("0", cut.Find("input[type=number]").GetAttribute("value"));
    }

    /// <summary>
    /// Opens the add form, waits for its four options, picks the class, uploads a one-line text
    /// file under the given name and submits; callers check the outcome.
    /// </summary>
    private async Task<IRenderedComponent<AddAsignment>> UploadAsync(string classId, string name)
    {
        await LogInAsync();
        var cut = Render<Assignments>();
        Do(cut, "a.btn-info", e => e.Click());
        var add = cut.FindComponent<AddAsignment>();
        add.WaitForAssertion(() => Assert.Equal(4, add.FindAll("option").Count), Wait);
        Do(add, "#class", e => e.Change(classId));
        add.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Work through the exercise.", name));
        // Submitting waits until the preview's alt text carries the file name, which shows the
        // upload has been taken in.
        add.WaitForAssertion(() => Assert.Equal(name, add.Find("img").GetAttribute("alt")), Wait);
        Do(add, "form", e => e.Submit());
        return add;
    }

    [Fact]
    public async Task Assignments_UploadsAFileForAClass()
    {
        var add = await UploadAsync("F1-BIO", "fractions-worksheet.txt");

        add.WaitForAssertion(() => Assert.Equal("Successfully uploaded the work.", add.Find("p.text-success").TextContent), Wait);
        Assert.True(await Repo<ClientAssignment>().ExistsAsync("fractions-worksheet.txt", "F1-BIO"));
    }

    [Fact]
    public async Task AddAsignment_RefusesAFileTheClassAlreadyHas()
    {
        // F1-MAT already holds a file of this name in the seeded data, so this upload is refused.
        var add = await UploadAsync("F1-MAT", "fractions-worksheet.txt");

        add.WaitForAssertion(() => Assert.Contains("already exists for the class", add.Find("p.text-danger").TextContent), Wait);
        // The database still holds a single assignment, so the refused upload stored nothing.
        Assert.Single(Api.Services.GetRequiredService<Db>().Assignments);
    }
}
