// Component helpers that BudgetList's render code calls: each opens a generic Telerik component with its type arguments inferred.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace __Blazor.LorvoVel.BlazorWasm.Features.Budgeting.BudgetList;

/// <summary>
/// Holds no state. Each method writes exactly one component frame into the builder it is given, and
/// every sequence number comes from the caller, so those numbers must stay the same between
/// renders.
/// </summary>
internal static class TypeInference
{
    /// <summary>
    /// Attributes are added between OpenComponent and CloseComponent in a fixed order. Value,
    /// ValueChanged and ValueExpression together form the two-way binding, and ValueExpression lets
    /// validation find the bound field. TItem is inferred from the Data argument and TValue from
    /// the value and callbacks.
    /// </summary>
    public static void CreateTelerikDropDownList_0<TItem, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TItem> __arg0, int __seq1, bool __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, EventCallback<object> __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7, int __seq8, Expression<Func<TValue>> __arg8, int __seq9, RenderFragment __arg9)
    {
        __builder.OpenComponent<TelerikDropDownList<TItem, TValue>>(seq);
        __builder.AddAttribute(__seq0, "Data", __arg0);
        __builder.AddAttribute(__seq1, "Filterable", __arg1);
        __builder.AddAttribute(__seq2, "DefaultText", __arg2);
        __builder.AddAttribute(__seq3, "TextField", __arg3);
        __builder.AddAttribute(__seq4, "ValueField", __arg4);
        __builder.AddAttribute(__seq5, "OnChange", __arg5);
        __builder.AddAttribute(__seq6, "Value", __arg6);
        __builder.AddAttribute(__seq7, "ValueChanged", __arg7);
        __builder.AddAttribute(__seq8, "ValueExpression", __arg8);
        __builder.AddAttribute(__seq9, "ChildContent", __arg9);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Forwards every argument unchanged to the _0 variant, so both drop-downs that use these
    /// helpers render the same way, and a change to _0 changes both.
    /// </summary>
    public static void CreateTelerikDropDownList_1<TItem, TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TItem> __arg0, int __seq1, bool __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, string __arg4, int __seq5, EventCallback<object> __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7, int __seq8, Expression<Func<TValue>> __arg8, int __seq9, RenderFragment __arg9)
        => CreateTelerikDropDownList_0(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6, __seq7, __arg7, __seq8, __arg8, __seq9, __arg9);

    /// <summary>
    /// Min, Max and Value all share T, so the bounds must have the same type as the bound value,
    /// for example int? bounds for an int? value.
    /// </summary>
    public static void CreateTelerikNumericTextBox_2<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, T __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5, int __seq6, Expression<Func<T>> __arg6)
    {
        __builder.OpenComponent<TelerikNumericTextBox<T>>(seq);
        __builder.AddAttribute(__seq0, "Min", __arg0);
        __builder.AddAttribute(__seq1, "Max", __arg1);
        __builder.AddAttribute(__seq2, "Placeholder", __arg2);
        __builder.AddAttribute(__seq3, "Id", __arg3);
        __builder.AddAttribute(__seq4, "Value", __arg4);
        __builder.AddAttribute(__seq5, "ValueChanged", __arg5);
        __builder.AddAttribute(__seq6, "ValueExpression", __arg6);
        __builder.CloseComponent();
    }

    /// <summary>
    /// OnChange receives the new value as object, in addition to the typed ValueChanged callback
    /// used for binding.
    /// </summary>
    public static void CreateTelerikCheckBox_3<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, EventCallback<object> __arg1, int __seq2, TValue __arg2, int __seq3, EventCallback<TValue> __arg3, int __seq4, Expression<Func<TValue>> __arg4)
    {
        __builder.OpenComponent<TelerikCheckBox<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Id", __arg0);
        __builder.AddAttribute(__seq1, "OnChange", __arg1);
        __builder.AddAttribute(__seq2, "Value", __arg2);
        __builder.AddAttribute(__seq3, "ValueChanged", __arg3);
        __builder.AddAttribute(__seq4, "ValueExpression", __arg4);
        __builder.CloseComponent();
    }
}
