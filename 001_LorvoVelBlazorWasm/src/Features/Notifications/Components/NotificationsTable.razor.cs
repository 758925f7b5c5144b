using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace LorvoVel.BlazorWasm.Features.Notifications.Components
{
    public class NotificationsTable : ComponentBase
    {
        public NotificationsTable()
        {

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
