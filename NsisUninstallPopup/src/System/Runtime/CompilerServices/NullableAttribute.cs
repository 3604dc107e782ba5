/*
 * Declares the nullable-annotation attribute, which stores nullability as byte flags for the
 * member or type it marks.
 */
using System;
using Microsoft.CodeAnalysis;

#pragma warning disable 436 // The type 'type' conflicts with the imported type 'type2'. Using the type defined in this assembly.

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
                AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
                AllowMultiple = false, Inherited = false)]
[Microsoft.CodeAnalysis.Embedded]
internal sealed class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;

    /// <summary>
    /// A single byte is stored as a one-element array, so readers always see NullableFlags as an
    /// array.
    /// </summary>
    public NullableAttribute(byte value)
    {
        NullableFlags = new byte[] { value };
    }

    /// <summary>
    /// The array is stored as given, one flag per part of a constructed type.
    /// </summary>
    public NullableAttribute(byte[] value)
    {
        NullableFlags = value;
    }
}
