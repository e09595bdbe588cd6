/*
 * Mutable record of a product subscription with start, optional end and deletion times, a
 * suspension status as an integer, optional license and data strings, and an external id.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class Subscription
    {
        public Guid Id { get; set; }
        public Guid IdProduct { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int SuspensionStatus { get; set; }
        public string? SubscriptionLicense { get; set; }
        public string? SubscriptionData { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string ExternalId { get; set; } = string.Empty;

        /// <summary>
        /// AutoRenewal is true for a newly constructed instance unless it is set otherwise.
        /// </summary>
        public bool AutoRenewal { get; set; } = true;
    }
}
