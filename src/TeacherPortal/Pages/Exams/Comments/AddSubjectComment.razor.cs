/*
 * Shows a popup form where a teacher writes a comment on one student's subject for one exam, and
 * posts it through the injected subject-comment repository. When parameters arrive, the comment
 * box is filled with the suggested text, and the student's name is fetched for a read-only field.
 * Submitting builds a post from the typed comment plus the StudentId, ExamId and ClassId
 * parameters. The outcome is reported in a second message box rendered beside the popup.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using static AlrivelComponents.Components.MessageBox;

namespace TeacherPortal.Pages.Exams.Comments
{
    public class AddSubjectComment : ComponentBase
    {
       
        
        /// <summary>
        /// Gets and sets a property that indicates to the user
        /// if the form can be visible.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = false;

        /// <summary>
        /// Gets and sets a property that holds a string.
        /// </summary>
        [Parameter]
        public string StudentId { get; set; } = string.Empty;

        /// <summary>
        /// Gets and sets a property that holds a long.
        /// </summary>
        [Parameter]
        public long ExamId { get; set; } = 0;

        /// <summary>
        /// Gets and sets a property that holds a string.
        /// </summary>
        [Parameter]
        public string ClassId { get; set; } = string.Empty;

        /// <summary>
        /// Gets and sets a property that holds the suggested response
        /// which the user may edit to serve their purpose
        /// </summary>
        [Parameter]
        public string Suggested { get; set; } = string.Empty;
        
        [Inject]
        private MercuryClient.Repos.ClientStudent? std { get; set; }
        
        [Inject]
        private MercuryClient.Repos.ClientSubjectComment? com { get; set; }

        /// <summary>
        /// Model bound to the edit form. Only its Comment is edited here; the ids are taken from
        /// the parameters when saving.
        /// </summary>
        private AlrivelSchooling.PostDtos.SubjectExamCommentPost subjectComment = new SubjectExamCommentPost();
        /// <summary>
        /// Set by Save to Success when the repository reports success and to Error otherwise, then
        /// passed to the message box.
        /// </summary>
        private MessageType type;
        /// <summary>
        /// Set true by Save to open the result box. The box's VisibleChanged callback resets it
        /// when the user closes it.
        /// </summary>
        private bool msgVisible = false;
        private string cssClass = string.Empty;
        private string msg = string.Empty;
        /// <summary>
        /// Starts as an empty DTO so the name field can render before the lookup in
        /// OnParametersSetAsync finishes. It also stays as it is if that lookup returns null.
        /// </summary>
        private AlrivelSchooling.Dtos.StudentDto student = new AlrivelSchooling.Dtos.StudentDto();

        /// <summary>
        /// Renders two siblings: the popup that holds the form, and the result box. Sequence
        /// numbers must stay fixed for each call site so the renderer can diff frames. Nested
        /// fragments restart at 0 because each one gets its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PopContainer>(0);
            builder.AddComponentParameter(1, "Title", "Add Subject Comment");
            builder.AddComponentParameter(2, "Visible", Visible);
            // Closing the popup writes false into this component's copy of Visible. The parent's
            // value replaces it the next time the parent passes parameters.
            builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Visible = value));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildForm);
            builder.CloseComponent();

            builder.OpenComponent<MessageBox>(5);
            builder.AddComponentParameter(6, "Title", "Save Request");
            builder.AddComponentParameter(7, "Type", type);
            builder.AddComponentParameter(8, "Visible", msgVisible);
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => msgVisible = value));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "p");
                content.AddContent(1, msg);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "FormName", "form");
            builder.AddComponentParameter(2, "Enhance", true);
            builder.AddComponentParameter(3, "Model", subjectComment);
            // Save runs only after a submit that passes validation. The required attribute on the
            // comment input also makes the browser refuse to submit an empty comment.
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            builder.AddAttribute(5, "class", "row p-1");
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment<EditContext>)(context => BuildFields));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-3");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "text");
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
            // Two-way binding: value shows the current Comment, and onchange writes the typed text
            // back when the input commits its change. SetUpdatesAttributeName tells the renderer
            // that the browser updates value itself.
            builder.AddAttribute(14, "value", BindConverter.FormatValue(subjectComment.Comment));
            builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => subjectComment.Comment = value, subjectComment.Comment));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(16, "<div class=\"col-md-3\"><div class=\"col-md-3\"><input type=\"submit\" value=\"Save\" class=\"btn btn-primary\"></div></div>");
        }

        /// <summary>
        /// Copies the typed comment into a fresh post together with the StudentId, ExamId and
        /// ClassId parameters, so the ids sent are whatever the parent supplied at save time. It
        /// then sets the message and its type and opens the box. StateHasChanged is needed because
        /// this async void handler finishes after an await, later than the automatic render that
        /// follows the event.
        /// </summary>
        private async void Save()
        {
            var ad = new SubjectExamCommentPost
            {
                Comment = subjectComment.Comment,
                ExamId = this.ExamId,
                StudentId = this.StudentId,
                ClassId = this.ClassId
            };
            var x = await com.AddAsync(ad);
            if (x.IsSuccess)
            {
                msg = "Successfully added the comment.";
                ad = new(){
                    Comment = ad.Comment,
                    ExamId = ad.ExamId,
                    StudentId = ad.StudentId,
                    ClassId = ad.ClassId
                    };
                type = MessageType.Success;
            }
            else
            {
                msg = x.Message;
                type = MessageType.Error;
            }
            msgVisible = true;
            StateHasChanged();
        }
        protected override async Task OnParametersSetAsync()
        {
          
            // Runs on every parameter update. Each time the parent passes parameters, the comment
            // box is reset to Suggested and any unsaved edit is replaced. The student is also
            // looked up again by StudentId.
            subjectComment.Comment = Suggested;
            var x = await std.GetStudentDtoAsync(StudentId);

            if(x is not null)
                student = x;
            
        }
    }
}
