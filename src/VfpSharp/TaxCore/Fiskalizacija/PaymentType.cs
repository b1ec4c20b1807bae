/*
 * Payment kinds identified only by the numeric codes 0 through 6.
 */
namespace VfpSharp.TaxCore.Fiskalizacija
{
    public enum PaymentType
    {

        NUMBER_0 = 0,
        NUMBER_1 = 1,
        NUMBER_2 = 2,
        NUMBER_3 = 3,
        NUMBER_4 = 4,
        NUMBER_5 = 5,
        NUMBER_6 = 6
    }
}
