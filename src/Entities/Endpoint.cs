/*
 * Mutable record of a machine endpoint under a subscription, with contact, creation, update and
 * deletion times, a machine identity and a signature.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class Endpoint
    {
        public Guid Id { get; set; }
        public Guid IdSubscription { get; set; }
        public DateTime? LastContact { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string MachineId { get; set; } = string.Empty;
        public string Signature { get; set; } = string.Empty;

        /// <summary>
        /// EndpointRole defaults to "legacy" and IdHubBinding to null, so an instance built without
        /// setting them has no hub binding.
        /// </summary>
        public string EndpointRole { get; set; } = "legacy";

        public Guid? IdHubBinding { get; set; }

        public string? FingerprintAlgorithm { get; set; }
    }
}
