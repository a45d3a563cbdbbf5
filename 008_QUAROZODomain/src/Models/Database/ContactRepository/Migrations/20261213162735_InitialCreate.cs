/*
 * Defines the first schema of the contact repository database. Up creates Contact,
 * RepositorySettings and Number, links each Number to a Contact through a cascading foreign key,
 * and then adds three lookup indexes. Down removes the tables again, the child table first.
 * RepositorySettings stands apart, with no key to the other two tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace QUAROZO.Domain.Models.Database.ContactRepository.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every Id in this migration uses SQLite AUTOINCREMENT, so ids of deleted rows are not
            // handed out again. Apart from Id, all columns accept null, including Source, which is
            // a number while SourceId is text.
            migrationBuilder.CreateTable(
                name: "Contact",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OriginalId = table.Column<string>(type: "TEXT", nullable: true),
                    SourceId = table.Column<string>(type: "TEXT", nullable: true),
                    Source = table.Column<long>(type: "INTEGER", nullable: true),
                    Firstname = table.Column<string>(type: "TEXT", nullable: true),
                    Lastname = table.Column<string>(type: "TEXT", nullable: true),
                    Company = table.Column<string>(type: "TEXT", nullable: true),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Jid = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Contact", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "RepositorySettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RepositorySettings", x => x.Id);
                });

            // Number is created after Contact, the table its foreign key points to. IsDefault and
            // Type are nullable integers in the database, not booleans or enums.
            migrationBuilder.CreateTable(
                name: "Number",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ContactId = table.Column<long>(type: "INTEGER", nullable: true),
                    IsDefault = table.Column<long>(type: "INTEGER", nullable: true),
                    Type = table.Column<long>(type: "INTEGER", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    UnknownTypeString = table.Column<string>(type: "TEXT", nullable: true),
                    ValueE164 = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Number", x => x.Id);
                    // With Cascade, deleting a Contact row makes the database delete that
                    // contact's Number rows too. ContactId is nullable, so a number may belong to
                    // no contact, and the cascade then never reaches it.
                    table.ForeignKey(
                        name: "FK_Number_Contact_ContactId",
                        column: x => x.ContactId,
                        principalTable: "Contact",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // None of the three indexes is unique. They speed up lookups of contacts by SourceId
            // and of numbers by ContactId or ValueE164, but the database still accepts duplicate
            // values.
            migrationBuilder.CreateIndex(
                name: "IX_Contact_SourceId",
                table: "Contact",
                column: "SourceId");

            migrationBuilder.CreateIndex(
                name: "IX_Number_ContactId",
                table: "Number",
                column: "ContactId");

            migrationBuilder.CreateIndex(
                name: "IX_Number_ValueE164",
                table: "Number",
                column: "ValueE164");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Number is dropped before Contact, the reverse of creation order, because Number
            // refers to Contact.
            migrationBuilder.DropTable(
                name: "Number");

            migrationBuilder.DropTable(
                name: "RepositorySettings");

            migrationBuilder.DropTable(
                name: "Contact");
        }
    }
}
