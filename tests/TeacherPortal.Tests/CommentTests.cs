/*
 * Drives the portal's exam comment pages (subject comments, behaviour notes, class teacher
 * remarks, their bulk forms and check pages) with bUnit. After acting on a page, each test reads
 * the stored data back through the client repositories to confirm what the page saved. Most tests
 * start with Show, which logs in, renders the page, picks the exam and class or form in its
 * selects and presses its show button. The pop-up helpers then open, fill, submit and close the
 * edit dialogs. Every wait is given the shared Wait value, because the pages fill in their data
 * asynchronously.
 */
using AlrivelSchooling.Models.Enums;
using AngleSharp.Dom;
using Bunit;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using TeacherPortal.Pages.Exams.Checks;
using TeacherPortal.Pages.Exams.Comments;

namespace TeacherPortal.Tests;

// Exam 2 is in progress. In F1, S004 Kondwani Phiri (70 in F1-MAT) has no subject comment, behaviour note or remark in it.
public class CommentTests : PortalTest
{
    /// <summary>Logs T001 in, renders the page, picks the values in its selects in turn and presses its show button.</summary>
    private async Task<IRenderedComponent<T>> Show<T>(params string[] picks) where T : IComponent
    {
        await LogInAsync();
        var cut = Render<T>();
        // Waits for the exam's name to appear in the markup before touching any select, so the
        // picks run only after the page has loaded its options.
        cut.WaitForAssertion(() => Assert.Contains("Annual Exam 2026/27", cut.Markup), Wait);
        for (var i = 0; i < picks.Length; i++)
            Do(cut, "select", e => e.Change(picks[i]), i);
        // Clicking is skipped when the page has no primary button, so the same helper also serves
        // pages without one.
        if (cut.FindAll("button.btn-primary").Any())
            Do(cut, "button.btn-primary", e => e.Click());
        return cut;
    }

    private static void Ok<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        // The message box appears only after a save has had its reply, so the helper waits for it
        // before clicking its button to dismiss it.
        cut.WaitForElement(".message-box button", Wait);
        Do(cut, ".message-box button", e => e.Click());
    }

    /// <summary>Closes the pop-up's success message, then the pop-up.</summary>
    private static void CloseSaved<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        Ok(cut);
        Do(cut, ".btn-close", e => e.Click());
    }

    /// <summary>Opens the first row's edit pop-up and saves each text in turn there, closing each success message.</summary>
    private static void EditFirstRow<T>(IRenderedComponent<T> cut, params string[] texts) where T : IComponent
    {
        Do(cut, "tbody tr button.btn-success", e => e.Click());
        // Waits until the editable input holds the row's current text, so the new texts are typed
        // into a pop-up that has finished loading.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.Find(".pop input[type=text]:not([disabled])").GetAttribute("value")), Wait);
        // Each text is saved without reopening the pop-up, which checks that the pop-up stays
        // usable after a successful save.
        foreach (var text in texts)
        {
            Do(cut, ".pop input[type=text]:not([disabled])", e => e.Change(text));
            Do(cut, ".pop input[type=submit]", e => e.Click());
            Ok(cut);
        }
    }

    private static string[] Rows<T>(IRenderedComponent<T> cut, string css = "tbody tr") where T : IComponent =>
        cut.FindAll(css).Select(r => string.Join(" | ", r.QuerySelectorAll("td").Take(2).Select(d => d.TextContent.Trim())).Trim()).ToArray();

    [Fact]
    public async Task SubjectComments_AddsTheSuggestedComment()
    {
        var cut = await Show<SubjectComments>("F1-MAT", "2");
        // Two suggestion buttons: one for each F1-MAT student with no stored comment in exam 2
        // (Kondwani Phiri and Mphatso Nkhoma, as the check page test also shows).
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("button.btn-info.btn-sm").Count), Wait);

        Do(cut, "button.btn-info.btn-sm", e => e.Click()); // Kondwani Phiri, 70%
        // The pop-up opens with the suggested text for 70%, and the test replaces that text before
        // saving.
        cut.WaitForAssertion(() => Assert.Equal("Very good work.", cut.Find(".pop input[placeholder=Comment]").GetAttribute("value")), Wait);
        Do(cut, ".pop input[placeholder=Comment]", e => e.Change("Very good; check the working."));
        Do(cut, ".pop form", e => e.Submit());
        CloseSaved(cut);

        // Saving turns the suggestion into a stored comment, so one suggestion is left and the
        // repository reports the entry as not suggested.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("button.btn-info.btn-sm")), Wait);
        var entry = (await Repo<ClientSubjectComment>().GetEntriesAsync("F1-MAT", 2)).Single(e => e.Student.Id == "S004");
        Assert.Equal((false, "Very good; check the working."), (entry.IsSuggested, entry.Entry.Comment));
    }

    [Fact]
    public async Task SubjectComments_EditsDeletesAndSavesAll()
    {
        var cut = await Show<SubjectComments>("F1-MAT", "2");
        // The two delete buttons belong to the two stored comments, Chikondi Mwale's and Tiyamike
        // Banda's.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".subject-row button.btn-danger").Count), Wait);

        Do(cut, ".subject-row button.btn-success", e => e.Click()); // Chikondi Mwale
        cut.WaitForAssertion(() => Assert.Equal("A good start to the year.", cut.Find(".pop input[placeholder=Comment]").GetAttribute("value")), Wait);
        Do(cut, ".pop input[placeholder=Comment]", e => e.Change("Top of the class."));
        Do(cut, ".pop form", e => e.Submit());
        CloseSaved(cut);
        cut.WaitForAssertion(() => Assert.Contains("Top of the class.", cut.Markup), Wait);

        Do(cut, ".subject-row button.btn-danger", e => e.Click(), 1); // Tiyamike Banda, 73%
        // Deleting a stored comment makes that student a suggestion again, so there are now three:
        // this one plus the two students who had none.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("button.btn-info.btn-sm").Count), Wait);
        // Save All stores every remaining suggestion at once, so no suggestion buttons should be
        // left.
        Do(cut, "button.btn-info:not(.btn-sm)", e => e.Click()); // Save All
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("button.btn-info.btn-sm")), Wait);

        // Ordered by student id from S001 to S004: the edited comment, then the three suggestions
        // that Save All stored.
        var entries = (await Repo<ClientSubjectComment>().GetEntriesAsync("F1-MAT", 2)).OrderBy(e => e.Student.Id);
        Assert.Equal(["Top of the class.", "Very good work.", "Below the pass mark; needs to work much harder.", "Very good work."],
            entries.Select(e => e.Entry.Comment));
    }

    [Fact]
    public async Task SubjectComments_AFailedEditIsShown()
    {
        var cut = await Show<SubjectComments>("F1-MAT", "2");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".subject-row button.btn-success").Count), Wait);
        Do(cut, ".subject-row button.btn-success", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal("A good start to the year.", cut.Find(".pop input[placeholder=Comment]").GetAttribute("value")), Wait);

        // Api is disposed just before the submit, and the page is expected to report the failed
        // save with a danger-toned message box.
        Api.Dispose();
        Do(cut, ".pop form", e => e.Submit());
        cut.WaitForAssertion(() => cut.Find(".message-box .tone-danger"), Wait);
    }

    [Fact]
    public async Task BehaviourNotes_AddsEditsAndDeletesANote()
    {
        var cut = await Show<BehaviourNotes>("F1", "2");
        // F1 starts with two notes in exam 2, a good one and a bad one, told apart by the colour
        // class on their text.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count), Wait);
        Assert.Equal("Punctual and well prepared.", cut.Find("td span.text-success").TextContent);
        Assert.Equal("Used a phone during a lesson.", cut.Find("td span.text-danger").TextContent);
        var notes = Repo<ClientNote>();

        Do(cut, "a.btn-info", e => e.Click());
        // The add pop-up has four selects, used by index below: exam, form, student and note type.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll(".pop select").Count), Wait);
        Do(cut, ".pop select", e => e.Change("2"), 0);
        Do(cut, ".pop select", e => e.Change("F1"), 1);
        // The student names are waited for after the form is picked, so that S004 is there to be
        // chosen.
        cut.WaitForAssertion(() => Assert.Contains("Kondwani Phiri", cut.Find(".pop").InnerHtml), Wait);
        Do(cut, ".pop select", e => e.Change("S004"), 2);
        Do(cut, ".pop select", e => e.Change("Good"), 3);
        Do(cut, ".pop #note", e => e.Change("Keeps the room tidy."));
        Do(cut, ".pop input[type=submit]", e => e.Click());
        CloseSaved(cut);
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tbody tr").Count), Wait);
        var note = Assert.Single(await notes.GetStudentNotesAsync("S004", 2));
        Assert.Equal((TypeOfNote.Good, "Keeps the room tidy."), (note.Type, note.Note));

        // After the add, the new note is the table's second row.
        Do(cut, "tbody tr:nth-child(2) button.btn-success", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal("Kondwani Phiri", cut.Find(".pop input[disabled]").GetAttribute("value")), Wait);
        Do(cut, ".pop input[type=text]:not([disabled])", e => e.Change("Left litter behind."));
        // The edit pop-up shows the student in a disabled input, so its only select is the note
        // type and no index is needed.
        Do(cut, ".pop select", e => e.Change("Bad"));
        Do(cut, ".pop input[type=submit]", e => e.Click());
        CloseSaved(cut);
        cut.WaitForAssertion(() => Assert.Contains("Left litter behind.", cut.Markup), Wait);
        note = await notes.GetBehaviourNoteAsync(note.Id);
        Assert.Equal((TypeOfNote.Bad, "Left litter behind."), (note.Type, note.Note));

        Do(cut, "tbody tr:nth-child(2) button.btn-danger", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count), Wait);
        // Deleting the row leaves two rows in the table and no note for S004 in the repository.
        Assert.Empty(await notes.GetStudentNotesAsync("S004", 2));
    }

    [Fact]
    public async Task BehaviourNotes_EditSavesTwiceInOneOpening()
    {
        var cut = await Show<BehaviourNotes>("F1", "2");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count), Wait);

        // Two saves in one opening of the pop-up. Only the second text is checked, since it must
        // have replaced the first.
        EditFirstRow(cut, "Early every day.", "Early every day this term.");
        Assert.Contains(await Repo<ClientNote>().GetBehaviourNotesAsync("F1", 2), n => n.Note == "Early every day this term.");
    }

    [Fact]
    public async Task BulkBehaviourNotes_SavesTheNotesWritten()
    {
        await LogInAsync();
        // The bulk page takes its exam and form as parameters instead of selects, so it is
        // rendered directly rather than through Show.
        var cut = Render<BulkBehaviourNotes>(p => p.Add(x => x.ExamId, 2L).Add(x => x.FormId, "F1"));
        cut.WaitForAssertion(() => Assert.Equal(["Kondwani Phiri", "Tiyamike Banda"], cut.FindAll(".fw-bold").Select(x => x.TextContent)), Wait);
        Assert.Equal("Form 1", cut.Find("input#class").GetAttribute("value"));

        // Only the first row is filled in. The select value "0" is the Good note type.
        Do(cut, "form select", e => e.Change("0")); // Good
        Do(cut, "form input.form-control", e => e.Change("Always on time."));
        Do(cut, "form", e => e.Submit());
        Ok(cut);

        // After a successful save, the page returns to the behaviour notes list.
        cut.WaitForAssertion(() => Assert.EndsWith("/exams/behaviour-notes", Services.GetRequiredService<NavigationManager>().Uri), Wait);
        var note = Assert.Single(await Repo<ClientNote>().GetStudentNotesAsync("S004", 2));
        Assert.Equal((TypeOfNote.Good, "Always on time."), (note.Type, note.Note));
        // S002's row was left blank, so no note is stored for that student.
        Assert.Empty(await Repo<ClientNote>().GetStudentNotesAsync("S002", 2));
    }

    [Fact]
    public async Task TeacherRemarks_AddsEditsAndDeletesARemark()
    {
        var cut = await Show<TeacherRemarks>("F1", "2");
        // F1 starts with a single remark in exam 2.
        cut.WaitForAssertion(() => Assert.Equal(["Chikondi Mwale | Good start to the year."], Rows(cut)), Wait);
        var remarks = Repo<ClientExamComment>();

        Do(cut, "a.btn-info", e => e.Click());
        // Unlike the behaviour note pop-up, the remark pop-up has no type select: just exam, form
        // and student.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".pop select").Count), Wait);
        Do(cut, ".pop select", e => e.Change("2"), 0);
        Do(cut, ".pop select", e => e.Change("F1"), 1);
        cut.WaitForAssertion(() => Assert.Contains("Kondwani Phiri", cut.Find(".pop").InnerHtml), Wait);
        Do(cut, ".pop select", e => e.Change("S004"), 2);
        Do(cut, ".pop #note", e => e.Change("A quiet, steady worker."));
        Do(cut, ".pop input[type=submit]", e => e.Click());
        CloseSaved(cut);
        // After the add, the table has two rows and the new remark is the second.
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Length), Wait);
        var remark = (await remarks.GetExamCommentsAsync("F1", 2)).Single(r => r.StudentId == "S004");
        Assert.Equal("A quiet, steady worker.", remark.Comment);

        Do(cut, "tbody tr:nth-child(2) button.btn-success", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal("Kondwani Phiri", cut.Find(".pop input[disabled]").GetAttribute("value")), Wait);
        Do(cut, ".pop input[type=text]:not([disabled])", e => e.Change("Speaks up more now."));
        Do(cut, ".pop input[type=submit]", e => e.Click());
        CloseSaved(cut);
        cut.WaitForAssertion(() => Assert.Contains("Speaks up more now.", cut.Markup), Wait);
        Assert.Equal("Speaks up more now.", (await remarks.GetExamCommentAsync(remark.Id)).Comment);

        Do(cut, "tbody tr:nth-child(2) button.btn-danger", e => e.Click());
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)), Wait);
        // After deletion, the repository returns null for the removed remark's id.
        Assert.Null(await remarks.GetExamCommentAsync(remark.Id));
    }

    [Fact]
    public async Task TeacherRemarks_EditSavesTwiceInOneOpeningAndShowsAFailedSave()
    {
        var cut = await Show<TeacherRemarks>("F1", "2");
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)), Wait);

        EditFirstRow(cut, "Works hard.", "Works hard and helps others.");
        Assert.Equal("Works hard and helps others.", (await Repo<ClientExamComment>().GetExamCommentsAsync("F1", 2)).Single().Comment);

        Api.Dispose();
        // With Api disposed, this second save must fail. Unlike the subject comment page, the
        // failure is shown inside the pop-up, in its danger text.
        Do(cut, ".pop input[type=submit]", e => e.Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.Find(".pop p.text-danger").TextContent), Wait);
    }

    [Fact]
    public async Task BulkTeacherRemarks_SavesTheRemarksWritten()
    {
        await LogInAsync();
        var cut = Render<BulkTeacherRemarks>(p => p.Add(x => x.ExamId, 2L).Add(x => x.FormId, "F1"));
        // The bulk remarks page lists three students, and only the first row (Kondwani Phiri,
        // S004) is filled in below.
        cut.WaitForAssertion(() => Assert.Equal(["Kondwani Phiri", "Mphatso Nkhoma", "Tiyamike Banda"],
            cut.FindAll(".fw-bold").Select(x => x.TextContent)), Wait);
        Assert.Equal("Form 1", cut.Find("input#class").GetAttribute("value"));

        Do(cut, "form input.form-control", e => e.Change("Works well with others."));
        Do(cut, "form", e => e.Submit());
        Ok(cut);

        cut.WaitForAssertion(() => Assert.EndsWith("/exams/class-teacher-comments", Services.GetRequiredService<NavigationManager>().Uri), Wait);
        // S001's earlier remark is still there, S004's new one is added, and the two blank rows
        // add nothing.
        Assert.Equal(["S001", "S004"], (await Repo<ClientExamComment>().GetExamCommentsAsync("F1", 2)).Select(r => r.StudentId).Order());
        Assert.Contains((await Repo<ClientExamComment>().GetExamCommentsAsync("F1", 2)), r => r.Comment == "Works well with others.");
    }

    [Fact]
    public async Task CheckSubjectComments_ShowsWhoHasCommentsPerClass()
    {
        // CheckSubjectComments needs only the exam. Each class appears under its own summary
        // element.
        var cut = await Show<CheckSubjectComments>("2");
        cut.WaitForAssertion(() => Assert.Equal(["Form 1 Biology", "Form 1 Mathematics", "Form 3 Mathematics"],
            cut.FindAll("summary").Select(x => x.TextContent)), Wait);

        // The second details block is Form 1 Mathematics. Every student is listed, and those
        // without a comment show an empty second cell.
        Assert.Equal(["Chikondi Mwale | A good start to the year.", "Kondwani Phiri |", "Mphatso Nkhoma |",
            "Tiyamike Banda | Better with fractions; keep practising."], Rows(cut, "details:nth-of-type(2) tbody tr"));
    }

    [Fact]
    public async Task CheckClassTeacherRemarks_ShowsTheFormsRemarks()
    {
        // The form's remarks are shown straight after the picks, one row per student with a
        // remark.
        var cut = await Show<CheckClassTeacherRemarks>("F3", "2");

        cut.WaitForAssertion(() => Assert.Equal(["Chisomo Kamanga | Shows more responsibility this year.",
            "Thokozani Zulu | Must attend all practicals."], Rows(cut)), Wait);
    }
}
