#pragma warning disable
namespace System.Runtime.CompilerServices
{
#if !INSIDE_CLASSLIB && !MANUAL_ADD_ATTRIBUTES

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte b) => Flag = b;
    }
#endif
}
