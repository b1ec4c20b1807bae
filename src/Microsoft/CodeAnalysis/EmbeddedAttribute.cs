using System;

#pragma warning disable
namespace Microsoft.CodeAnalysis
{
#if !INSIDE_CLASSLIB && !MANUAL_ADD_ATTRIBUTES

    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute() { }
    }
#endif
}
