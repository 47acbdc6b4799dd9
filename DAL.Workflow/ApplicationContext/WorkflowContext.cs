using Microsoft.EntityFrameworkCore;

namespace DAL.Workflow.ApplicationContext
{
    /// <summary>
    /// The workflow database context that the migrations target and SyncWithPayRollRepo owns.
    /// </summary>
    public class WorkflowContext : DbContext
    {
        public WorkflowContext(DbContextOptions<WorkflowContext> options) : base(options)
        {
        }
    }
}
