/*
 * Mutable record of one licensing operation with optional links to a subscription, hub binding,
 * endpoint and user, plus a correlation id, client address, detail text and creation time.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class LicensingAudit
    {
        public Guid Id { get; set; }
        public string Operation { get; set; } = string.Empty;
        public Guid? IdSubscription { get; set; }
        public Guid? IdHubBinding { get; set; }
        public Guid? IdEndpoint { get; set; }
        public Guid? IdUser { get; set; }
        public string? CorrelationId { get; set; }
        public string? ClientIpAddress { get; set; }
        /// <summary>
        /// DetailJson is held as a plain string, and nothing here parses or validates it.
        /// </summary>
        public string? DetailJson { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
