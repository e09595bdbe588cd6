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
            migrationBuilder.CreateTable(
                name: "licensing_attach_rate_limit",
                columns: table => new
                {
                    rate_key = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    window_bucket = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one row per rate key per window bucket, so a second
                    // insert for the same key and bucket fails with a unique violation instead of
                    // adding a row.
                    table.PrimaryKey("PK_licensing_attach_rate_limit", x => new { x.rate_key, x.window_bucket });
                });

            // This table references the subscription and user tables, which must already exist
            // when this migration runs.
            migrationBuilder.CreateTable(
                name: "user_access",
                columns: table => new
                {
                    id_user = table.Column<Guid>(type: "uuid", nullable: false),
                    id_subscription = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key means a user holds at most one access row per
                    // subscription; a duplicate grant is rejected.
                    table.PrimaryKey("PK_user_access", x => new { x.id_user, x.id_subscription });
                    // Restrict blocks deleting a subscription while any access row still refers to
                    // it, so access rows must be removed first.
                    table.ForeignKey(
                        name: "FK_user_access_subscription_id_subscription",
                        column: x => x.id_subscription,
                        principalTable: "subscription",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_user_access_user_id_user",
                        column: x => x.id_user,
                        principalTable: "user",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table is referenced by the other, so the drop order does not matter.
            migrationBuilder.DropTable(
                name: "licensing_attach_rate_limit");

            migrationBuilder.DropTable(
                name: "user_access");
        }
    }
}
