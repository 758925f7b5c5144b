/*
 * Positional record pairing a property name with its new and old values.
 */
#pragma warning disable IDE0130
// ReSharper disable once CheckNamespace

namespace LorvoVel.Domain.Events;

/// <summary>
/// Both values are typed object, so value-type values arrive boxed.
/// </summary>
public record UpdatedEntityPropertyChange(
    string PropertyName,
    object NewValue,
    object OldValue
);
