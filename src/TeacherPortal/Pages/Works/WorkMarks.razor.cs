/*
 * Shows a single work's details and its marks. The route ID loads the work, its class and the mark
 * list, and the list is sorted by student name. The header, mark table and row buttons render
 * inside Authenticate, while the delete confirmation box, the add and edit popups and the busy
 * overlay render outside it. Remove, OpenAdd and OpenEdit are async void handlers that open a
 * dialog, poll every millisecond until it closes, then reload entries and re-render. The delete
 * box closes when its VisibleChanged callback clears visible. The two popups close when their key
 * string leaves State.VisiblePops.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.Works
{
    /// <summary>
    /// The same ID selects the work and its marks, and is passed to AddMark as the work to add to.
    /// </summary>
    [Route("/marks/{ID}")]
    public class WorkMarks : ComponentBase
    {
        [Inject]
        private State State { get; set; }
        [Inject]
        private ClientStudent student { get; set; }
        [Inject]
        private ClientWork work { get; set; }
        [Inject]
        private ClientClass subject { get; set; }
        [Inject]
        private ClientMark mark { get; set; }

        [Parameter]
        public string ID { get; set; }

       private Mark mk = new Mark();
       private WorkResult currentWork;
       private bool busy = true;
       /// <summary>
       /// Placeholder with empty Form and Subject so the page has a class object before loading
       /// finishes; it stays in place when GetWorkAsync returns null.
       /// </summary>
       private ClassResult klass = new ClassResult()
       {
           Form = new Form()
           {
               Description = "",
           },
           Subject = new Subject()
           {
               Name = "",
           }
       };
        /// <summary>
        /// Runs on the first load and again whenever the route ID changes; the busy overlay stays
        /// up until the work, its class and the marks have all loaded. When no work is found, the
        /// class lookup is skipped but the marks are still fetched.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
             currentWork = await work.GetWorkAsync(ID);
            if(currentWork!=null)
                klass = await subject.GetClassAsync(currentWork.ClassId);
            await GetEntries();
            busy = false;
        }

        /// <summary>
        /// Written by the InteractionBox ResponseChanged callback; Remove reads it only after the
        /// box has closed.
        /// </summary>
        InteractionBox.ResponseType responseType;

        IEnumerable<MarkResult> entries;
        /// <summary>
        /// A null result from the client leaves entries null, so BuildContent shows NoData instead
        /// of a table.
        /// </summary>
        async Task GetEntries()
        {
            
          entries =  await mark.GetMarksAsync(ID);
            // OrderBy is lazy, so the sort reruns each time the page enumerates entries (Any and
            // foreach). Entries with a null student or name get a null key and sort first.
            if (entries != null)
                entries = entries.OrderBy(x => x?.Student?.FullName);
        }
        bool visible = false;

        /// <summary>
        /// The click EventCallback re-renders once the first await yields, which shows the box
        /// opened by setting visible. Setting visible to false through VisibleChanged ends the
        /// wait. For example, choosing Yes sets responseType to Yes and closes the box, so the mark
        /// is deleted. The list is refetched only when the delete reports success.
        /// </summary>
        async void Remove(long markId)
        {
            visible = true;
            while (visible)
                await Task.Delay(1);
            if(responseType == InteractionBox.ResponseType.Yes)
            {
                var data = await mark.DeleteAsync(markId);
                if (data.IsSuccess) await GetEntries();
            }
            // Needed because this async void method finishes after the click callback's automatic
            // render has already happened.
            StateHasChanged();
        }

        bool addVisible;
        /// <summary>
        /// addVisible is rendered before the key is added to State.VisiblePops, so AddMark already
        /// has Visible true. The list is reloaded when the popup closes, whether or not a mark was
        /// saved.
        /// </summary>
        async void OpenAdd()
        {
            addVisible = true;
            StateHasChanged();
            State.VisiblePops.Add("Add Mark");
            while (State.VisiblePops.Contains("Add Mark"))
                await Task.Delay(1);
            await GetEntries();
            addVisible = false;
            StateHasChanged();
        }

        long markId;
        bool editVisible;
        /// <summary>
        /// markId is set before the render so EditMark receives the Id of the clicked row, then
        /// stays at that value until another row is opened.
        /// </summary>
        async void OpenEdit(long id)
        {
            markId = id;
            editVisible = true;
            StateHasChanged();
            State.VisiblePops.Add("Edit Mark");
            while (State.VisiblePops.Contains("Edit Mark"))
                await Task.Delay(1);
            await GetEntries();
            editVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the diffing can match frames between renders.
        /// Each Visible or Response parameter is paired with its Changed callback, which writes the
        /// child's value back into this page's field.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildContent);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n");

            builder.OpenComponent<InteractionBox>(3);
            builder.AddComponentParameter(4, "Title", "Confirm Deleting Mark");
            builder.AddComponentParameter(5, "Type", InteractionBox.MessageType.Warning);
            // Passing responseType back in keeps the box's selection in step with the field
            // between renders.
            builder.AddComponentParameter(6, "Response", responseType);
            builder.AddComponentParameter(7, "ResponseChanged",
                EventCallback.Factory.Create<InteractionBox.ResponseType>(this, value => responseType = value));
            builder.AddComponentParameter(8, "Visible", visible);
            builder.AddComponentParameter(9, "VisibleChanged",
                EventCallback.Factory.Create<bool>(this, value => visible = value));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(box =>
                box.AddMarkupContent(0, "<p>Are you sure you want to delete the mark?</p>")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n");

            builder.OpenComponent<AddMark>(12);
            builder.AddComponentParameter(13, "Id", ID);
            builder.AddComponentParameter(14, "Visible", addVisible);
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\r\n");

            builder.OpenComponent<EditMark>(16);
            // Receives the long markId chosen in OpenEdit, not the route ID.
            builder.AddComponentParameter(17, "ID", markId);
            builder.AddComponentParameter(18, "Visible", editVisible);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n");

            builder.OpenComponent<Busy>(20);
            builder.AddComponentParameter(21, "Visible", busy);
            builder.CloseComponent();
        }

        /// <summary>
        /// Content wrapped by Authenticate. The left column holds the work fields and the Add
        /// button; the right column holds the mark table or NoData.
        /// </summary>
        void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Marks")));
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n    <h3 class=\"text-center\">Work Marks</h3>\r\n    <hr>\r\n    ");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-md-4 text-sm-start");
            builder.AddMarkupContent(7, "<h4>Work</h4>\r\n            ");
            // Each field uses its own outer sequence number; AddReadOnlyField opens a region so
            // its inner numbering starts again at zero.
            AddReadOnlyField(builder, 8, "class", "Class", klass?.Name);
            builder.AddMarkupContent(9, "\r\n            ");
            // When currentWork is null the whole expression is null, so the date box is empty;
            // otherwise the date shows as day/month/year, for example 05/03/2024.
            AddReadOnlyField(builder, 10, "date", "Date", currentWork?.Date.ToString("dd/MM/yyyy"));
            builder.AddMarkupContent(11, "\r\n            ");
            AddReadOnlyField(builder, 12, "desc", "Description", currentWork?.Description);
            builder.AddMarkupContent(13, "\r\n            ");
            AddReadOnlyField(builder, 14, "posb", "Possible Mark", currentWork?.PossibleMark);
            builder.AddMarkupContent(15, "\r\n            ");
            AddReadOnlyField(builder, 16, "type", "Type", currentWork?.Type);
            builder.AddMarkupContent(17, "\r\n            ");
            AddReadOnlyField(builder, 18, "board", "Board", currentWork?.Board);
            builder.AddMarkupContent(19, "\r\n            ");
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "type", "button");
            builder.AddAttribute(22, "class", "btn btn-primary");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAdd));
            builder.AddMarkupContent(24, "<span class=\"oi oi-plus\"></span> Add Mark\r\n            ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n        ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md-8");
            builder.AddMarkupContent(28, "<h4>Marks</h4>");
            // NoData is shown both for a null result and for an empty list.
            if (entries != null && entries.Any())
            {
                builder.OpenElement(29, "table");
                builder.AddAttribute(30, "class", "table small table-striped table-responsive-md table-hover");
                builder.AddMarkupContent(31, "<thead class=\"bg-black text-white\"><tr><th>Student</th>\r\n                            <th class=\"text-center\">Mark</th>\r\n                            <th>Comment</th>\r\n                            <th></th></tr></thead>\r\n                    ");
                builder.OpenElement(32, "tbody");
                // Every row reuses sequences 33 to 56 and has no key, so rows are matched by
                // position when the list changes.
                foreach (var itm in entries)
                {
                    builder.OpenElement(33, "tr");
                    builder.OpenElement(34, "td");
                    builder.AddContent(35, itm?.Student?.FullName);
                    builder.CloseElement();
                    builder.AddMarkupContent(36, "\r\n                                    ");
                    builder.OpenElement(37, "td");
                    builder.AddAttribute(38, "class", "text-center");
                    builder.AddContent(39, itm?.Score);
                    builder.CloseElement();
                    builder.AddMarkupContent(40, "\r\n                                    ");
                    builder.OpenElement(41, "td");
                    builder.AddContent(42, itm?.Comment);
                    builder.CloseElement();
                    builder.AddMarkupContent(43, "\r\n                                    ");
                    builder.OpenElement(44, "td");
                    // The Edit and Delete buttons need itm.Id, so a null entry gets a blank cell
                    // instead.
                    if (itm != null)
                    {
                        builder.OpenElement(45, "button");
                        builder.AddAttribute(46, "class", "btn btn-success btn-sm");
                        builder.AddAttribute(47, "title", "Edit");
                        // The foreach variable is new on each iteration, so each lambda captures
                        // its own row and passes that row's Id.
                        builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEdit(itm.Id)));
                        builder.AddMarkupContent(49, "<span class=\"oi oi-pencil\"></span>");
                        builder.CloseElement();
                        builder.AddMarkupContent(50, "\r\n                                            ");
                        builder.OpenElement(51, "button");
                        builder.AddAttribute(52, "class", "btn btn-danger btn-sm");
                        builder.AddAttribute(53, "title", "Delete");
                        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(itm.Id)));
                        builder.AddMarkupContent(55, "<span class=\"oi oi-trash\"></span>");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(56, "<span>&nbsp;</span>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<NoData>(57);
                builder.AddComponentParameter(58, "DetailData", "marks");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a disabled text input with a label, used for the read-only work fields. The
        /// region isolates sequences 0 to 10 from the caller's numbering. labelFor is used as both
        /// the input id and the label's for target.
        /// </summary>
        static void AddReadOnlyField(RenderTreeBuilder builder, int sequence, string labelFor, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");
            // label and labelFor go into raw markup without encoding; every caller passes fixed
            // literals.
            builder.AddMarkupContent(2, $"<label for=\"{labelFor}\" class=\"col-sm-4 col-form-label\">{label}</label>\r\n                ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-sm-8");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "class", "form-control disabled");
            builder.AddAttribute(8, "id", labelFor);
            builder.AddAttribute(9, "value", value);
            // The overload with no value adds disabled as a boolean attribute set to true.
            builder.AddAttribute(10, "disabled");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

    }
}
