/*
 * Declares the data-access contract for request types (WfRequestType) on top of the generic
 * IDomainRepository, together with request type groups, subcontract groups and notification email
 * setups. Reads come in both async Task-returning and synchronous forms, and IDisposable means the
 * holder disposes the repository when done.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SST.ArchitectureBase.IRepositories;
using DAL.Workflow.Entities;
using SST.ExtensionMethods.Paging;
using System;
using DAL.Workflow.Models;
using System.Linq;

namespace DAL.Workflow.IRepositories
{
    public interface IRequestTypeRepo : IDisposable, IDomainRepository<WfRequestType>
    {
        int RemoveCheckTrack(WfRequestType requestType);
        Task<WfRequestType> GetByIdWithGroups(int id);
        Task<WfRequestType> GetById(int id);
        WfRequestType GetRequestTypeById(int id);
        Task<List<WfRequestType>> GetAllType();

        void SaveRequestsSettings(WfRequestType requestsSettings);

        Task<WFSendEmailSetup> GetSendNotificationEmailSetup(int requestTypeId);

        void EditSendEmailSetup(WFSendEmailSetup model);

        void AddSendEmailSetup(WFSendEmailSetup model);

        Task<bool> HaveNotificationEmailSetup(int requestTypeId);

        /// <summary>
        /// An explicit public modifier on an interface member has the same effect as leaving it
        /// out.
        /// </summary>
        public Task<List<SubContractGroup>> GetSubContractGroups();
        Task<List<WFRequestTypeGroup>> GetRequestTypesGroupsAll();
        List<WfRequestType> GetAllActiveTypes();
        List<WFRequestTypeGroup> GetRequestTypesGroupsAllLst();
        List<WfRequestType> GetAllActiveTypesByGroups(int requestTypeGroupCode);
        PagingResult<WfRequestType> GetAllSearch(RequestSearchModel search);
        /// <summary>
        /// Unlike the single-argument GetById, this overload is synchronous and also takes a branch
        /// id.
        /// </summary>
        WfRequestType GetById(int id, int branchId);
        /// <summary>
        /// Returns IQueryable, so the query runs only when the caller enumerates it, and any
        /// filters composed on it first become part of that query.
        /// </summary>
        IQueryable<WfRequestType> GetAllTypeQueryable();

        int GetRequestTypeRepoPrint(int  requestTypeId);

        public WfRequestType GetRequestTypeHint(int requestTypeId);

        /// <summary>
        /// Calling this without an argument passes true.
        /// </summary>
        List<WfRequestType> GetRequestTypesByIsAffectOnHR(bool isAffectOnHR = true);

        void SaveRequestTypesClosingDate(List<WfRequestType> wfRequestTypes);
    }
}
