/*
 * Builds the initial PostgreSQL schema for the catalogue context. Up creates ten tables in one
 * pass, ordered so that every table a foreign key points at already exists. A rate-limit table
 * with no foreign keys comes first, then users and subscriptions, then the tables that reference
 * them: user access, hub bindings, endpoints and attach grants. Three tables with no foreign keys
 * come last. Every foreign key uses Restrict, and several tables carry a nullable deleted_at
 * column, so rows are marked as removed rather than deleted out from under their dependents.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Catalogue.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CatalogueDbContext))]
    [Migration("20260518142614_InitialCatalogue")]
    public partial class InitialCatalogue : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nothing references this table and it references nothing, so it could sit anywhere in
            // the sequence. The rate_key column is bounded at 256 characters, and the database
            // rejects a longer key on insert instead of storing it.
            migrationBuilder.CreateTable(
                name: "licensing_attach_rate_limit",
                columns: table => new
                {
                    rate_key = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    window_bucket = table.Column<long>(type: "bigint", nullable: false),
                    attempt_count = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key gives one counter row per key and bucket. For example, key
                    // k in bucket 100 and key k in bucket 101 are separate rows, each with its own
                    // attempt_count. A second insert for k in bucket 100 violates this key, so the
                    // counter must be updated in place.
                    table.PrimaryKey("PK_licensing_attach_rate_limit", x => new { x.rate_key, x.window_bucket });
                });

            // The name user is a reserved word in PostgreSQL. The provider quotes it in the SQL it
            // generates, but any raw SQL must write it as "user". Only the identity, email,
            // password and login-attempt columns are required; the secrets, timestamps and profile
            // data start out null.
            migrationBuilder.CreateTable(
                name: "user",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    email = table.Column<string>(type: "text", nullable: false),
                    password = table.Column<string>(type: "text", nullable: false),
                    two_fa_secret = table.Column<string>(type: "text", nullable: true),
                    password_recovery_secret = table.Column<string>(type: "text", nullable: true),
                    login_attempts = table.Column<int>(type: "integer", nullable: false),
                    last_login_failed = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    last_login = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    last_access_ip_address = table.Column<string>(type: "text", nullable: true),
                    signature = table.Column<string>(type: "text", nullable: true),
                    user_data = table.Column<string>(type: "text", nullable: true),
                    deleted_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Only id is constrained here. This method creates no unique index on email,
                    // so nothing at this level stops two rows from sharing an address.
                    table.PrimaryKey("PK_user", x => x.id);
                });

            // The id_product column has no foreign key in this schema, so the database does not
            // check it against any table. By contrast, external_id and auto_renewal must be
            // supplied for every row.
            migrationBuilder.CreateTable(
                name: "subscription",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    id_product = table.Column<Guid>(type: "uuid", nullable: false),
                    start_date = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    end_date = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    suspension_status = table.Column<int>(type: "integer", nullable: false),
                    subscription_license = table.Column<string>(type: "text", nullable: true),
                    subscription_data = table.Column<string>(type: "text", nullable: true),
                    deleted_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    external_id = table.Column<string>(type: "text", nullable: false),
                    auto_renewal = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // This key is the target of foreign keys from four tables: user_access,
                    // hub_binding, endpoint and client_attach_grant. A subscription row cannot be
                    // deleted while any of them still points at it.
                    table.PrimaryKey("PK_subscription", x => x.id);
                });

            // This table references the subscription and user tables, which must already exist
            // when it is created, so they are created above.
            migrationBuilder.CreateTable(
                name: "user_access",
                columns: table => new
                {
                    id_user = table.Column<Guid>(type: "uuid", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: false),
                    access_level = table.Column<int>(type: "integer", nullable: false),
                    deleted_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the user and subscription pair, and deleted_at is not part of it.
                    // A soft-deleted access row therefore still holds its pair. Granting the same
                    // user the same subscription again must update that row, because inserting a
                    // new one collides with the key.
                    table.PrimaryKey("PK_user_access", x => new { x.id_user, x.id_subscription });
                    // Restrict makes PostgreSQL refuse to delete a subscription that still has
                    // access rows, rather than cascading the delete or leaving the access rows
                    // pointing at nothing.
                    table.ForeignKey(
                        name: "FK_user_access_subscription_id_subscription",
                        column: x => x.id_subscription,
                        principalTable: "subscription",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    // This key applies the same refusal to users: a user with access rows cannot
                    // be deleted until those rows are gone.
                    table.ForeignKey(
                        name: "FK_user_access_user_id_user",
                        column: x => x.id_user,
                        principalTable: "user",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // This table is created after both subscription and user because it has required
            // foreign keys to each. The released_by_user_id column has no foreign key, so the
            // database does not check it against user.
            migrationBuilder.CreateTable(
                name: "hub_binding",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: false),
                    hub_instance_id = table.Column<string>(type: "text", nullable: false),
                    hub_install_id = table.Column<string>(type: "text", nullable: true),
                    hub_credential_hash = table.Column<string>(type: "text", nullable: false),
                    id_user = table.Column<Guid>(type: "uuid", nullable: false),
                    bound_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    bound_ip_address = table.Column<string>(type: "text", nullable: true),
                    released_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    released_by_user_id = table.Column<Guid>(type: "uuid", nullable: true),
                    created_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    fingerprint_algorithm = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // This table is the target of foreign keys from endpoint and
                    // client_attach_grant, so it must exist before either of them is created.
                    table.PrimaryKey("PK_hub_binding", x => x.id);
                    // A binding cannot exist without its subscription. Because the key uses
                    // Restrict, a subscription that still has bindings cannot be deleted.
                    table.ForeignKey(
                        name: "FK_hub_binding_subscription_id_subscription",
                        column: x => x.id_subscription,
                        principalTable: "subscription",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_hub_binding_user_id_user",
                        column: x => x.id_user,
                        principalTable: "user",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // This table comes after hub_binding because it references that table. Its link to a
            // binding is optional, while its link to a subscription is required.
            migrationBuilder.CreateTable(
                name: "endpoint",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: false),
                    last_contact = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    created_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    updated_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    deleted_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    machine_id = table.Column<string>(type: "text", nullable: false),
                    signature = table.Column<string>(type: "text", nullable: false),
                    endpoint_role = table.Column<string>(type: "text", nullable: false),
                    id_hub_binding = table.Column<Guid>(type: "uuid", nullable: true),
                    fingerprint_algorithm = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_endpoint", x => x.id);
                    // The foreign key is declared on a nullable column. A row with a null
                    // id_hub_binding passes the check and is tied to no binding, while a non-null
                    // value must match an existing binding id.
                    table.ForeignKey(
                        name: "FK_endpoint_hub_binding_id_hub_binding",
                        column: x => x.id_hub_binding,
                        principalTable: "hub_binding",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_endpoint_subscription_id_subscription",
                        column: x => x.id_subscription,
                        principalTable: "subscription",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each grant needs both a hub binding and a subscription, so this table can only be
            // created once both exist. A null max_uses sits beside a required use_count. The
            // columns carry no check relating the two, so any limit on uses is kept only by the
            // code that writes them.
            migrationBuilder.CreateTable(
                name: "client_attach_grant",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    id_hub_binding = table.Column<Guid>(type: "uuid", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: false),
                    grant_scope = table.Column<string>(type: "text", nullable: false),
                    grant_format = table.Column<string>(type: "text", nullable: false),
                    grant_hash = table.Column<string>(type: "text", nullable: false),
                    label = table.Column<string>(type: "text", nullable: true),
                    max_uses = table.Column<int>(type: "integer", nullable: true),
                    use_count = table.Column<int>(type: "integer", nullable: false),
                    expires_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    revoked_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    created_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    created_by_user_id = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_attach_grant", x => x.id);
                    table.ForeignKey(
                        name: "FK_client_attach_grant_hub_binding_id_hub_binding",
                        column: x => x.id_hub_binding,
                        principalTable: "hub_binding",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_client_attach_grant_subscription_id_subscription",
                        column: x => x.id_subscription,
                        principalTable: "subscription",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The subscription, binding, endpoint and user ids here are nullable and have no
            // foreign keys. Audit rows can therefore be written for any combination of them, and
            // they do not block deletion of the rows they mention. The database does not check
            // that the ids exist.
            migrationBuilder.CreateTable(
                name: "licensing_audit",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    operation = table.Column<string>(type: "text", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: true),
                    id_hub_binding = table.Column<Guid>(type: "uuid", nullable: true),
                    id_endpoint = table.Column<Guid>(type: "uuid", nullable: true),
                    id_user = table.Column<Guid>(type: "uuid", nullable: true),
                    correlation_id = table.Column<string>(type: "text", nullable: true),
                    client_ip_address = table.Column<string>(type: "text", nullable: true),
                    detail_json = table.Column<string>(type: "text", nullable: true),
                    created_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_licensing_audit", x => x.id);
                });

            // The id_product column has no foreign key, and this method creates no unique index on
            // it, so several policy rows may name the same product. Each minutes setting is
            // nullable and can be left unset independently of the others.
            migrationBuilder.CreateTable(
                name: "product_hub_license_policy",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    id_product = table.Column<Guid>(type: "uuid", nullable: false),
                    revalidation_mode = table.Column<int>(type: "integer", nullable: false),
                    validation_ttl_minutes = table.Column<int>(type: "integer", nullable: true),
                    refresh_skew_minutes = table.Column<int>(type: "integer", nullable: true),
                    grace_period_minutes = table.Column<int>(type: "integer", nullable: true),
                    reminder_interval_minutes = table.Column<int>(type: "integer", nullable: true),
                    created_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    updated_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    deleted_at = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_product_hub_license_policy", x => x.id);
                });

            // This table is a plain name-to-value store. A value may be null while its name is
            // still present.
            migrationBuilder.CreateTable(
                name: "schema_option",
                columns: table => new
                {
                    name = table.Column<string>(type: "text", nullable: false),
                    value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Keying on name allows one row per option name. Writing an existing name
                    // again must update that row, because a second insert violates the key.
                    table.PrimaryKey("PK_schema_option", x => x.name);
                });
        }
    }
}
