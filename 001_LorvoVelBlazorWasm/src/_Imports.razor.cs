using LorvoVel.BlazorWasm.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.Net.Http;

namespace LorvoVel.BlazorWasm
{
    public partial class _Imports
    {

    }
}
