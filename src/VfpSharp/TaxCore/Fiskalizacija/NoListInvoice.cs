using System;
using VfpLibrary.Extensions.Strings;
using VfpSharp.TaxCore.Interfaces;

namespace VfpSharp.TaxCore.Fiskalizacija;

/// <summary>
/// An invoice without its lists of items, tax items and payments.
/// </summary>
[Serializable]
public class NoListInvoice : IOsnovniRacun
{
    public string InvoiceNumber { get; set; }
    public string TIN { get; set; }
    public string RequestedBy { get; set; }
    public string DateAndTimeOfPos { get; set; }
    public string Cashier { get; set; }
    public string BuyerTin { get; set; }
    public string BuyersCostCenter { get; set; }
    public string PosInvoiceNumber { get; set; }
    public double PaymentsAmount { get; set; }
    public string PaymentMethod { get; set; }
    public string SDCTime_ServerTimeZone { get; set; }
    public string InvoiceCounter { get; set; }
    public string InvoiceCounterLat => ToLatin( InvoiceCounter );
    public string SignedBy { get; set; }
    public double TotalAmount { get; set; }
    public string TransactionType { get; set; }
    public string TransactionTypeLat => ToLatin( TransactionType );
    public string InvoiceType { get; set; }
    public string InvoiceTypeLat => ToLatin( InvoiceType );

    /// <summary>
    /// The fiscal server sends these fields in Serbian Cyrillic; Љ, Њ and Џ become two Latin
    /// letters, every other letter one. Example: "12/34ПП" gives "12/34PP".
    /// </summary>
    private static string ToLatin( string cyrillic )
    {
        if ( cyrillic == null )
            return null;
        return StringUtil.ChrTran( cyrillic,
                "АБВГДЂЕЖЗИЈКЛМНОПРСТЋУФХЦЧШабвгдђежзијклмнопрстћуфхцчш",
                "ABVGDĐEŽZIJKLMNOPRSTĆUFHCČŠabvgdđežzijklmnoprstćufhcčš" )
            .Replace( "Љ", "Lj" ).Replace( "Њ", "Nj" ).Replace( "Џ", "Dž" )
            .Replace( "љ", "lj" ).Replace( "њ", "nj" ).Replace( "џ", "dž" );
    }
}
