/*
 * Declares an empty marker attribute that other attribute types here carry.
 */
namespace Microsoft.CodeAnalysis;

using System;

internal sealed class EmbeddedAttribute : System.Attribute
{
}
