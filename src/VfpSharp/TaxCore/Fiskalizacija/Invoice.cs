/*
 * Adds the item, tax-item and payment lists to the fields inherited from NoListInvoice; the
 * Invoice constructor sets each list to empty.
 */
using System;
using System.Collections.Generic;
using VfpSharp.TaxCore.Interfaces;
using VfpSharp.TaxCore.Miscellaneous;

namespace VfpSharp.TaxCore.Fiskalizacija;

[Serializable]
public partial class Invoice : NoListInvoice, IEquatable<Invoice>, IOsnovniRacun
{
    public List<Article> Items
    {
        get;
        set;
    }

    public List<TaxItem> TaxItems
    {
        get;
        set;
    }

    public List<Payment> Payments
    {
        get;
        set;
    }
}
