#region

using DAL.Workflow.ApplicationContext;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#endregion

namespace Migrations.Workflow.Migrations
{
    public partial class removeAccountFromDivision : Migration
    {
        /// <summary>
        /// This drops Divisions.AccountCode together with its data.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "AccountCode",
                table: "Divisions");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down adds the column back as a nullable int, so existing rows take null. The values
            // that Up dropped are not restored.
            migrationBuilder.AddColumn<int>(
                name: "AccountCode",
                table: "Divisions",
                type: "int",
                nullable: true);
        }
    }
}
