/*
 * Mutable record of a grant that ties a hub binding to a subscription, with scope, format, hash,
 * an optional use limit and a counter, expiry, and an optional revocation time; nothing here
 * checks or updates these values.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class ClientAttachGrant
    {
        public Guid Id { get; set; }
        public Guid IdHubBinding { get; set; }
        public Guid IdSubscription { get; set; }
        public string GrantScope { get; set; } = string.Empty;
        /// <summary>
        /// GrantFormat is "opaque" unless it is set.
        /// </summary>
        public string GrantFormat { get; set; } = "opaque";
        public string GrantHash { get; set; } = string.Empty;
        public string? Label { get; set; }
        /// <summary>
        /// MaxUses is nullable while UseCount is not, so a grant may have no limit but its count
        /// starts at zero.
        /// </summary>
        public int? MaxUses { get; set; }
        public int UseCount { get; set; }
        public DateTime ExpiresAt { get; set; }
        public DateTime? RevokedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? CreatedByUserId { get; set; }
    }
}
