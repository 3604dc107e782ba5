/*
 * Declares the module-level attribute that records which ref-safety rules version applies.
 */
using System;
using Microsoft.CodeAnalysis;

#pragma warning disable 436 // The type 'type' conflicts with the imported type 'type2'. Using the type defined in this assembly.

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[Embedded]
internal sealed class RefSafetyRulesAttribute : Attribute
{
    public readonly int Version;

    public RefSafetyRulesAttribute(int value)
    {
        Version = value;
    }
}
