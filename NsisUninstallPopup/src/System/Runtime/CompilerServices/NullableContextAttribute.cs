/*
 * Declares the attribute giving a default nullability flag for a type or method scope.
 */
using System;
using Microsoft.CodeAnalysis;

#pragma warning disable 436 // The type 'type' conflicts with the imported type 'type2'. Using the type defined in this assembly.

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[Microsoft.CodeAnalysis.Embedded]
internal sealed class NullableContextAttribute : Attribute
{
    /// <summary>
    /// Holds one byte that applies to members inside the scope unless they carry their own flags.
    /// </summary>
    public readonly byte Flag;

    public NullableContextAttribute(byte value)
    {
        Flag = value;
    }
}
