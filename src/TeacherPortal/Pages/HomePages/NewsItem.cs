/*
 * Shows one news bulletin at the route "/news/{id}" by loading a Newsletter record and a NewsDto
 * for the ID taken from the URL. OnParametersSetAsync fills the shared fields (item, dto,
 * imageColumnWidth) and then clears loading. BuildRenderTree reads those fields. It shows a busy
 * indicator until loading is false, NoData when no record came back, and otherwise the headline,
 * the media card, the body text and an optional image gallery.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.HomePages
{
    /// <summary>
    /// The long constraint means only integer path segments match this route, and the value is
    /// bound to ID.
    /// </summary>
    [Route("/news/{id:long}")]
    public class NewsItem : ComponentBase
    {
        [Parameter]
        public long ID { get; set; }
        /// <summary>
        /// Starts true, so the first render shows Busy before any data arrives.
        /// </summary>
        bool loading = true;
        /// <summary>
        /// Starts as an empty Newsletter rather than null, so NoData appears only when GetNewsAsync
        /// actually returns null. If that call throws, the page renders this empty record instead.
        /// </summary>
        Newsletter item = new Newsletter();
        /// <summary>
        /// The Bootstrap column span given to each gallery image, computed in OnParametersSetAsync.
        /// </summary>
        int imageColumnWidth = 0;
        /// <summary>
        /// Used only for the author name, which is read with null-conditionals, so a missing dto
        /// just leaves the name blank.
        /// </summary>
        NewsDto? dto = null;

        [Inject]
        ClientNews? news { get; set; }

        /// <summary>
        /// Each Open call must be matched by a Close call in the same order. The sequence numbers
        /// are fixed per code position so Blazor can diff one render against the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)((builder2) => { builder2.AddContent(2, "News Bulletin"); }));
            builder.CloseComponent();

            if (loading == true)
            {
                builder.OpenComponent<AlrivelComponents.Components.Busy>(3);
                builder.AddComponentParameter(4, "Inline", true);
                builder.AddComponentParameter(5, "Visible", loading);
                builder.CloseComponent();
                // Returning early skips the item checks while the data is still loading.
                return;
            }
            if (item == null)
            {
                builder.OpenComponent<AlrivelComponents.Components.NoData>(6);
                builder.AddComponentParameter(7, "DetailData", "news");
                builder.CloseComponent();
                return;
            }
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container");
            builder.OpenElement(10, "h4");
            builder.AddContent(11, item.Headline);
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n        ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row d-flex align-self-center justify-content-center bg-light p-2");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-md-8");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card");
            builder.OpenComponent<AlrivelComponents.Components.EmbedMedia>(19);
            builder.AddComponentParameter(20, "Data", item.Data);
            builder.AddComponentParameter(21, "Name", item.Name);
            builder.CloseComponent();
            builder.AddMarkupContent(22, "\r\n                    ");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-md-11");
            builder.OpenElement(27, "p");
            builder.AddAttribute(28, "class", "fw-bold m-0");
            builder.AddContent(29, "By ");
            // Renders as empty when dto or its Teacher is null.
            builder.AddContent(30, dto?.Teacher?.Name);
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n                            ");
            builder.OpenElement(32, "p");
            builder.OpenElement(33, "span");
            builder.AddAttribute(34, "class", "text-secondary");
            builder.AddContent(35, item.PostDate.ToString("dd MMM yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            // These five calls close, in order, the col-md-11 column, its row, the card, the
            // col-md-8 column and the outer row. The container div stays open until the end.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n        ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "row d-flex align-self-center justify-content-center p-2");
            // For example, with any images the text column is col-md-6, leaving room for the
            // col-md-6 gallery. With no images it is col-md-8.
            var w = (item?.Images?.Count() ?? 0) > 0 ? 6 : 8;
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col-md-" + w);
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "card");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "card-body");
            if (!string.IsNullOrEmpty(item?.Text))
            {
                builder.OpenElement(45, "div");
                // The cast to MarkupString makes Blazor insert Text as raw HTML instead of
                // encoding it as text.
                builder.AddContent(46, (MarkupString)item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            if (item?.Images != null && (item?.Images.Count() ?? 0) > 0)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "col-md-6 bg-secondary");
                builder.AddMarkupContent(49, "<h3 class=\"fw-bold\">Gallery</h3>\r\n                    ");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "row");
                // Each iteration reuses sequence numbers 52 to 61, because Blazor keys them to the
                // code position rather than to the item.
                foreach (var x in item.Images)
                {
                    builder.OpenElement(52, "div");
                    builder.AddAttribute(53, "class", "col-md-" + imageColumnWidth);
                    builder.OpenElement(54, "div");
                    builder.AddAttribute(55, "class", "card");
                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "card-body");
                    builder.OpenComponent<AlrivelComponents.Components.EmbedMedia>(58);
                    builder.AddComponentParameter(59, "CssClass", "card-img-top");
                    builder.AddComponentParameter(60, "Name", x.Name);
                    builder.AddComponentParameter(61, "Data", x.Data);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs each time the parameters are set, such as when navigating to another ID. The two
        /// fetches run one after the other.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                item = await news!.GetNewsAsync(ID);
                dto = await news!.GetNewsDtoAsync(ID);
                if (item?.Images != null && (item?.Images.Count() ?? 0) > 0)
                {
                    var imageCount = item?.Images.Count();
                    // For example, 1 image gives 12 (full width) and 2 images give 6, while 3 or
                    // more images are fixed at 6, so each gallery row holds two images.
                    if (imageCount < 3)
                    {
                        // Because imageCount is int?, the division yields int?, and ?? 0 supplies
                        // a value if it is null.
                        imageColumnWidth = 12 / imageCount ?? 0;
                    }
                    else
                    {
                        imageColumnWidth = 6;
                    }
                }
            }
            catch (Exception x)
            {
                // Only the message is written to the console. Execution then falls through, so
                // loading is cleared and the page still leaves the Busy state.
                Console.WriteLine(x.Message);
            }
            loading = false;
        }
    }
}
