/*
 * Shows a popup form for editing one subject comment. When parameters are set, it loads the
 * comment by Id and then the student it belongs to. The student's name appears read only beside a
 * required comment box. A valid submit copies the loaded comment into a new post object and sends
 * it through the injected comment client. Whatever the outcome, a message box opens with the text
 * and the Success or Error type that Save set.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeacherPortal.Pages.Exams.Comments
{
    public class EditSubjectComment : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PopContainer>(0);
            builder.AddComponentParameter(1, "Title", "Edit Subject Comment");
            builder.AddComponentParameter(2, "Visible", Visible);
            builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { Visible = value; }));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderForm);
            builder.CloseComponent();

            // One box reports both outcomes, because Save sets type and msg before making it
            // visible.
            builder.OpenComponent<MessageBox>(5);
            builder.AddComponentParameter(6, "Title", "Save Request");
            builder.AddComponentParameter(7, "Type", type);
            builder.AddComponentParameter(8, "Visible", msgVisible);
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { msgVisible = value; }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "p");
                content.AddContent(1, msg);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "FormName", "form");
            builder.AddComponentParameter(2, "Enhance", true);
            builder.AddComponentParameter(3, "Model", subjectComment);
            // Save is passed as the valid-submit callback, so it runs only when the EditContext
            // reports no validation errors. The browser's required check on the comment input
            // applies before the form is submitted.
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            builder.AddComponentParameter(5, "class", "row");
            // The EditContext argument is ignored; the fields read and write subjectComment
            // directly.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => RenderFields));
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-3");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "text");
            // The null-conditional covers a student lookup that returned null; the field itself
            // starts as an empty StudentDto.
            builder.AddAttribute(4, "value", student?.FullName);
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "disabled");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-md-6");
            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "type", "text");
            builder.AddAttribute(11, "class", "form-control");
            builder.AddAttribute(12, "placeholder", "Comment");
            builder.AddAttribute(13, "required");
            builder.AddAttribute(14, "value", BindConverter.FormatValue(subjectComment.Comment));
            // Bound on the change event, so subjectComment.Comment updates when the input loses
            // focus; the next line keeps the rendered value in step with it.
            builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, value => { subjectComment.Comment = value; }, subjectComment.Comment));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // A plain submit input: clicking it submits the EditForm, which leads to OnValidSubmit
            // and Save.
            builder.AddMarkupContent(16, "<div class=\"col-md-3\"><input type=\"submit\" value=\"Save\" class=\"btn btn-primary\"></div>");
        }

        [Inject]
        ClientStudent std { get; set; } = null!;
        [Parameter]
        public long Id { get; set; }
        private async void Save()
        {
            // Copies the loaded comment, including its Id, into a separate post object, so the
            // edit targets that existing record.
            SubjectExamCommentPost comment = new()
                {
                    Comment = subjectComment.Comment,
                    ExamId = subjectComment.ExamId,
                    StudentId = subjectComment.StudentId,
                    ClassId=subjectComment.ClassId,
                    Id = subjectComment.Id
                };
            try
            {
                var result = await com.EditAsync(comment);
                if (result.IsSuccess)
                {
                    msg = "Successfully added the comment.";
                    comment = new()
                        {
                            Comment = comment.Comment,
                            ExamId = comment.ExamId,
                            StudentId = comment.StudentId,
                            ClassId=comment.ClassId,
                        };
                    type = MessageBox.MessageType.Success;
                }
                else
                {
                    msg = result.Message;
                    // A failed result and a thrown exception both set the Error type, so the box
                    // shows them the same way.
                    type = MessageBox.MessageType.Error;
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                type = MessageBox.MessageType.Error;
            }
            // Set after both branches and the catch, so the box opens on every outcome.
            // StateHasChanged is needed because async void Save finishes after the submit
            // callback's own render.
            msgVisible = true;
            StateHasChanged();
        }
        [Inject]
        ClientSubjectComment com { get; set; } = null!;
        SubjectExamCommentPost subjectComment = new();
        string cssClass = string.Empty;
        string msg = string.Empty;
        MessageBox.MessageType type;
        [Parameter]
        public bool Visible { get; set; }
        /// <summary>
        /// Runs again whenever new parameters arrive, reloading the comment and replacing any
        /// unsaved edits.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            var result = await com.GetCommentAsync(Id);
            // A null result becomes a new object, so the student lookup below still runs, using
            // that new object's default StudentId.
            subjectComment = result ?? new();
            if (subjectComment != null)
            {
                student = await std.GetStudentDtoAsync(subjectComment.StudentId);
            }
        }
        StudentDto student = new();
        bool msgVisible = false;
    }
}
