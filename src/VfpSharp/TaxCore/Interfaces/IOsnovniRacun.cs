/*
 * Common fields of a fiscal invoice: numbers, tax IDs, cashier and buyer data, and a payment
 * method. Dates and times are kept as strings, while payment and total amounts are doubles. The
 * three properties ending in Lat are get-only and are paired by name with InvoiceCounter,
 * TransactionType and InvoiceType.
 */
namespace VfpSharp.TaxCore.Interfaces
{
    public interface IOsnovniRacun
    {
        string InvoiceNumber { get; set; }
        string TIN { get; set; }
        string RequestedBy { get; set; }
        string DateAndTimeOfPos { get; set; }
        string Cashier { get; set; }
        string BuyerTin { get; set; }
        string BuyersCostCenter { get; set; }
        string PosInvoiceNumber { get; set; }
        double PaymentsAmount { get; set; }
        string PaymentMethod { get; set; }
        string SDCTime_ServerTimeZone { get; set; }
        string InvoiceCounter { get; set; }
        string InvoiceCounterLat { get; }
        string SignedBy { get; set; }
        double TotalAmount { get; set; }
        string TransactionType { get; set; }
        string TransactionTypeLat { get; }
        string InvoiceType { get; set; }
        string InvoiceTypeLat { get; }
    }
}
