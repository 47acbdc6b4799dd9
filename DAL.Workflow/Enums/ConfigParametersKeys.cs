namespace DAL.Workflow.Enums
{
    /// <summary>
    /// The member's name is the ConfigKey stored in ConfigParameter.
    /// </summary>
    public enum ConfigParametersKeys
    {
        SyncPermissionNeedApprove,
        SyncUsedWebTransaction,
        WFStopSalary,
        WFOvertimeTable
    }
}
