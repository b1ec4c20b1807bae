/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace VfpSharp.TaxCore
{
    internal class TedtClass
    {
        public TedtClass()
        {
        }
    }
}
