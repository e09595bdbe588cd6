/*
 * Plain mutable record of a catalogue user account, holding credentials, optional secrets,
 * login-tracking values and a nullable deletion time; it has no behaviour of its own.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class CatalogueUser
    {

        public Guid Id { get; set; }
        /// <summary>
        /// Email and Password start as empty strings rather than null, so a new instance never
        /// holds null in these two properties.
        /// </summary>
        public string Email { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string? TwoFASecret { get; set; }
        public string? PasswordRecoverySecret { get; set; }
        public int LoginAttempts { get; set; }
        public DateTime? LastLoginFailed { get; set; }
        public DateTime? LastLogin { get; set; }
        public string? LastAccessIPAddress { get; set; }
        public string? Signature { get; set; }
        public string? UserData { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
