/*
 * Enumerates five internal conditions: in array, in object, not a property, property, value.
 */
namespace Mvvm.Plugins {
    internal enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
