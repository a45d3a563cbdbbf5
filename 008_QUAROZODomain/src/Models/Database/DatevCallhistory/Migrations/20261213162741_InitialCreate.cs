/*
 * Creates the single HistoryItem table of DatevCallhistory.db in Up and drops it in Down. The
 * table has no key to other tables and no index besides its primary key.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace QUAROZO.Domain.Models.Database.DatevCallhistory.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Begin and End are DateTime values stored as TEXT, since SQLite has no date type.
            // Apart from Id, they are the only NOT NULL columns. TeamSipId, Duration and CallState
            // are nullable integers.
            migrationBuilder.CreateTable(
                name: "HistoryItem",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TeamSipId = table.Column<long>(type: "INTEGER", nullable: true),
                    DatevId = table.Column<string>(type: "TEXT", nullable: true),
                    AdressatenId = table.Column<string>(type: "TEXT", nullable: true),
                    Adressatenname = table.Column<string>(type: "TEXT", nullable: true),
                    DataSource = table.Column<string>(type: "TEXT", nullable: true),
                    Number = table.Column<string>(type: "TEXT", nullable: true),
                    Direction = table.Column<string>(type: "TEXT", nullable: true),
                    Begin = table.Column<DateTime>(type: "TEXT", nullable: false),
                    End = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Duration = table.Column<long>(type: "INTEGER", nullable: true),
                    CallState = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryItem", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the table outright, so reverting this migration loses every stored
            // history row.
            migrationBuilder.DropTable(
                name: "HistoryItem");
        }
    }
}
