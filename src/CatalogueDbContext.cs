/*
 * Maps the nine entity types onto the migration's tables. It names each table, gives user_access
 * and licensing_attach_rate_limit composite keys, and declares foreign keys without navigation
 * properties. A final pass over the whole model then renames every column and sets the delete
 * behaviour of every foreign key. That pass overrides anything set earlier for those, and it must
 * stay after the per-entity configuration so it can reach every property and key.
 */
using System.Text.RegularExpressions;
using Catalogue.Data.Entities;
using Microsoft.EntityFrameworkCore;

namespace Catalogue.Data;

/// <summary>The catalogue's tables, as the InitialCatalogue migration creates them.</summary>
public class CatalogueDbContext : DbContext
{
    public CatalogueDbContext(DbContextOptions<CatalogueDbContext> options)
        : base(options)
    {
    }

    public DbSet<CatalogueUser> Users => Set<CatalogueUser>();
    public DbSet<Subscription> Subscriptions => Set<Subscription>();
    public DbSet<UserAccess> UserAccesses => Set<UserAccess>();
    public DbSet<HubBinding> HubBindings => Set<HubBinding>();
    public DbSet<Endpoint> Endpoints => Set<Endpoint>();
    public DbSet<ClientAttachGrant> ClientAttachGrants => Set<ClientAttachGrant>();
    public DbSet<LicensingAttachRateLimit> LicensingAttachRateLimits => Set<LicensingAttachRateLimit>();
    public DbSet<LicensingAudit> LicensingAudits => Set<LicensingAudit>();
    public DbSet<ProductHubLicensePolicy> ProductHubLicensePolicies => Set<ProductHubLicensePolicy>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<CatalogueUser>().ToTable("user");
        modelBuilder.Entity<Subscription>().ToTable("subscription");
        var access = modelBuilder.Entity<UserAccess>().ToTable("user_access");
        // A user holds a given subscription at most once, and the database refuses a second
        // identical row.
        access.HasKey(x => new { x.IdUser, x.IdSubscription });
        // HasOne<T>().WithMany() with no navigation lambdas makes a relationship that exists only
        // as the foreign key column and its constraint.
        access.HasOne<CatalogueUser>().WithMany().HasForeignKey(x => x.IdUser);
        access.HasOne<Subscription>().WithMany().HasForeignKey(x => x.IdSubscription);
        var binding = modelBuilder.Entity<HubBinding>().ToTable("hub_binding");
        binding.HasOne<Subscription>().WithMany().HasForeignKey(x => x.IdSubscription);
        binding.HasOne<CatalogueUser>().WithMany().HasForeignKey(x => x.IdUser);
        var endpoint = modelBuilder.Entity<Endpoint>().ToTable("endpoint");
        endpoint.HasOne<Subscription>().WithMany().HasForeignKey(x => x.IdSubscription);
        endpoint.HasOne<HubBinding>().WithMany().HasForeignKey(x => x.IdHubBinding);
        var grant = modelBuilder.Entity<ClientAttachGrant>().ToTable("client_attach_grant");
        grant.HasOne<HubBinding>().WithMany().HasForeignKey(x => x.IdHubBinding);
        grant.HasOne<Subscription>().WithMany().HasForeignKey(x => x.IdSubscription);
        var rateLimit = modelBuilder.Entity<LicensingAttachRateLimit>().ToTable("licensing_attach_rate_limit");
        // One row per rate key and window bucket; the key column is capped at 256 characters.
        rateLimit.HasKey(x => new { x.RateKey, x.WindowBucket });
        rateLimit.Property(x => x.RateKey).HasMaxLength(256);
        modelBuilder.Entity<LicensingAudit>().ToTable("licensing_audit");
        modelBuilder.Entity<ProductHubLicensePolicy>().ToTable("product_hub_license_policy");

        // Columns are the snake_case of their properties (TwoFASecret is two_fa_secret), and every
        // foreign key is Restrict, as in the migration.
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
        {
            foreach (var property in entity.GetProperties())
            {
                // The first alternative inserts an underscore before a capital that follows a
                // lowercase letter or digit. The second inserts one before a capital that follows
                // a capital and precedes a lowercase letter. So LastAccessIPAddress becomes
                // Last_Access_IP_Address, then last_access_ip_address.
                property.SetColumnName(Regex.Replace(property.Name, "(?<=[a-z0-9])[A-Z]|(?<=[A-Z])[A-Z](?=[a-z])", "_$0").ToLowerInvariant());
            }

            foreach (var foreignKey in entity.GetForeignKeys())
            {
                // Deleting a row that others still reference then fails in the database instead of
                // removing or changing the referencing rows.
                foreignKey.DeleteBehavior = DeleteBehavior.Restrict;
            }
        }
    }
}
