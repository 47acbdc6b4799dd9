/*
 * Declares the data-access contract for workflow tracks (WfTrack) on top of IDomainRepository,
 * plus their per-track max-day records (WfTrackMaxDay), levels and a config key/value update.
 * Several Check members come in pairs, one taking only a code and one also taking a track code.
 * Return types of some lookups match the parameters of others, so results can be chained from
 * request type to track codes, level codes and Levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SST.ArchitectureBase.IRepositories;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;

namespace DAL.Workflow.IRepositories
{
    /// <summary>
    /// Only GetById(int) returns the type argument TWfTrack; every other member of this interface
    /// uses WfTrack directly.
    /// </summary>
    public interface ITrackRepo<TWfTrack> : IDisposable, IDomainRepository<WfTrack>
    {
        TWfTrack GetById(int id);

        /// <summary>
        /// Nullable result: callers must handle a null track id.
        /// </summary>
        int? GetBridgeTrackId();

        List<WfTrack> GetTraksByRequestType(int requestType);

        int? GetSkippableMainTrack(int requestTypeId);

        bool CheckTrackIsOrdered(int trackId);

        /// <summary>
        /// Unlike the parameterless GetAll below, which returns a materialized List, this overload
        /// returns a deferred IQueryable.
        /// </summary>
        IQueryable<WfTrack> GetAll(SearchEmpTrackDto search);

        List<WfTrack> GetAll();

        /// <summary>
        /// VacationCode is byte?, while the sibling checks take int? codes.
        /// </summary>
        bool CheckTrackWithVacationCode(byte? VacationCode);

        bool CheckTrackWithGeneralRequestTypeCode(int? GeneralRequestTypeCode);

        bool CheckTrackWithTimePermissionCode(int? TimePermissionCode);

        bool CheckTrackWithletterAuthenticationCode(int? letterAuthenticationCode);

        bool CheckOtherTrackExistForTrackId(int trackId);

        List<WfTrack> GetTraksByRequestTypeandTrackId(WfTrack model);

        bool CheckTrackWithGeneralRequestTypeCodeAndtrackId(int? GeneralRequestTypeCode, int? trackCode);

        bool CheckTrackWithVacationCodeAndtrackId(byte? VacationCode, int? trackCode);

        bool CheckTrackWithTimePermissionCodeAndTrackId(int? TimePermissionCode, int? trackCode);

        bool CheckTrackWithLetterAuthenticationCodeAndTrackId(int? letterAuthenticationCode, int? trackCode);

        IQueryable<WfTrackMaxDay> GetAllWfTrackMaxDay();

        WfTrackMaxDay GetWfTrackMaxDayById(int id);

        void AddTrackMaxDays(WfTrackMaxDay entity);

        /// <summary>
        /// TimePermissionCode is byte? here but int? in CheckTrackWithTimePermissionCode. Because
        /// of this, passing that int? value here needs an explicit cast, while byte? converts to
        /// int? implicitly.
        /// </summary>
        bool checkIsDefaultTrack(int? RequestTypeId, int? TrackId, int? GeneralRequestTypeCode, byte? VacationCode, byte? TimePermissionCode, int? letterAuthenticationCode);

        bool checkIsBridgeTrack(int? RequestTypeId, int? TrackId);

        int GetNextMinDaysCount(int trackId);

        bool CheckExistTrackMaxDayBytrackId(int trackId);

        //when edit track and change maxdays in track withoyt change in track max day
        int GetTrackMaxDayBytrackIdFromTrackMaxDay(int trackId);

        /// <summary>
        /// Counterpart of the method above: it reads the max days from the track itself rather than
        /// from the max-day records.
        /// </summary>
        int GetTrackMaxDayBytrackIdfromTrack(int trackId);

        /// <summary>
        /// Delete takes an id, whereas add and edit take a whole WfTrackMaxDay.
        /// </summary>
        void DeleteTrackMaxDays(int id);
        /// <summary>
        /// Has the same parameter types as GetTracksByRequestType, so the two are told apart by
        /// name only.
        /// </summary>
        List<WfTrack> GetTracksByRequestTypeisOverload(int requestType, bool isOverloadBudget);
        List<WfTrack> GetAppraisalTracksByRequestType(int requestTypeId);
        List<WfTrack> GetTrackListRequestType(int requestTypeId);
        List<WfTrack> GetAppraisalTracksPromotionByRequestType(int requestTypeId);
        List<Levels> GetAllLevels();
        void UpdateConfigParameter(string Key, string Value);
        /// <summary>
        /// The List&lt;int&gt; result fits GetlevelCodesByTrackCodes, and that List&lt;byte&gt;
        /// fits GetlevelByLevelsCodes.
        /// </summary>
        List<int> GetTraksCodesByRequestTypeIdandTrackId(int requestTypeId, int? trackId);
        List<byte> GetlevelCodesByTrackCodes(List<int> TrackCodes);
        List<Levels> GetlevelByLevelsCodes(List<byte> requestTypeLevelCodes);
        void EditTrackMaxDays(WfTrackMaxDay model);
        void CopyEmployeeTrack(int trackId,int newTrackId);
        bool CheckIfExistTrackAllowSkipPenaltyReq(int? id);

        List<WfTrack> GetBranchTrack(int branchId, int requestTypeId);
        List<WfTrack> GetTracksByRequestType(int requestTypeId, bool isOverloadBudget);
        /// <summary>
        /// This overload returns WfTrack, not TWfTrack like GetById(int).
        /// </summary>
        WfTrack GetById(int id, int branchId);
        WfTrack OverrideTrackDetail(WfTrack track, int daysCont);
        void SetTrackClosedAfterCopy(WfTrack entity);
        WfTrack GetTracksByRequestTypeAndLocation(byte locationCode, int requestTypeId);
        List<WfTrack> GetListActiveTrack(); 
        IQueryable<WfTrack> GetAllQueryable();
    }
}
