/*
 * Mutable link that gives a user an integer access level on a subscription, with an optional
 * deletion time.
 */
using System;

namespace Catalogue.Data.Entities
{
    public sealed class UserAccess
    {
        public Guid IdUser { get; set; }
        public Guid IdSubscription { get; set; }
        public int AccessLevel { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
