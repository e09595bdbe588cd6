/*
 * Rolls the catalogue schema back by dropping ten tables, one after another, in the order the Down
 * method lists them. It runs as an Entity Framework Core migration step, and only the downgrade
 * direction is shown here.
 */
#nullable disable

using Catalogue.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace Catalogue.Data.Migrations;

/// <inheritdoc />
public partial class InitialCatalogue : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping a table also deletes its rows, so rolling back this migration loses all data
        // held in these tables.
        migrationBuilder.DropTable(
            name: "client_attach_grant");

        migrationBuilder.DropTable(
            name: "endpoint");

        migrationBuilder.DropTable(
            name: "licensing_attach_rate_limit");

        migrationBuilder.DropTable(
            name: "licensing_audit");

        migrationBuilder.DropTable(
            name: "product_hub_license_policy");

        migrationBuilder.DropTable(
            name: "schema_option");

        migrationBuilder.DropTable(
            name: "user_access");

        migrationBuilder.DropTable(
            name: "hub_binding");

        // The user and subscription tables are the last two dropped, after every other table in
        // this list is gone.
        migrationBuilder.DropTable(
            name: "user");

        migrationBuilder.DropTable(
            name: "subscription");
    }
}
