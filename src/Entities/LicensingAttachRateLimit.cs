/*
 * Mutable counter of attempts, stored under a rate key and a numeric window bucket.
 */
namespace Catalogue.Data.Entities
{
    public sealed class LicensingAttachRateLimit
    {
        public string RateKey { get; set; } = string.Empty;
        public long WindowBucket { get; set; }
        public int AttemptCount { get; set; }
    }
}
