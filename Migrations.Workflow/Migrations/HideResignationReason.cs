/*
 * Adds a non-nullable boolean HideFromRequest column to ResignationReasons in Up and removes it in
 * Down, so Entity Framework Core can apply or roll back the change for WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Migrations.Workflow.Migrations
{
    [DbContext(typeof(WorkflowContext))]
    [Migration("20251109113252_HideResignationReason")]
    public partial class HideResignationReason : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default gives existing rows a value, so the non-nullable column can be
            // added without failing on them.
            migrationBuilder.AddColumn<bool>(
                name: "HideFromRequest",
                table: "ResignationReasons",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, so running Up again resets every row
            // to false.
            migrationBuilder.DropColumn(
                name: "HideFromRequest",
                table: "ResignationReasons");
        }
    }
}
