/*
 * Integration tests against the PostgreSQL database named by CATALOGUE_CONNECTION. Each test
 * starts from Migrated(), which drops and recreates the database, so no test sees another's rows.
 * The tests check four things: the migration creates every listed table, a row of each entity
 * reads back unchanged, reverting all migrations drops the tables, and the database enforces the
 * composite keys and restricted deletes. Refused gives each rejected change its own context, so a
 * failed save leaves no pending change behind for the next case.
 */
using Catalogue.Data;
using Catalogue.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql;
using Xunit;

namespace Catalogue.Data.Tests;

// One class, so that its tests, which share one database, run one at a time.
public class CatalogueTests
{
    /// <summary>
    /// schema_option has no entity in the context; only the migration creates it. Tables outside
    /// this list, such as the migration history, are ignored.
    /// </summary>
    static readonly string[] Tables =
    {
        "user", "subscription", "user_access", "hub_binding", "endpoint", "client_attach_grant",
        "licensing_attach_rate_limit", "licensing_audit", "product_hub_license_policy", "schema_option",
    };

    /// <summary>
    /// Whole seconds and UTC, so the value compares equal after storage, which keeps fewer digits
    /// than DateTime ticks.
    /// </summary>
    static readonly DateTime At = new(2026, 5, 18, 14, 26, 14, DateTimeKind.Utc);

    static CatalogueDbContext Open() => new(new DbContextOptionsBuilder<CatalogueDbContext>()
        .UseNpgsql(Environment.GetEnvironmentVariable("CATALOGUE_CONNECTION")
            ?? "Host=localhost;Username=postgres;Password=postgres;Database=catalogue")
        .Options);

    static CatalogueDbContext Migrated()
    {
        var db = Open();
        // Dropping the whole database makes Migrate apply every migration from nothing.
        db.Database.EnsureDeleted();
        db.Database.Migrate();
        return db;
    }

    /// <summary>
    /// EF maps a scalar SqlQuery result from a column named Value, hence the alias; the cast turns
    /// the name type into text.
    /// </summary>
    static List<string> ExistingTables(CatalogueDbContext db) => db.Database
        .SqlQuery<string>($"SELECT tablename::text AS \"Value\" FROM pg_tables WHERE schemaname = 'public'")
        .ToList();

    [Fact]
    public void MigrateCreatesEveryTableAndStoresAllNineEntities()
    {
        var user = new CatalogueUser
        {
            Id = Guid.NewGuid(), Email = "a@b.c", Password = "hash", TwoFASecret = "2fa",
            PasswordRecoverySecret = "r", LoginAttempts = 2, LastLoginFailed = At, LastLogin = At,
            LastAccessIPAddress = "ip1", Signature = "sig", UserData = "{}", DeletedAt = At,
        };
        var subscription = new Subscription
        {
            Id = Guid.NewGuid(), IdProduct = Guid.NewGuid(), StartDate = At, EndDate = At, SuspensionStatus = 1,
            SubscriptionLicense = "l", SubscriptionData = "{}", DeletedAt = At, ExternalId = "ext-1",
        };
        var access = new UserAccess { IdUser = user.Id, IdSubscription = subscription.Id, AccessLevel = 3, DeletedAt = At };
        var binding = new HubBinding
        {
            Id = Guid.NewGuid(), IdSubscription = subscription.Id, HubInstanceId = "hub", HubInstallId = "i",
            HubCredentialHash = "c", IdUser = user.Id, BoundAt = At, BoundIpAddress = "ip2",
            ReleasedAt = At, ReleasedByUserId = user.Id, CreatedAt = At,
        };
        var endpoint = new Endpoint
        {
            Id = Guid.NewGuid(), IdSubscription = subscription.Id, LastContact = At, CreatedAt = At, UpdatedAt = At,
            DeletedAt = At, MachineId = "m", Signature = "sig", IdHubBinding = binding.Id, FingerprintAlgorithm = "v2",
        };
        var grant = new ClientAttachGrant
        {
            IdHubBinding = binding.Id, IdSubscription = subscription.Id, GrantScope = "attach",
            GrantHash = "grant", Label = "l", MaxUses = 5, UseCount = 1, ExpiresAt = At, RevokedAt = At,
            CreatedAt = At, CreatedByUserId = user.Id,
        };
        var rateLimit = new LicensingAttachRateLimit { RateKey = "key", WindowBucket = 1L << 40, AttemptCount = 4 };
        var audit = new LicensingAudit
        {
            Operation = "attach", IdSubscription = subscription.Id, IdHubBinding = binding.Id,
            IdEndpoint = endpoint.Id, IdUser = user.Id, CorrelationId = "c", ClientIpAddress = "ip3",
            DetailJson = "{}", CreatedAt = At,
        };
        var policy = new ProductHubLicensePolicy
        {
            IdProduct = subscription.IdProduct, RevalidationMode = 2, ValidationTtlMinutes = 60,
            RefreshSkewMinutes = 5, GracePeriodMinutes = 1440, ReminderIntervalMinutes = 30, CreatedAt = At,
            UpdatedAt = At, DeletedAt = At,
        };

        object[] rows = { grant, endpoint, binding, access, audit, rateLimit, policy, subscription, user };
        using (var db = Migrated())
        {
            // Counts the existing tables that are listed; the count equals the list's length only
            // when all of them exist.
            Assert.Equal(Tables.Length, ExistingTables(db).Count(Tables.Contains));
            // Dependents first: the model's foreign keys must put them in an order the database accepts.
            db.AddRange(rows);
            db.SaveChanges();
        }

        // Every value comes back, those left unset as the entities set them (EndpointRole "legacy", ...).
        using var read = Open();
        foreach (var row in rows)
        {
            var entry = read.Entry(row);
            // Reads the row by its key; if the row is missing, the result is null and the next
            // line throws.
            var stored = entry.GetDatabaseValues()!;
            Assert.All(entry.Properties, p => Assert.Equal(p.CurrentValue, stored[p.Metadata]));
        }
    }

    [Fact]
    public void RevertDropsEveryTableAndMigrateWorksAgain()
    {
        using var db = Migrated();

        // Target "0" reverts every migration, leaving no listed table.
        db.GetService<IMigrator>().Migrate("0");
        Assert.DoesNotContain(ExistingTables(db), Tables.Contains);

        // Reapplying on the same context checks that the reverted state accepts a full migration
        // again.
        db.Database.Migrate();
        Assert.Equal(Tables.Length, ExistingTables(db).Count(Tables.Contains));
    }

    [Fact]
    public void DatabaseRefusesDuplicateKeysAndDeletingAReferencedSubscription()
    {
        var user = new CatalogueUser { Id = Guid.NewGuid() };
        var subscription = new Subscription { Id = Guid.NewGuid(), StartDate = At };
        using (var db = Migrated())
        {
            db.AddRange(user, subscription, new LicensingAttachRateLimit { RateKey = "key", WindowBucket = 7 },
                new UserAccess { IdUser = user.Id, IdSubscription = subscription.Id });
            db.SaveChanges();
        }

        // Same rate key and window bucket as the row already stored, so the composite key is
        // violated.
        Refused(PostgresErrorCodes.UniqueViolation,
            db => db.Add(new LicensingAttachRateLimit { RateKey = "key", WindowBucket = 7 }));
        Refused(PostgresErrorCodes.UniqueViolation,
            db => db.Add(new UserAccess { IdUser = user.Id, IdSubscription = subscription.Id }));
        // Only one subscription exists after the reset. The fresh context loads no access rows, so
        // the delete reaches the database, and the restricted foreign key from user_access refuses
        // it.
        Refused(PostgresErrorCodes.ForeignKeyViolation, db => db.Remove(db.Subscriptions.Single()));
    }

    /// <summary>
    /// Applies the change in its own context and expects SaveChanges to fail with the given
    /// PostgreSQL SQLSTATE on the inner exception.
    /// </summary>
    static void Refused(string sqlState, Action<CatalogueDbContext> change)
    {
        using var db = Open();
        change(db);
        var error = Assert.Throws<DbUpdateException>(() => db.SaveChanges());
        Assert.Equal(sqlState, Assert.IsType<PostgresException>(error.InnerException).SqlState);
    }
}
