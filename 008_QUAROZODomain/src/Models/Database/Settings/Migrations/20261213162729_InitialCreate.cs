/*
 * Creates the ten tables of the settings database in Up and drops them again in Down. Each table
 * has an autoincrement integer Id as its key and otherwise only plain columns. There are no
 * foreign keys and no indexes, so no row is checked against another table, and Down can drop the
 * tables in any order. Flags, counters and codes are INTEGER columns held as long. Apart from the
 * Id keys, only HotKey.ActionId and two RosterItems columns are NOT NULL; every other column
 * accepts null.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace QUAROZO.Domain.Models.Database.Settings.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // MessageId is plain text with no foreign key. An attachment therefore names its
            // message only by that string, and the database does not remove the attachment along
            // with anything else.
            migrationBuilder.CreateTable(
                name: "Attachment",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MessageId = table.Column<string>(type: "TEXT", nullable: true),
                    Filename = table.Column<string>(type: "TEXT", nullable: true),
                    Filepath = table.Column<string>(type: "TEXT", nullable: true),
                    AttachmentDescriptor = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Attachment", x => x.Id);
                });

            // Each of the three devices, render, capture and ringtone, is kept as two text
            // columns, the device value and its display name, plus an INTEGER volume. Active and
            // IsDefault are integer flags, and nothing in the schema limits how many rows may set
            // them.
            migrationBuilder.CreateTable(
                name: "AudioProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    RenderDevice = table.Column<string>(type: "TEXT", nullable: true),
                    RenderDeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    CaptureDevice = table.Column<string>(type: "TEXT", nullable: true),
                    CaptureDeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    RingtoneDevice = table.Column<string>(type: "TEXT", nullable: true),
                    RingtoneDeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    RenderVolume = table.Column<long>(type: "INTEGER", nullable: true),
                    CaptureVolume = table.Column<long>(type: "INTEGER", nullable: true),
                    RingtoneVolume = table.Column<long>(type: "INTEGER", nullable: true),
                    Active = table.Column<long>(type: "INTEGER", nullable: true),
                    IsDefault = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioProfile", x => x.Id);
                });

            // PluginId ties a source to a plug-in by text alone. Replication timing is split into
            // a schedule code and a cyclic value with a separate unit column, which are read
            // together. LastRun and LastRunFailedTimestamp are plain integers, so their time unit
            // rests on the code that writes them. Active, ReplicationRunning and LastRunFailed are
            // integer flags.
            migrationBuilder.CreateTable(
                name: "ContactSource",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    PluginId = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<long>(type: "INTEGER", nullable: true),
                    SortIndex = table.Column<long>(type: "INTEGER", nullable: true),
                    Active = table.Column<long>(type: "INTEGER", nullable: true),
                    ReplicationSchedule = table.Column<long>(type: "INTEGER", nullable: true),
                    ReplicationCyclicValue = table.Column<long>(type: "INTEGER", nullable: true),
                    ReplicationCyclicUnit = table.Column<long>(type: "INTEGER", nullable: true),
                    LastRun = table.Column<long>(type: "INTEGER", nullable: true),
                    ReplicationRunning = table.Column<long>(type: "INTEGER", nullable: true),
                    LastRunFailed = table.Column<long>(type: "INTEGER", nullable: true),
                    LastRunFailedTimestamp = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ContactSource", x => x.Id);
                });

            // EventConnector has the same identifying columns as ContactSource (UniqueId, Name,
            // Description, PluginId, Active) but none of the replication ones. UniqueId carries no
            // unique constraint, so the database does not reject duplicates.
            migrationBuilder.CreateTable(
                name: "EventConnector",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    PluginId = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventConnector", x => x.Id);
                });

            // Globals holds text key, value and description rows. Key is neither unique nor
            // indexed, so a lookup by key scans the whole table and two rows may carry the same
            // key.
            migrationBuilder.CreateTable(
                name: "Globals",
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
                    table.PrimaryKey("PK_Globals", x => x.Id);
                });

            // ActionId is NOT NULL, so every hot key row must carry an action number. When
            // inserted through EF Core from a non-nullable long property, an unset value is
            // written as 0. Shortcut and ExtraData are free text.
            migrationBuilder.CreateTable(
                name: "HotKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ActionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Shortcut = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraData = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HotKey", x => x.Id);
                });

            // Besides Id, a queue row has only ForcedLogoutAt, a nullable integer.
            migrationBuilder.CreateTable(
                name: "Queue",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ForcedLogoutAt = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Queue", x => x.Id);
                });

            // The Intern and Extern halves mirror each other column for column. Each half has an
            // action and target number for Busy, a Delay, an action and target number for
            // Unaccessible, and a RingAdditionalNumber flag with its AdditionalNumber. Active and
            // Standard are integer flags, and the schema does not enforce how many rows set them.
            migrationBuilder.CreateTable(
                name: "RedirectionProfile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    InternActionBusy = table.Column<long>(type: "INTEGER", nullable: true),
                    InternTargetNumberBusy = table.Column<string>(type: "TEXT", nullable: true),
                    InternDelay = table.Column<long>(type: "INTEGER", nullable: true),
                    InternActionUnaccessible = table.Column<long>(type: "INTEGER", nullable: true),
                    InternTargetNumberUnaccessible = table.Column<string>(type: "TEXT", nullable: true),
                    InternRingAdditionalNumber = table.Column<long>(type: "INTEGER", nullable: true),
                    InternAdditionalNumber = table.Column<string>(type: "TEXT", nullable: true),
                    ExternActionBusy = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternTargetNumberBusy = table.Column<string>(type: "TEXT", nullable: true),
                    ExternDelay = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternActionUnaccessible = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternTargetNumberUnaccessible = table.Column<string>(type: "TEXT", nullable: true),
                    ExternRingAdditionalNumber = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternAdditionalNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<long>(type: "INTEGER", nullable: true),
                    Standard = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RedirectionProfile", x => x.Id);
                });

            // SubscriptionState and InitialSubscriptionDone are NOT NULL integers, so every roster
            // row must supply both. Jid and Name may be null, and Jid is not unique, so the same
            // Jid can appear in several rows.
            migrationBuilder.CreateTable(
                name: "RosterItems",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Jid = table.Column<string>(type: "TEXT", nullable: true),
                    SubscriptionState = table.Column<long>(type: "INTEGER", nullable: false),
                    InitialSubscriptionDone = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RosterItems", x => x.Id);
                });

            // A settings row pairs a text Key with two value columns, StringValue and IntValue. A
            // row can hold either value or both, and which one is read depends on the code that
            // uses the key. As in Globals, Key is neither unique nor indexed.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    StringValue = table.Column<string>(type: "TEXT", nullable: true),
                    IntValue = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops the tables in alphabetical order. Because no table references another,
            // the order carries no dependency.
            migrationBuilder.DropTable(
                name: "Attachment");

            migrationBuilder.DropTable(
                name: "AudioProfile");

            migrationBuilder.DropTable(
                name: "ContactSource");

            migrationBuilder.DropTable(
                name: "EventConnector");

            migrationBuilder.DropTable(
                name: "Globals");

            migrationBuilder.DropTable(
                name: "HotKey");

            migrationBuilder.DropTable(
                name: "Queue");

            migrationBuilder.DropTable(
                name: "RedirectionProfile");

            migrationBuilder.DropTable(
                name: "RosterItems");

            migrationBuilder.DropTable(
                name: "Settings");
        }
    }
}
