// Stand-in for Telerik UI for Blazor: enums, theme constants and small shared types.
namespace Telerik.Blazor
{
    public enum GridFilterMode { None, FilterRow, FilterMenu }
    public enum GridSelectionMode { None, Single, Multiple }
    public enum GridEditMode { None, Incell, Inline, Popup }
    public enum GridScrollMode { Scrollable, Virtual }
    public enum PagerInputType { Buttons, Input }
    public enum FormButtonsLayout { Start, Center, End, Stretch, Wrap }
    public enum FormEditorType { TextBox, TextArea }
    public enum TooltipPosition { Top, Bottom, Left, Right }
    public enum TooltipShowEvent { Hover, Click }
    public enum RadioGroupLayout { Horizontal, Vertical }
    public enum DialogButtonsLayout { Start, Center, End, Stretch }
    public enum NotificationHorizontalPosition { Left, Center, Right }
    public enum NotificationVerticalPosition { Top, Bottom }
    public enum CalendarView { Month, Year, Decade, Century }
    public enum ColumnTextAlign { Left, Center, Right }

    public static class LoaderSize
    {
        public const string Large = "lg";
    }

    public static class ThemeConstants
    {
        public static class Button
        {
            public static class Rounded { public const string Full = "full"; }
            public static class ThemeColor { public const string Primary = "primary"; }
        }

        public static class Loader
        {
            public static class Size { public const string Large = "lg"; }
        }
    }
}

namespace Telerik.Blazor.Services
{
    // The app imports this namespace; nothing from it is called.
    internal static class ServicesNamespace { }
}

namespace Telerik.Blazor.Components.Common.Grid
{
    internal static class GridNamespace { }
}

namespace Telerik.Blazor.Components.Form
{
    internal static class FormNamespace { }
}

namespace Telerik.Blazor.Components.Window
{
    internal static class WindowNamespace { }
}

namespace Telerik.Blazor.Common.Export.Excel
{
    public class ExcelExportableColumn
    {
        public string Field { get; set; }
        public string Title { get; set; }
        public string Width { get; set; }
        public string NumberFormat { get; set; }
    }
}
