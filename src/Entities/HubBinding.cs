/*
 * Mutable record of a hub instance bound to a subscription by a user, storing a credential hash,
 * the bind time and address, and an optional release time and releasing user.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class HubBinding
    {
        public Guid Id { get; set; }
        public Guid IdSubscription { get; set; }
        public string HubInstanceId { get; set; } = string.Empty;
        public string? HubInstallId { get; set; }
        public string HubCredentialHash { get; set; } = string.Empty;
        public Guid IdUser { get; set; }
        public DateTime BoundAt { get; set; }
        public string? BoundIpAddress { get; set; }
        public DateTime? ReleasedAt { get; set; }
        public Guid? ReleasedByUserId { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// FingerprintAlgorithm defaults to "v1" here, while the matching property on Endpoint is
        /// nullable and has no default.
        /// </summary>
        public string FingerprintAlgorithm { get; set; } = "v1";
    }
}
