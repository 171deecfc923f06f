/*
 * Backs a dialog where a teacher uploads a work file for one of their classes. Parameter changes
 * reload the teacher's classes using the id from State. GetFile fills the shared form with a
 * chosen file's bytes and name, and Post checks that name against the chosen class before
 * uploading. Both handlers report through msg and cssClass and then re-render.
 */
using System;
using System.Threading.Tasks;
using AlrivelSchooling;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Data;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using AlrivelComponents.Components;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components.Forms;
using AlrivelSchooling.PostDtos;
using System.IO;

namespace TeacherPortal.Pages.Assignments
{
    public partial class AddAsignment
    {
        /// <summary>
        /// Current user's login id details.
        /// </summary>
        [Inject] private AlrivelSchooling.Dtos.State State { get; set; }
        /// <summary>
        /// Whether or not to display this dialog.
        /// </summary>
        [Parameter] public bool Visible { get; set; }
        /// <summary>
        /// Client for the work uploads.
        /// </summary>
        [Inject] private MercuryClient.Data.ClientAssignment assignment { get; set; }
        /// <summary>
        /// Client for the classes.
        /// </summary>
        [Inject] private ClientClass klass { get; set; }

        private AssignmentPost form = new AssignmentPost
        {
            DueDate = DateTime.Now.AddDays(7),
        };
        private IEnumerable<ClassResult>? classes;
        private string msg = string.Empty, cssClass = string.Empty;
        private bool busy;

        protected override async Task OnParametersSetAsync()
        {
            // Runs on every parameter change, so the classes are fetched again each time.
            classes = await klass.GetClassesByTeacherAsync(State.Id);
        }

        public async void GetFile(InputFileChangeEventArgs e)
        {
            IBrowserFile file = e.File;

            // A file over this size is never read; the form keeps any earlier file, and only the
            // error message is set.
            if (file.Size <= 3396288L)
            {
                using Stream stream = file.OpenReadStream(file.Size);

                byte[] buffers = new byte[file.Size];
                int read = 0;
                // ReadAsync may return fewer bytes than asked for, so the loop keeps reading from
                // the current offset until the buffer is full or the stream returns 0.
                while (read < buffers.Length)
                {
                    int count = await stream.ReadAsync(buffers.AsMemory(read));
                    if (count == 0) break;
                    read += count;
                }

                // This is false only for an empty file, so a zero-byte pick leaves the previous
                // data and name in the form.
                if (buffers.Any())
                {
                    form.Data = buffers;
                    form.Name = file.Name;
                }
            }
            else
            {
                msg = "The file is too big at more than 3MB. Try to compress it or choose a smaller file.";
                cssClass = "text-danger";
            }

            StateHasChanged();
        }

        private async void Post()
        {
            // The busy state is rendered before the awaited calls so that it shows while they run.
            busy = true;
            StateHasChanged();

            form.DateAdded = DateTime.Now;

            // A name already used in the chosen class stops the upload and gives an error naming
            // the file.
            if (!await assignment.ExistsAsync(form.Name, form.ClassId))
            {
                OperationResult op = await assignment.UploadAsync(form);

                if (op.IsSuccess)
                {
                    msg = "Successfully uploaded the work.";
                    cssClass = "text-success";
                }
                else
                {
                    msg = "The work failed to upload.";
                    cssClass = "text-danger";
                }
            }
            else
            {
                msg = "Some work with the name " + form.Name + " already exists for the class.";
                cssClass = "text-danger";
            }

            busy = false;
            StateHasChanged();
        }
    }
}
