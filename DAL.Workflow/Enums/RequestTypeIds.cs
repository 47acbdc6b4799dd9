/*
 * Numbers the request types from 1 upward. Only BudgetRequest has an explicit value and each later
 * member is one more than the one before, so PermissionRequest is 13, as the sync log in the tests
 * records, and ResignationRequest is 25.
 */
namespace DAL.Workflow.Enums
{
    public enum RequestTypeIds
    {
        /// <summary>
        /// Adding or moving a member renumbers every member after it.
        /// </summary>
        BudgetRequest = 1,
        BackToWork,
        SocialCare,
        Assignment,
        Transfer,
        MonthlyEffects,
        TimeSheet,
        BonusRequestRequest,
        ChangeEmployeeDataRequest,
        RenewContractRequest,
        NewJobRequest,
        RehireEmployeeRequest,
        PermissionRequest,
        VacationRequest,
        OverTimeRequest,
        OvertimeFinalImplementation,
        FingerPrint,
        CompensationTransaction,
        CompensationTransactionFinalImplementation,
        LoanRequest,
        PenaltyRequest,
        PromotionRequest,
        AirTicketRequest,
        NewHireRequest,
        ResignationRequest
    }
}
