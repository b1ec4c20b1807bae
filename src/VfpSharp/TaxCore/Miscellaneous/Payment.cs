/*
 * One payment on an invoice: its amount and the PaymentType used.
 */
using System;
using VfpSharp.TaxCore.Fiskalizacija;

namespace VfpSharp.TaxCore.Miscellaneous;

[Serializable]
public class Payment
{
    public double Amount { get; set; }
    public PaymentType PaymentType { get; set; }
}
