/*
 * Keeps a list of invoices that can be turned into text or a file and rebuilt from either.
 * Instances serialize through their own JSON provider, while the static loaders take an optional
 * serializer and fall back to the same JSON provider when none is given.
 */
using System.Collections.Generic;
using VfpSharp.Serijalizacija.Interfaces;
using VfpSharp.Serijalizacija;

namespace VfpSharp.TaxCore.Fiskalizacija
{
    public class Invoices : List<Invoice>
    {
        /// <summary>
        /// Created per instance, so Serialize and SerializeToFile on any list use the JSON
        /// provider.
        /// </summary>
        private readonly IVfpSerialization<Invoices> _provider = new InvoicesJsonSerializerProvider<Invoices>();

        /// <summary>
        /// @InvoiceNumber
        /// @TaxPayer
        ///     DeserializeFromFile(@TaxPayer.InvoicesJsonPath(),,oInv)
        ///     oInv.AddInvoice(@InvoiceNumber)
        ///     
        /// </summary>
        /// <param name="invoiceNumber"></param>
        public Invoice AddInvoice(string invoiceNumber)
        {
            // The new invoice is appended and also returned, so the caller can fill in its other
            // details.
            var invoice = new Invoice { InvoiceNumber = invoiceNumber };
            Add(invoice);
            return invoice;
        }

        /// <param name="fileName"></param>
        /// <param name="serializer"></param>
        public static Invoices DeserializeFromFile(string fileName,IVfpSerialization<Invoices>? serializer)
        {
            var ser = serializer ?? new InvoicesJsonSerializerProvider<Invoices>();
            var invoices = ser.DeserializeFromFile(fileName);
            return invoices;
        }

        public static Invoices Deserialize(string str, IVfpSerialization<Invoices>? serializer)
        {
            var ser = serializer ?? new InvoicesJsonSerializerProvider<Invoices>();
            var invoices = ser.Deserialize(str);
            return invoices;
        }

        public string SerializeToFile(string filename)
        {
            return _provider.SerializeToFile(this, filename);
        }

        public string Serialize()
        {
            return _provider.Serialize(this);
        }
    }
}
