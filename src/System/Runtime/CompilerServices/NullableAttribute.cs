#pragma warning disable
namespace System.Runtime.CompilerServices
{
#if !INSIDE_CLASSLIB && !MANUAL_ADD_ATTRIBUTES

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        // Embed a byte[] if the type is generic; a byte otherwise.
        public NullableAttribute(byte b) => NullableFlags = new byte[] { b };
        public NullableAttribute(byte[] b) => NullableFlags = b;
    }
#endif
}
