/*
 * Mutable per-product policy record that holds a revalidation mode as an integer and optional
 * minute counts for validation lifetime, refresh skew, grace period and reminder interval.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class ProductHubLicensePolicy
    {
        public Guid Id { get; set; }
        public Guid IdProduct { get; set; }
        public int RevalidationMode { get; set; }
        /// <summary>
        /// Each minute value is nullable, so zero and "not set" stay distinct.
        /// </summary>
        public int? ValidationTtlMinutes { get; set; }
        public int? RefreshSkewMinutes { get; set; }
        public int? GracePeriodMinutes { get; set; }
        public int? ReminderIntervalMinutes { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
