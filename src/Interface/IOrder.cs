namespace Torvoza.Kingshop.Api.Interface
{
    using System;

    /// <summary>
    /// A platform's order download, handed in by the library's caller.
    /// </summary>
    public interface IOrder
    {
        string KSCustomer_ID { get; set; }

        void Download(DateTime? startTime, DateTime? endTime, String status);
    }
}
