/*
 * Gives Invoice two kinds of sameness: Equals and GetHashCode go by InvoiceNumber alone, while
 * EqualsNoId matches on cashier, POS date and time, and total. The constructor starts all three
 * lists empty.
 */
using System;
using System.Collections.Generic;
using VfpSharp.TaxCore.Miscellaneous;

namespace VfpSharp.TaxCore.Fiskalizacija;

public partial class Invoice
{
    public Invoice()
    {
        Items = new List<Article>();
        TaxItems = new List<TaxItem>();
        Payments = new List<Payment>();
    }

    public bool EqualsNoId( Invoice other )
    {
        // Returns false whenever this invoice's Cashier is null, even if the other's is null too.
        return other is not null && Cashier is not null && Cashier.Equals( other.Cashier ) &&
               DateAndTimeOfPos.Equals( other.DateAndTimeOfPos ) && TotalAmount == other.TotalAmount;
    }


    public override bool Equals( object obj )
    {
        return Equals( obj as Invoice );
    }

    public bool Equals( Invoice other )
    {
        return other != null &&
               InvoiceNumber == other.InvoiceNumber;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine( InvoiceNumber );
    }
}
