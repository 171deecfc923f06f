using AlrivelSchooling;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using AlrivelComponents.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.Security.Cryptography;
using System.Text.Json;
using AlrivelSchooling.Dtos;
using PdfClient;
using System.Net.Http.Json;

namespace TeacherPortal.Pages.Consultations
{
    [Route("/consultations")]
    public partial class Home
    {

    }
}
