/*
 * Fixes the two main request types to set values: Approval is 0 and Negation is 1.
 */
namespace DAL.Workflow.Enums
{
    public enum MainTypes
    {
        Approval = 0,
        Negation = 1
    }
}
